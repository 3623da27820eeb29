using Core.SettingService;
using Core.StaticConfig;
using FuncLib.PublicService;
using Core.JobServices;
using Core.WeChatServices;
using FuncLib.TemService;
using ModelService;
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Core.Tests
{
    /// <summary>
    /// Fresh data for each test, and the emulator stand-in of stubs/Emulator with a fresh state.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string EmulatorBin = Path.Combine(FindRoot(), "stubs", "Emulator", "bin");

        public static readonly string State = Path.Combine(EmulatorBin, "MEmu", "state");

        public static void ResetData()
        {
            if (Directory.Exists(PathService.DataPath))
            {
                Directory.Delete(PathService.DataPath, true);
            }
            SoftSetting.Reload();
            AccountService.AccountService.Load();
        }

        /// <summary>
        /// Points the program at the stand-in and gives it a new device, switched off.
        /// </summary>
        public static void ResetEmulator()
        {
            Environment.SetEnvironmentVariable("MEmu_Path", EmulatorBin);
            WeChatConfig.ActionDelay = 0;
            if (Directory.Exists(State))
            {
                Directory.Delete(State, true);
            }
        }

        /// <summary>
        /// A stand-in WeChat APK in the program's Res folder: a zip whose manifest names the package.
        /// </summary>
        public static void WriteWeChatApk()
        {
            Directory.CreateDirectory(PathService.ResPath);
            string apk = Path.Combine(PathService.ResPath, WeChatConfig.ApkFileName);
            File.Delete(apk);
            using (var zip = ZipFile.Open(apk, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("AndroidManifest.xml").Open()))
            {
                writer.Write("<manifest package=\"" + WeChatConfig.Package + "\" />");
            }
        }

        /// <summary>
        /// A running emulator, with WeChat installed when asked.
        /// </summary>
        public static void StartDevice(bool installWeChat)
        {
            ResetEmulator();
            XiaoYaoService.Run();
            XiaoYaoService.Binding();
            if (installWeChat)
            {
                WriteWeChatApk();
                WeChatService.SetupWeChatApk();
            }
        }

        /// <summary>
        /// Starts the job as its page does and waits for the end of the run; whileRunning is
        /// called once the run has started. Gives the job's log lines.
        /// </summary>
        public static List<string> RunJob<TJob>(Action whileRunning = null) where TJob : JobRunner<TJob>, new()
        {
            var logs = new List<string>();
            var done = new ManualResetEventSlim();
            bool started = false;
            OutLog log = t => { lock (logs) { logs.Add(t); } };
            DelegateRunStatusChange status = running => { if (running) { started = true; } else { done.Set(); } };
            JobRunner<TJob>.Outlog += log;
            JobRunner<TJob>.RunStatusChange += status;
            try
            {
                JobRunner<TJob>.Start();
                if (started)
                {
                    whileRunning?.Invoke();
                    Assert.True(done.Wait(60000), "the run did not end");
                }
            }
            finally
            {
                JobRunner<TJob>.Outlog -= log;
                JobRunner<TJob>.RunStatusChange -= status;
            }
            return logs;
        }

        public static string[] Commands()
        {
            return File.ReadAllLines(Path.Combine(State, "commands.log"));
        }

        public static string[] StateLines(string name)
        {
            string file = Path.Combine(State, name);
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        public static string Tap(Point point)
        {
            return string.Format("input tap {0} {1}", point.X, point.Y);
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Client.sln")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
