using System.Drawing;

namespace Core.StaticConfig
{
    /// <summary>
    /// The emulator, WeChat's package, activities and resource ids, and the tap positions on the
    /// 720×1280 screen that XiaoYaoService.SetResolution sets.
    /// </summary>
    public static class WeChatConfig
    {
        #region 虚拟机

        public const string EmulatorName = "MEmu";
        public const string EmulatorProcess = "MEmu";
        public const string Device = "127.0.0.1:21503";
        public const int ScreenWidth = 720;
        public const int ScreenHeight = 1280;
        public const int ScreenDpi = 320;
        public const string AdbKeyboard = "com.android.adbkeyboard/.AdbIME";
        public const string ContactsPackage = "com.android.providers.contacts";
        public const string PicturesPath = "/sdcard/Pictures/";

        /// <summary>
        /// Milliseconds the screen is given after each tap, swipe, key or text.
        /// </summary>
        public static int ActionDelay = 800;

        #endregion

        #region 微信

        public const string Package = "com.tencent.mm";
        public const string ApkFileName = "weixin.apk";
        public const string LauncherUI = Package + "/.ui.LauncherUI";
        public const string LauncherUIName = Package + ".ui.LauncherUI";
        public const string SnsTimeLineUI = Package + "/.plugin.sns.ui.SnsTimeLineUI";
        public const string FavoriteIndexUI = Package + "/.plugin.fav.ui.FavoriteIndexUI";

        /// <summary>
        /// Seconds a login may take before it counts as failed.
        /// </summary>
        public static int LoginTimeout = 60;

        public const string ContactNameId = Package + ":id/contact_name";
        public const string ProfileNickId = Package + ":id/profile_nick";
        public const string ProfileAlbumImageId = Package + ":id/album_image";
        public const string ProfileWeChatIdPrefix = "微信号";
        public const string ProfileRegionPrefix = "地区";

        #endregion

        #region 登录

        public static readonly Point LoginEntry = new Point(180, 1180);
        public static readonly Point PasswordLoginSwitch = new Point(360, 700);
        public static readonly Point UserField = new Point(450, 380);
        public static readonly Point PasswordField = new Point(450, 500);
        public static readonly Point LoginButton = new Point(360, 720);

        #endregion

        #region 朋友圈

        public static readonly Point MomentsCamera = new Point(670, 90);
        public static readonly Point MomentsFromAlbum = new Point(360, 760);
        /// <summary>
        /// The tick of the album's first picture; the album has four pictures a row.
        /// </summary>
        public static readonly Point AlbumFirstCheck = new Point(150, 230);
        public const int AlbumCellSize = 178;
        public static readonly Point AlbumDone = new Point(640, 90);
        public static readonly Point MomentsTextField = new Point(360, 250);
        public static readonly Point MomentsPublish = new Point(650, 90);
        public static readonly Point PostActionButton = new Point(660, 640);
        public static readonly Point LikeButton = new Point(260, 640);
        public static readonly Point CommentButton = new Point(450, 640);
        public static readonly Point SendComment = new Point(650, 1240);
        /// <summary>
        /// A swipe from ScrollFrom to ScrollTo moves a list on by about one screen.
        /// </summary>
        public static readonly Point ScrollFrom = new Point(360, 1000);
        public static readonly Point ScrollTo = new Point(360, 300);

        #endregion

        #region 分享

        public static readonly Point MainSearch = new Point(560, 90);
        public static readonly Point FavoriteSearch = new Point(600, 90);
        public static readonly Point FirstResult = new Point(360, 260);
        public static readonly Point MoreMenu = new Point(670, 90);
        public static readonly Point MenuSendToFriend = new Point(360, 1000);
        public static readonly Point MenuShareMoments = new Point(360, 1100);
        public static readonly Point SelectGroupChat = new Point(360, 180);
        public static readonly Point SelectFirstContact = new Point(360, 400);
        public static readonly Point ConfirmSend = new Point(540, 760);

        #endregion

        #region 好友

        public static readonly Point ContactsTab = new Point(270, 1230);
        public static readonly Point ProfileMenu = new Point(670, 90);
        public static readonly Point ProfileMenuDelete = new Point(360, 1180);
        public static readonly Point DeleteConfirm = new Point(540, 760);

        #endregion
    }
}
