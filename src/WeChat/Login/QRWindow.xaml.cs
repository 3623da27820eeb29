using SolbeRiaLibrary.APISdk.Model.UCenterOutput;
using SolbeRiaLibrary.APISdk.ServiceAPI;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WeChat.Login
{
    /// <summary>
    /// QRWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QRWindow : Window
    {
        /// <summary>
        /// This is the polling thread, aborted in Window_Closing.
        /// </summary>
        private Thread thread;
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void btn_Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Setting DialogResult closes a modal window, so Window_Closing runs here.
            DialogResult = false;
            this.Close();
        }
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Core.PublicService.PublicVariablesService.SolbeRia.Out(Core.PublicService.PublicVariablesService.SolbeRia.UserName, Core.PublicService.PublicVariablesService.SolbeRia.Password, Core.PublicService.PublicVariablesService.softid, Core.PublicService.PublicVariablesService.SolbeRia.LoginUID);
            if (thread != null)
                thread.Abort();
        }

        private event deleCheckResult CheckResult;
        private delegate void deleCheckResult();
        public QRWindow(string sCpatcha)
        {
            InitializeComponent();            
            txt_Cpatcha.Text = sCpatcha;
             // The event is raised on the polling thread, and DialogResult must be set on the UI
             // thread.
             CheckResult += () =>
            {
                this.Dispatcher.Invoke(new Action(setResult));
            };
            thread = new Thread(CheckStat);
            thread.Start();
        }
        private void setResult()
        { 
             this.DialogResult = true;        
        }
        /// <summary>
        /// Polls the logged-in user every 4 seconds and gives up after 3 minutes. It sends at most
        /// about 45 requests, at roughly 0, 4, …, 176 s. On timeout the window stays open with no
        /// result. Any exception ends polling silently.
        /// </summary>
        private void CheckStat()
        {
            try
            {
                DateTime DateTimeStart = DateTime.Now;
                while (true)
                {
                    // Elapsed time is checked before each request, so a request never starts at or
                    // after the 3-minute mark.
                    if ((DateTime.Now - DateTimeStart).TotalMinutes >= 3)
                    {
                        break;
                    }
                    var result = WeiXinAPIUtil.GetUserWeiXinSubscribeStatus(Core.PublicService.PublicVariablesService.SolbeRia.UserName);
                    if (result.SubScribeStatus == 1)
                    {
                        CheckResult.Invoke();
                        break;
                    }
                    Console.WriteLine(string.Format("时间{0}：当前绑定状态：{1}",DateTime.Now, result.SubScribeStatus));
                    Thread.Sleep(4000);
                }
            }
            catch (Exception )
            { 
                ;
            }
        }
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void btn_Close_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }
    }

    
}
