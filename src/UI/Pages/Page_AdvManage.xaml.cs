/*
 * Drives an emulator-management page: its buttons start, stop, restart and set up the emulator
 * through FuncLib.TemService.XiaoYaoService, install or clear WeChat through WeChatService, and
 * clean data on the device. Long waits run on new background threads that poll once a second for
 * up to 120 seconds. RefImg and OutLog bring results back to the dispatcher thread to show a
 * screenshot and add timestamped lines to the log list. Messages from the service's outLog event
 * go to the same list. Two radio buttons store the screen-capture style in the shared settings
 * object.
 */
using quaravel.WeChat.Core.Util;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using Core.WeChatServices;
using Core;

namespace UI.Pages
{
    /// <summary>
    /// Page_AdvManage.xaml 的交互逻辑
    /// </summary>
    public partial class Page_AdvManage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Fires every second on the UI thread and calls Time_Adv_Tick; Loaded and Unloaded start
        /// and stop it.
        /// </summary>
        private DispatcherTimer Time_AdvStatus;

        public Page_AdvManage()
        {
            InitializeComponent();

            // Sends the service's own log messages through OutLog, which handles calls from any
            // thread.
            FuncLib.TemService.XiaoYaoService.outLog += new ModelService.OutLog(OutLog);

            Time_AdvStatus = new DispatcherTimer();
            // The TimeSpan arguments are hours, minutes and seconds, so this is one tick per
            // second.
            Time_AdvStatus.Interval = new TimeSpan(0, 0, 1);
            Time_AdvStatus.IsEnabled = true;
            Time_AdvStatus.Tick += Time_Adv_Tick;
            Time_AdvStatus.Start();
            // The timer runs only while the page is shown.
            Loaded += (sender, e) => Time_AdvStatus.Start();
            Unloaded += (sender, e) => Time_AdvStatus.Stop();
            // The two radio buttons write one shared boolean: true for the command style, false
            // for the clipboard style.
            this.rdo_Screen_Command.Click += new RoutedEventHandler((sender, e) => {
                Core.SettingService.SoftSetting.Setting.WindowSreenStyle = true;
            });
            this.rdo_Screen_Clipboard.Click += new RoutedEventHandler((sender, e) => {
                Core.SettingService.SoftSetting.Setting.WindowSreenStyle = false;
            });
        }


        private void Time_Adv_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adv_Start returns at once and does the waiting on its own thread, so the click handler
        /// stays responsive.
        /// </summary>
        private void btn_Adv_Start_Click(object sender, RoutedEventArgs e)
        {
           Adv_Start();
        }

        private void Adv_Start()
        { 
            // An empty path is read as "emulator not installed".
            if (FuncLib.TemService.XiaoYaoService.GetPath() == "")
            {
                // Whatever the user answers, the method returns below without starting anything,
                // so they must click again after installing.
                if (MsgBox.Show(MsgBoxType.Ask, null, "检测到您尚未安装逍遥安卓虚拟机，是否现在安装虚拟机。") == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Opens the address with the system's default handler; if that throws, the
                        // error is swallowed and nothing is logged.
                        System.Diagnostics.Process.Start("http://downloads.example/emulator-setup");
                    }
                    catch
                    {
                        return;
                    }
                }
                return;
            }

            // The thread takes no argument, so t is unused, and the thread is not tracked:
            // clicking again starts another one.
            new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(t =>
             {
                 FuncLib.TemService.XiaoYaoService.Run();

                 var start = DateTime.Now;
                 // Polls once a second for up to 120 seconds. Binding is called again on each pass
                 // because the emulator may not accept it until it has booted. The loop stops
                 // early once the launcher page is in front. On timeout it simply ends, the
                 // preview still runs and the log says the start timed out.
                 while (true)
                 {
                     // The limit is checked before each pass, so a pass that starts just under 120
                     // seconds still runs Binding and a one-second sleep, making the real wait
                     // slightly longer.
                     if ((DateTime.Now - start).TotalSeconds > 120)
                     {
                         break;
                     }
                     FuncLib.TemService.XiaoYaoService.Binding();
                     System.Threading.Thread.Sleep(1000);
                     if (FuncLib.TemService.XiaoYaoService.CheckCurentPageName("com.android.launcher3.Launcher"))
                         break;
                 }

                 RefImg();
                 // The launcher check is made again here rather than kept from the loop, so the
                 // message reflects the state after the screenshot.
                 OutLog(FuncLib.TemService.XiaoYaoService.CheckCurentPageName("com.android.launcher3.Launcher") ? "虚拟机启动成功！" : "虚拟机启动超时");
             })).Start();
        }

        /// <summary>
        /// Callable from any thread. Off the UI thread it re-runs itself through a blocking
        /// Dispatcher.Invoke, so the caller waits until the image is shown.
        /// </summary>
        private void RefImg()
        {
            if (System.Threading.Thread.CurrentThread != this.Dispatcher.Thread)
            {
                this.Dispatcher.Invoke(new Action(RefImg));
                return;
            }
            // Turns the service's screenshot bitmap into an image source for the preview control.
            img_Adv_stat.Source = quaravel.WeChat.Core.Util.ExImage.ChangeBitmapToImageSource(FuncLib.TemService.XiaoYaoService.Screenshot());
        }

        /// <summary>
        /// Runs each setup step in turn on one background thread: make sure the emulator is
        /// running, fix its resolution, install WeChat, then set the input method. Each step logs
        /// its progress.
        /// </summary>
        private void btn_Adv_Init_Click(object sender, RoutedEventArgs e)
        {
            new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(t =>
            {
                // MsgBox.Show is called from this background thread, unlike in Adv_Start.
                if (FuncLib.TemService.XiaoYaoService.GetPath() == "")
                {
                    if (MsgBox.Show(MsgBoxType.Ask, null, "检测到您尚未安装逍遥安卓虚拟机，是否现在安装虚拟机。") == MessageBoxResult.Yes)
                    {
                        try
                        {
                            System.Diagnostics.Process.Start("http://downloads.example/emulator-setup");
                        }
                        catch
                        {
                            return;
                        }
                    }
                    return;
                }
                // A failed Binding is taken to mean the emulator is not running, so it is started
                // and awaited with the same 120-second launcher poll as Adv_Start.
                if (!FuncLib.TemService.XiaoYaoService.Binding())
                {
                    OutLog("检测到你没有启动虚拟机,正在启动虚拟机");
                    FuncLib.TemService.XiaoYaoService.Run();
                    
                    var start = DateTime.Now;
                    while (true)
                    {
                        if ((DateTime.Now - start).TotalSeconds > 120)
                        {
                            break;
                        }
                        FuncLib.TemService.XiaoYaoService.Binding();
                        System.Threading.Thread.Sleep(1000);
                        if (FuncLib.TemService.XiaoYaoService.CheckCurentPageName("com.android.launcher3.Launcher"))
                            break;
                    }

                    RefImg();
                    OutLog(FuncLib.TemService.XiaoYaoService.CheckCurentPageName("com.android.launcher3.Launcher") ? "虚拟机启动成功！" : "虚拟机启动超时");
                }
                OutLog("正在检查虚拟机分辨率设置");
                // When IsNeedtoSetScreen returns false, the code treats the resolution as wrong
                // and restarts the emulator with new settings.
                if (!FuncLib.TemService.XiaoYaoService.IsNeedtoSetScreen("MEmu"))
                {
                    OutLog("分辨率不符合要求");
                    OutLog("正在修改虚拟机分辨率并重启虚拟机");
                    // Fixed pauses of 1, 4 and 2 seconds come around Stop and SetResolution, so
                    // about 7 seconds pass before Run. SetResolution is called only after Stop.
                    System.Threading.Thread.Sleep(1000);
                    FuncLib.TemService.XiaoYaoService.Stop();
                    System.Threading.Thread.Sleep(4000);
                    FuncLib.TemService.XiaoYaoService.SetResolution("MEmu");
                    System.Threading.Thread.Sleep(2000);
                    FuncLib.TemService.XiaoYaoService.Run();
                   

                    var start = DateTime.Now;
                    while (true)
                    {
                        if ((DateTime.Now - start).TotalSeconds > 120)
                        {
                            break;
                        }
                        FuncLib.TemService.XiaoYaoService.Binding();
                        System.Threading.Thread.Sleep(1000);
                        if (FuncLib.TemService.XiaoYaoService.CheckCurentPageName("com.android.launcher3.Launcher"))
                            break;
                    }

                    // After the restart, no success or timeout line is logged, unlike the first
                    // start.
                    RefImg();
                }
                else
                {
                    OutLog("分辨率符合要求");
                }
                OutLog("正在检查微信安装");
                if (!Core.WeChatServices.WeChatService.CheckWeChatApkInstall())
                {
                    OutLog("微信未安装");
                    OutLog("正在为您安装微信...");
                    WeChatService.SetupWeChatApk();
                    // This re-checks every second until the install is reported, for up to 120
                    // seconds.
                    var start = DateTime.Now;
                    while (true)
                    {
                        // The install is checked before the first sleep, so a quick install ends
                        // the wait at once. Either way the loop stops after about 120 seconds.
                        if (WeChatService.CheckWeChatApkInstall() || (DateTime.Now - start).TotalSeconds > 120)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                    OutLog(WeChatService.CheckWeChatApkInstall() ? "微信安装完成" : "微信安装失败");
                }
                else
                {
                    OutLog("微信已安装");
                }

                // The input method is set even if the WeChat install failed or the emulator timed
                // out.
                this.RefImg();
                OutLog("正在设置虚拟机的输入法");
                FuncLib.TemService.XiaoYaoService.SetInputMothed();
                OutLog("输入法设置完成");
                OutLog("初始化完成");
            })).Start();

        }

        /// <summary>
        /// Raised by OutLog with the list box as sender and "Items" as the property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callable from any thread. It re-runs itself on the dispatcher thread through a blocking
        /// Invoke, so log lines keep the order of the calls.
        /// </summary>
        private void OutLog(string Log)
         {
            if (System.Threading.Thread.CurrentThread != this.Dispatcher.Thread)
            {
                this.Dispatcher.Invoke(new Action<string>(OutLog), Log);
                return;
            }
            // Writes a 24-hour time, three spaces and the message, e.g. "14:05:09   text",
            // followed by a newline.
            this.lstb_LogOut.Items.Add(string.Format("{0:HH:mm:ss}   {1}{2}",DateTime.Now, Log, Environment.NewLine));
            // Count is at least one here because an item was just added, so the index is never
            // negative.
            this.lstb_LogOut.ScrollIntoView(lstb_LogOut.Items[lstb_LogOut.Items.Count - 1]);
            if (PropertyChanged != null)
                this.PropertyChanged(lstb_LogOut, new PropertyChangedEventArgs("Items"));
        }

        private void btn_Adv_Restart_Click(object sender, RoutedEventArgs e)
        {
            // Runs on the UI thread and must return before Adv_Start checks the path and starts
            // its polling thread.
            FuncLib.TemService.XiaoYaoService.Stop();
            Adv_Start();
        }

        private void btn_Adv_Stop_Click(object sender, RoutedEventArgs e)
        {
            FuncLib.TemService.XiaoYaoService.Stop();
        }

        private void btn_SetupAdv_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                System.Diagnostics.Process.Start("http://downloads.example/emulator-setup");
            }
            catch
            {
                return;
            }
        }

        private void btn_SetupWeChatApk_Click(object sender, RoutedEventArgs e)
        {
            new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(t =>
            {
                OutLog("正在检查微信安装");
                if (!Core.WeChatServices.WeChatService.CheckWeChatApkInstall())
                {
                    OutLog("微信未安装");
                    OutLog("正在为您安装微信...");
                    WeChatService.SetupWeChatApk();
                    var start = DateTime.Now;
                    while (true)
                    {
                        if (WeChatService.CheckWeChatApkInstall() || (DateTime.Now - start).TotalSeconds > 120)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1000);
                    }
                    OutLog(WeChatService.CheckWeChatApkInstall() ? "微信安装完成" : "微信安装失败");
                }
                else
                {
                    OutLog("微信已安装");
                }
                this.RefImg();
            })).Start();
        }

        private void btn_Pictures_Clear_Click(object sender, RoutedEventArgs e)
        {
            // A path on the emulator's storage, not on the host machine.
            var Path = "/sdcard/Pictures/";
            if (FuncLib.TemService.XiaoYaoService.ExistFolder(Path))
            {
                FuncLib.TemService.XiaoYaoService.DeleteFolder(Path);
            }
            // Logged even when the folder did not exist and nothing was deleted.
            OutLog("清除完毕");
        }

        private void btn_StartService_Click(object sender, RoutedEventArgs e)
        {
            // RestartAdvService runs off the UI thread and nothing is logged when it ends.
            new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(t =>
            {
                FuncLib.TemService.XiaoYaoService.RestartAdvService();

            })).Start();
        }

        private void btn_Contect_Clear_Click(object sender, RoutedEventArgs e)
        {
            // This and ClearWeChatData run on the UI thread and block it until the service call
            // returns.
            FuncLib.TemService.XiaoYaoService.ClearNumberList();
        }

        private void btn_WeChat_Clear_Click(object sender, RoutedEventArgs e)
        {
            WeChatService.ClearWeChatData();
        }

    }
}
