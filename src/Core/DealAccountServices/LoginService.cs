using Core.AccountService;
using Core.StaticConfig;
using Core.WeChatServices;
using FuncLib.TemService;
using System;
using System.Threading;

namespace Core.DealAccountServices.LoginService
{
    public static class LoginService
    {
        /// <summary>
        /// Logs the account into WeChat afresh with its password; true once WeChat's main screen
        /// is up.
        /// </summary>
        public static bool Login(AccountItem account)
        {
            if (!WeChatService.CheckWeChatApkInstall())
            {
                return false;
            }
            WeChatService.ClearWeChatData();
            if (!XiaoYaoService.StartActivity(WeChatConfig.LauncherUI))
            {
                return false;
            }
            XiaoYaoService.Tap(WeChatConfig.LoginEntry);
            XiaoYaoService.Tap(WeChatConfig.PasswordLoginSwitch);
            XiaoYaoService.Tap(WeChatConfig.UserField);
            XiaoYaoService.InputText(account.UserName);
            XiaoYaoService.Tap(WeChatConfig.PasswordField);
            XiaoYaoService.InputText(account.Password);
            XiaoYaoService.Tap(WeChatConfig.LoginButton);
            var end = DateTime.Now.AddSeconds(WeChatConfig.LoginTimeout);
            while (!XiaoYaoService.CheckCurentPageName(WeChatConfig.LauncherUIName))
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(1000);
            }
            return true;
        }
    }
}
