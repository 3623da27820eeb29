using Core.SettingService;
using Core.StaticConfig;
using ModelService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace FuncLib.TemService
{
    /// <summary>
    /// Drives the XiaoYao (MEmu) emulator through its console memuc.exe and its adb.exe, both in
    /// the folder GetPath() returns.
    /// </summary>
    public static class XiaoYaoService
    {
        public static event OutLog outLog;

        /// <summary>
        /// %MEmu_Path%\MEmu when memuc.exe is there, else "".
        /// </summary>
        public static string GetPath()
        {
            string root = Environment.GetEnvironmentVariable("MEmu_Path");
            if (string.IsNullOrEmpty(root))
            {
                return "";
            }
            string path = Path.Combine(root, "MEmu");
            return File.Exists(Path.Combine(path, "memuc.exe")) ? path : "";
        }

        public static void Run()
        {
            Log("正在启动虚拟机");
            Memuc("start -n " + WeChatConfig.EmulatorName);
        }

        public static void Stop()
        {
            Log("正在关闭虚拟机");
            Memuc("stop -n " + WeChatConfig.EmulatorName);
        }

        /// <summary>
        /// true when the emulator already has the 720×1280 screen at 320 dpi.
        /// </summary>
        public static bool IsNeedtoSetScreen(string name)
        {
            return GetConfig(name, "resolution_width") == WeChatConfig.ScreenWidth.ToString()
                && GetConfig(name, "resolution_height") == WeChatConfig.ScreenHeight.ToString()
                && GetConfig(name, "vbox_dpi") == WeChatConfig.ScreenDpi.ToString();
        }

        public static void SetResolution(string name)
        {
            Log("正在设置分辨率");
            Memuc(string.Format("setconfigex -n {0} resolution_width {1}", name, WeChatConfig.ScreenWidth));
            Memuc(string.Format("setconfigex -n {0} resolution_height {1}", name, WeChatConfig.ScreenHeight));
            Memuc(string.Format("setconfigex -n {0} vbox_dpi {1}", name, WeChatConfig.ScreenDpi));
        }

        public static bool Binding()
        {
            return Adb("connect " + WeChatConfig.Device).Contains("connected to");
        }

        /// <summary>
        /// true when the focused activity is name.
        /// </summary>
        public static bool CheckCurentPageName(string name)
        {
            var focus = Regex.Match(Shell("dumpsys window windows"), @"mCurrentFocus=Window\{\S+ \S+ ([^}]+)\}");
            return focus.Success && focus.Groups[1].Value.Substring(focus.Groups[1].Value.IndexOf('/') + 1) == name;
        }

        /// <summary>
        /// The emulator's screen, or null: by screencap when WindowSreenStyle is true, else a
        /// copy of the emulator's window from the desktop (Windows only).
        /// </summary>
        public static Bitmap Screenshot()
        {
            try
            {
                if (SoftSetting.Setting.WindowSreenStyle)
                {
                    string local = Path.GetTempFileName();
                    Shell("screencap -p /sdcard/screenshot.png");
                    Pull("/sdcard/screenshot.png", local);
                    Bitmap copy;
                    using (var image = new Bitmap(local))
                    {
                        copy = new Bitmap(image);
                    }
                    File.Delete(local);
                    return copy;
                }
                return CopyWindow();
            }
            catch (Exception e)
            {
                Log("截图失败：" + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Enables and selects the ADB keyboard, which InputText types through.
        /// </summary>
        public static void SetInputMothed()
        {
            Shell("ime enable " + WeChatConfig.AdbKeyboard);
            Shell("ime set " + WeChatConfig.AdbKeyboard);
        }

        public static bool ExistFolder(string path)
        {
            return !Shell("ls " + path).Contains("No such file");
        }

        public static void DeleteFolder(string path)
        {
            Shell("rm -r " + path);
        }

        public static void RestartAdvService()
        {
            Log("正在重启ADB服务");
            Adb("kill-server");
            Adb("start-server");
            Log(Binding() ? "ADB服务已连接" : "ADB服务连接失败");
        }

        public static void ClearNumberList()
        {
            Shell("pm clear " + WeChatConfig.ContactsPackage);
        }

        /// <summary>
        /// Puts the numbers into the emulator's contacts: a vCard opened with the contacts importer.
        /// </summary>
        public static void ImportNumberList(List<string> numbers)
        {
            string local = Path.GetTempFileName();
            File.WriteAllLines(local, numbers.Select(t => "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:" + t + "\r\nTEL;TYPE=CELL:" + t + "\r\nEND:VCARD"));
            Push(local, "/sdcard/contacts.vcf");
            File.Delete(local);
            Shell("am start -a android.intent.action.VIEW -d file:///sdcard/contacts.vcf -t text/x-vcard");
            Log(string.Format("已导入{0}个号码", numbers.Count));
        }

        #region 设备操作

        public static string Shell(string command)
        {
            return Adb("-s " + WeChatConfig.Device + " shell \"" + command.Replace("\"", "\\\"") + "\"");
        }

        public static void Tap(Point point)
        {
            Act(string.Format("input tap {0} {1}", point.X, point.Y));
        }

        /// <summary>
        /// A swipe; from and to the same point, a long press.
        /// </summary>
        public static void Swipe(Point from, Point to, int milliseconds)
        {
            Act(string.Format("input swipe {0} {1} {2} {3} {4}", from.X, from.Y, to.X, to.Y, milliseconds));
        }

        public static void Back()
        {
            Act("input keyevent 4");
        }

        /// <summary>
        /// Types text through the ADB keyboard, which keeps Chinese text whole.
        /// </summary>
        public static void InputText(string text)
        {
            Act("am broadcast -a ADB_INPUT_TEXT --es msg '" + text.Replace("'", "'\\''") + "'");
        }

        /// <summary>
        /// false when the activity could not be started.
        /// </summary>
        public static bool StartActivity(string component)
        {
            return Act("am start -n " + component).Contains("Starting");
        }

        public static void Push(string local, string remote)
        {
            Adb(string.Format("-s {0} push \"{1}\" \"{2}\"", WeChatConfig.Device, local, remote));
        }

        public static void Pull(string remote, string local)
        {
            Adb(string.Format("-s {0} pull \"{1}\" \"{2}\"", WeChatConfig.Device, remote, local));
        }

        public static string Install(string apk)
        {
            return Adb(string.Format("-s {0} install -r \"{1}\"", WeChatConfig.Device, apk));
        }

        /// <summary>
        /// The current screen's UI hierarchy, or an empty one when the dump fails.
        /// </summary>
        public static XDocument DumpUI()
        {
            string local = Path.GetTempFileName();
            try
            {
                Shell("uiautomator dump /sdcard/window_dump.xml");
                Pull("/sdcard/window_dump.xml", local);
                return XDocument.Load(local);
            }
            catch (Exception)
            {
                return new XDocument(new XElement("hierarchy"));
            }
            finally
            {
                File.Delete(local);
            }
        }

        /// <summary>
        /// A command that changes the screen, then the pause the screen needs to follow.
        /// </summary>
        private static string Act(string command)
        {
            string output = Shell(command);
            Thread.Sleep(WeChatConfig.ActionDelay);
            return output;
        }

        #endregion

        private static string GetConfig(string name, string key)
        {
            return Memuc(string.Format("getconfigex -n {0} {1}", name, key)).Replace("Value:", "").Trim();
        }

        private static string Memuc(string args)
        {
            return Execute("memuc.exe", args);
        }

        private static string Adb(string args)
        {
            return Execute("adb.exe", args);
        }

        private static string Execute(string program, string args)
        {
            var info = new ProcessStartInfo(Path.Combine(GetPath(), program), args)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8,
            };
            try
            {
                using (var process = Process.Start(info))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output + error.Result;
                }
            }
            catch (Exception e)
            {
                Log(program + "运行失败：" + e.Message);
                return "";
            }
        }

        private static void Log(string message)
        {
            outLog?.Invoke(message);
        }

        #region 窗口截图

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// The emulator's window as it stands on the desktop.
        /// </summary>
        private static Bitmap CopyWindow()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return null;
            }
            var window = Process.GetProcessesByName(WeChatConfig.EmulatorProcess).FirstOrDefault(t => t.MainWindowHandle != IntPtr.Zero);
            RECT rect;
            if (window == null || !GetWindowRect(window.MainWindowHandle, out rect))
            {
                return null;
            }
            var bitmap = new Bitmap(rect.Right - rect.Left, rect.Bottom - rect.Top);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.CopyFromScreen(rect.Left, rect.Top, 0, 0, bitmap.Size);
            }
            return bitmap;
        }

        #endregion
    }
}
