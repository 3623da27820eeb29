using Core.AccountService;
using Core.JobServices;
using Core.SettingService;
using Core.WeChatServices;
using ModelService;
using System.Collections.Generic;

namespace Core.ShareCollectionServices
{
    /// <summary>
    /// What the share page's three jobs share.
    /// </summary>
    public static class ShareCollectionService
    {
        internal static readonly JobFamily Family = new JobFamily(AccountStatusEnum.离线, AccountStatusEnum.开工)
        {
            AccountDelay = () => SoftSetting.Setting.Share_AccountDelay,
            AccountSendNum = () => SoftSetting.Setting.Share_AccountSendNum,
            SendDelay = () => SoftSetting.Setting.Share_SendDelay,
            IsLoop = () => SoftSetting.Setting.ShareisLoop,
            SelectMod = () => SoftSetting.Setting.Share_MsgSelectMod,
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

        /// <summary>
        /// Favourites to share, by their text.
        /// </summary>
        public static List<GUIDstring> CollectionList { get; } = new List<GUIDstring>();

        /// <summary>
        /// Public accounts to recommend, by name.
        /// </summary>
        public static List<GUIDstring> GongzhongList { get; } = new List<GUIDstring>();

        /// <summary>
        /// Contacts whose cards are sent, by name.
        /// </summary>
        public static List<GUIDstring> FriendCardList { get; } = new List<GUIDstring>();

        /// <summary>
        /// The list of what ShareFunoperation says to share.
        /// </summary>
        internal static List<GUIDstring> SelectedList()
        {
            switch (SoftSetting.Setting.ShareFunoperation)
            {
                case ShareFunOperation.推荐公众号:
                    return GongzhongList;
                case ShareFunOperation.推荐名片:
                    return FriendCardList;
                default:
                    return CollectionList;
            }
        }

        internal static void Share(string message, ShareTarget target)
        {
            WeChatService.Share(SoftSetting.Setting.ShareFunoperation, message, target);
        }
    }

    /// <summary>
    /// Shares to a contact.
    /// </summary>
    public sealed class ShareCollctionTxlService : JobRunner<ShareCollctionTxlService>
    {
        public ShareCollctionTxlService() : base(ShareCollectionService.Family, "分享到通讯录", ShareCollectionService.SelectedList)
        {
        }

        protected override void Work(string message, int index)
        {
            ShareCollectionService.Share(message, ShareTarget.Contact);
        }
    }

    /// <summary>
    /// Shares to a group chat.
    /// </summary>
    public sealed class ShareCollectionQunliaoService : JobRunner<ShareCollectionQunliaoService>
    {
        public ShareCollectionQunliaoService() : base(ShareCollectionService.Family, "分享到群聊", ShareCollectionService.SelectedList)
        {
        }

        protected override void Work(string message, int index)
        {
            ShareCollectionService.Share(message, ShareTarget.GroupChat);
        }
    }

    /// <summary>
    /// Shares to Moments.
    /// </summary>
    public sealed class ShareCollectionCircleService : JobRunner<ShareCollectionCircleService>
    {
        public ShareCollectionCircleService() : base(ShareCollectionService.Family, "分享到朋友圈", ShareCollectionService.SelectedList)
        {
        }

        protected override void Work(string message, int index)
        {
            ShareCollectionService.Share(message, ShareTarget.Moments);
        }
    }
}
