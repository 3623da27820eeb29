using FuncLib.PublicService;
using FuncLib.TemService;
using Core.StaticConfig;
using System.IO;
using System.Linq;

namespace Core.WeChatServices
{
    /// <summary>
    /// WeChat inside the emulator, through XiaoYaoService.
    /// </summary>
    public static partial class WeChatService
    {
        public static bool CheckWeChatApkInstall()
        {
            return XiaoYaoService.Shell("pm list packages").Split('\n').Any(t => t.Trim() == "package:" + WeChatConfig.Package);
        }

        /// <summary>
        /// Installs Res/weixin.apk, which the user puts there.
        /// </summary>
        public static void SetupWeChatApk()
        {
            XiaoYaoService.Install(Path.Combine(PathService.ResPath, WeChatConfig.ApkFileName));
        }

        public static void ClearWeChatData()
        {
            XiaoYaoService.Shell("pm clear " + WeChatConfig.Package);
        }
    }
}
