using FuncLib.PublicService;
using ModelService;

namespace Core.SettingService
{
    /// <summary>
    /// Every setting the pages read and write. Delays are in seconds.
    /// </summary>
    public class SoftSetting
    {
        private const string FileName = "setting.json";

        private static SoftSetting setting;

        /// <summary>
        /// Loaded from the data folder at first use; the defaults when there is no file.
        /// </summary>
        public static SoftSetting Setting
        {
            get { return setting ?? (setting = PathService.ReadJson<SoftSetting>(FileName)); }
        }

        public static void Save()
        {
            PathService.WriteJson(FileName, Setting);
        }

        /// <summary>
        /// Drops the loaded settings, so the next use reads the file again.
        /// </summary>
        internal static void Reload()
        {
            setting = null;
        }

        /// <summary>
        /// true: screenshots by command; false: by clipboard.
        /// </summary>
        public bool WindowSreenStyle { get; set; } = true;

        public int Circle_AccountDelay { get; set; } = 10;
        public int Circle_AccountSendNum { get; set; } = 1;
        public int Circle_SendDelay { get; set; } = 5;
        public bool CircleisLoop { get; set; }
        public EnumerationSelectMod Circle_MsgSelectMod { get; set; } = EnumerationSelectMod.Order;

        public int Operation_FriendActivity { get; set; } = 1;
        public int Operation_StartLocation { get; set; }

        public int Share_AccountDelay { get; set; } = 10;
        public int Share_AccountSendNum { get; set; } = 1;
        public int Share_SendDelay { get; set; } = 5;
        public bool ShareisLoop { get; set; }
        public EnumerationSelectMod Share_MsgSelectMod { get; set; } = EnumerationSelectMod.Order;
        public ShareFunOperation ShareFunoperation { get; set; } = ShareFunOperation.推荐收藏;
    }
}
