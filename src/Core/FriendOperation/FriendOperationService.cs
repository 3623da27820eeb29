using Core.AccountService;
using Core.JobServices;
using Core.SettingService;
using Core.WeChatServices;
using System.Collections.Generic;

namespace Core.FriendOperation
{
    /// <summary>
    /// What the friend page's two jobs share.
    /// </summary>
    public static class FriendOperationService
    {
        internal static readonly JobFamily Family = new JobFamily(AccountStatusEnum.Null, AccountStatusEnum.X);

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

        /// <summary>
        /// The friends collected so far, over all accounts.
        /// </summary>
        public static List<WeChatService.WeChatFriendInfo> lstFriendInfo { get; } = new List<WeChatService.WeChatFriendInfo>();
    }

    /// <summary>
    /// Collects each account's friends after the first Operation_StartLocation.
    /// </summary>
    public sealed class FriendOperation_Pick : JobRunner<FriendOperation_Pick>
    {
        public FriendOperation_Pick() : base(FriendOperationService.Family, "采集好友", null)
        {
        }

        /// <summary>
        /// Raised after each friend added to lstFriendInfo.
        /// </summary>
        public static event DelegateItemChange RefreshData;

        protected override void Work(string message, int index)
        {
            WeChatService.WalkFriends(SoftSetting.Setting.Operation_StartLocation, Step, (friend, activity) =>
            {
                FriendOperationService.lstFriendInfo.Add(friend);
                Log("采集到好友：" + friend);
                RefreshData?.Invoke();
            });
        }
    }

    /// <summary>
    /// Deletes the friends whose activity, the Moments pictures on their profile, is below
    /// Operation_FriendActivity.
    /// </summary>
    public sealed class FriendOperation_Clear : JobRunner<FriendOperation_Clear>
    {
        public FriendOperation_Clear() : base(FriendOperationService.Family, "清理好友", null)
        {
        }

        protected override void Work(string message, int index)
        {
            int threshold = SoftSetting.Setting.Operation_FriendActivity;
            WeChatService.WalkFriends(SoftSetting.Setting.Operation_StartLocation, Step, (friend, activity) =>
            {
                if (activity < threshold)
                {
                    WeChatService.DeleteFriend();
                    Log(string.Format("已删除好友：{0}（活跃度{1}）", friend.NickName, activity));
                }
            });
        }
    }
}
