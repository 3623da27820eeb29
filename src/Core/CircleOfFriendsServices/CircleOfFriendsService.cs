using Core.AccountService;
using Core.JobServices;
using Core.SettingService;
using Core.WeChatServices;
using ModelService;
using System.Collections.Generic;

namespace Core.CircleOfFriendsServices
{
    /// <summary>
    /// What the Moments page's three jobs share.
    /// </summary>
    public static class CircleOfFriendsService
    {
        internal static readonly JobFamily Family = new JobFamily(AccountStatusEnum.等待, AccountStatusEnum.开始位置设定中)
        {
            AccountDelay = () => SoftSetting.Setting.Circle_AccountDelay,
            AccountSendNum = () => SoftSetting.Setting.Circle_AccountSendNum,
            SendDelay = () => SoftSetting.Setting.Circle_SendDelay,
            IsLoop = () => SoftSetting.Setting.CircleisLoop,
            SelectMod = () => SoftSetting.Setting.Circle_MsgSelectMod,
        };

        public static bool isRun
        {
            get { return Family.isRun; }
        }

        public static bool IsPause
        {
            get { return Family.IsPause; }
        }

        public static List<AccountItem_Status> AccountList
        {
            get { return Family.AccountList; }
        }

        public static List<GUIDstring> MessageList { get; } = new List<GUIDstring>();

        /// <summary>
        /// Pictures posted with each message, nine at most.
        /// </summary>
        public static List<string> ImgList { get; } = new List<string>();
    }

    /// <summary>
    /// Posts a message, with the pictures, to Moments.
    /// </summary>
    public sealed class CircleOfFriendsMessageService : JobRunner<CircleOfFriendsMessageService>
    {
        public CircleOfFriendsMessageService() : base(CircleOfFriendsService.Family, "发布朋友圈", () => CircleOfFriendsService.MessageList)
        {
        }

        protected override void Work(string message, int index)
        {
            WeChatService.PostMoments(message, CircleOfFriendsService.ImgList);
        }
    }

    /// <summary>
    /// Comments on the next post of the Moments timeline.
    /// </summary>
    public sealed class CircleOfFriendReplySedrvice : JobRunner<CircleOfFriendReplySedrvice>
    {
        public CircleOfFriendReplySedrvice() : base(CircleOfFriendsService.Family, "评论朋友圈", () => CircleOfFriendsService.MessageList)
        {
        }

        protected override void Work(string message, int index)
        {
            WeChatService.CommentMoments(message, index);
        }
    }

    /// <summary>
    /// Likes the next post of the Moments timeline.
    /// </summary>
    public sealed class CircleOfFriendAgreeService : JobRunner<CircleOfFriendAgreeService>
    {
        public CircleOfFriendAgreeService() : base(CircleOfFriendsService.Family, "点赞朋友圈", null)
        {
        }

        protected override void Work(string message, int index)
        {
            WeChatService.LikeMoments(index);
        }
    }
}
