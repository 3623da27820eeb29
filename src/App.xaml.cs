using quaravel.WeChat.Core.Util.RegIO;
using SolbeRiaLibrary.APISdk.Utils;
using System.Windows;
using WeChat.Login;

namespace UI
{
    public partial class App : Application
    {
        /// <summary>
        /// The trial window comes first unless this device has been marked "1"; closing it
        /// without going on ends the program.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            string deviceCode = HardDeviceUtils.GetDeviceCode();
            if (RegUnit.GetSetting(deviceCode) != "1" && new ChouWindow(deviceCode, "try").ShowDialog() != true)
            {
                Shutdown();
                return;
            }
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
