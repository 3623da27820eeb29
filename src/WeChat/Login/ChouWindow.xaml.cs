using quaravel.WeChat.Core.Util.RegIO;
using Core.PublicService;
using SolbeRiaLibrary.APISdk.Model.UCenterOutput;
using SolbeRiaLibrary.APISdk.ServiceAPI;
using SolbeRiaLibrary.APISdk.Utils;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace WeChat.Login
{
    /// <summary>
    /// ChouWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChouWindow : Window
    {
        private Thread thread;
        string BaseFrom;
        string sCaptcha;
        /// <summary>
        /// Raised only from the polling thread; the handler marshals to the UI thread because
        /// setResult touches the browser control.
        /// </summary>
        private event deleCheckResult CheckResult;
        private delegate void deleCheckResult();
        /// <param name="basefrom">try:试玩 user:绑定号</param>
        public ChouWindow(string sCaptcha,string basefrom)
        {
            InitializeComponent();
            BaseFrom = basefrom;
            // The browser stays hidden behind the loading text until the first page finishes
            // loading; later loads fire this again and change nothing.
            WbBrowser.LoadCompleted += (so, se) =>
            {
                BdBrowser.Visibility = Visibility.Visible;
                txt_Loading.Visibility = Visibility.Hidden;
            };
            this.sCaptcha = sCaptcha;
            htmlPublicObj = new quaravel.IntegratedMarketing.Core.HtmlPublic(this);
            CheckResult += () =>
            {
                this.Dispatcher.Invoke(new Action(setResult));
            };
            // Polling starts in the constructor, before the window is shown.
            thread = new Thread(CheckStat);
            thread.Start();
        }

        /// <summary>
        /// Runs once the follow status reaches 1. It stores "1" under the device code, skipped when
        /// the code is null or empty, then reloads the page with sk=1.
        /// </summary>
        private void setResult()
        {
            string code = HardDeviceUtils.GetDeviceCode();
            if (!string.IsNullOrEmpty(code))
            {
                RegUnit.SaveSetting(code, "1");                
            }
            WbBrowser.Navigate(string.Format("http://www.garvaza.com/turntable.html?Captcha={0}&sk=1", ""));
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WbBrowser.ObjectForScripting = htmlPublicObj;

            WbBrowser.Navigate(string.Format("http://www.garvaza.com/turntable.html?Captcha={0}&sk=0", sCaptcha));
        }
        /// <summary>
        /// Polls every 4 seconds with no time limit. "try" checks the device and any other value
        /// checks the logged-in user. Any exception, including a null BaseFrom or a null result,
        /// ends polling without a message.
        /// </summary>
        private void CheckStat()
        {
            try
            {
                while (true)
                {
                    OutputForWeiXinSubcribeStatu result;
                    if (this.BaseFrom.Equals("try"))
                        result = WeiXinAPIUtil.GetDeviceWeiXinSubscribeStatus();
                    else
                        result = WeiXinAPIUtil.GetUserWeiXinSubscribeStatus(PublicVariablesService.SolbeRia.UserName);

                    // Only status 1 ends the loop; every other value keeps polling.
                    if (result.SubScribeStatus == 1)
                    {
                        CheckResult.Invoke();
                        break;
                    }
                    Console.WriteLine(string.Format("时间{0}：当前绑定状态：{1}", DateTime.Now, result.SubScribeStatus));
                    Thread.Sleep(4000);
                }
            }
            catch
            {
                ;
            }
        }
        /// <summary>
        /// When "don't show again" is checked, it stores "1" under the device code, if there is
        /// one, and always under the user name. If setting DialogResult throws, the window is
        /// closed plainly.
        /// </summary>
        public void Skip_CallBack()
        {
            try
            {
                if (chk_NeverShow.IsChecked == true)
                {
                    string code = HardDeviceUtils.GetDeviceCode();
                    if (!string.IsNullOrEmpty(code))
                    {
                        RegUnit.SaveSetting(code, "1");
                    }
                    RegUnit.SaveSetting(PublicVariablesService.SolbeRia.UserName, "1");
                }
                DialogResult = true;
            }
            catch
            {
                this.Close();
            }
        }
        /// <summary>
        /// This runs on every close path, including DialogResult. It calls Out for the current user
        /// and then stops the polling thread.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            PublicVariablesService.SolbeRia.Out( PublicVariablesService.SolbeRia.UserName, PublicVariablesService.SolbeRia.Password, PublicVariablesService.softid, PublicVariablesService.SolbeRia.LoginUID);
            if (thread != null)
                thread.Abort();
        }
        
        public void Enter_CallBack()
        {
            this.DialogResult = true;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        quaravel.IntegratedMarketing.Core.HtmlPublic htmlPublicObj;

        private void txt_skip_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }
        private void txt_skip_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
        private void txt_skip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Skip_CallBack();
        }
        private void btn_Close_Click(object sender, RoutedEventArgs e) 
        { 
            this.Close();
        }
    }
}
