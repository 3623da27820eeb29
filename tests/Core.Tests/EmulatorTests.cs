using Core.SettingService;
using Core.StaticConfig;
using Core.WeChatServices;
using FuncLib.TemService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The emulator page's handlers, call by call, against the stand-in.
    /// </summary>
    public class EmulatorTests
    {
        private const string Launcher = "com.android.launcher3.Launcher";

        public EmulatorTests()
        {
            TestEnvironment.ResetData();
            TestEnvironment.ResetEmulator();
        }

        [Fact]
        public void StartBindsAndShowsTheLauncherScreen()
        {
            var logs = new List<string>();
            ModelService.OutLog log = logs.Add;
            XiaoYaoService.outLog += log;
            try
            {
                Assert.NotEqual("", XiaoYaoService.GetPath());
                Assert.False(XiaoYaoService.Binding());
                XiaoYaoService.Run();
                Assert.True(XiaoYaoService.Binding());
                Assert.True(XiaoYaoService.CheckCurentPageName(Launcher));
                using (var screen = XiaoYaoService.Screenshot())
                {
                    Assert.Equal(1280, screen.Width);
                    Assert.Equal(720, screen.Height);
                }
                XiaoYaoService.RestartAdvService();
                XiaoYaoService.Stop();
                Assert.False(XiaoYaoService.Binding());
            }
            finally
            {
                XiaoYaoService.outLog -= log;
            }
            Assert.Contains("ADB服务已连接", logs);
        }

        [Fact]
        public void InitialiseSetsTheResolutionInstallsWeChatAndSelectsTheKeyboard()
        {
            TestEnvironment.WriteWeChatApk();
            XiaoYaoService.Run();
            Assert.True(XiaoYaoService.Binding());
            Assert.False(XiaoYaoService.IsNeedtoSetScreen("MEmu"));
            XiaoYaoService.Stop();
            XiaoYaoService.SetResolution("MEmu");
            XiaoYaoService.Run();
            Assert.True(XiaoYaoService.Binding());
            Assert.True(XiaoYaoService.IsNeedtoSetScreen("MEmu"));
            using (var screen = XiaoYaoService.Screenshot())
            {
                Assert.Equal(720, screen.Width);
                Assert.Equal(1280, screen.Height);
            }

            Assert.False(WeChatService.CheckWeChatApkInstall());
            WeChatService.SetupWeChatApk();
            Assert.True(WeChatService.CheckWeChatApkInstall());
            XiaoYaoService.SetInputMothed();
            Assert.Contains("adb -s 127.0.0.1:21503 shell ime set " + WeChatConfig.AdbKeyboard, TestEnvironment.Commands());

            // A run of the same handler on a set-up emulator changes nothing.
            Assert.True(XiaoYaoService.IsNeedtoSetScreen("MEmu"));
            Assert.True(WeChatService.CheckWeChatApkInstall());
        }

        [Fact]
        public void ClipboardScreenshotsNeedTheWindowsDesktop()
        {
            XiaoYaoService.Run();
            SoftSetting.Setting.WindowSreenStyle = false;
            Assert.Null(XiaoYaoService.Screenshot());
            Assert.DoesNotContain(TestEnvironment.Commands(), t => t.Contains("screencap"));
        }

        [Fact]
        public void PicturesContactsAndWeChatDataAreCleared()
        {
            XiaoYaoService.Run();
            Assert.False(XiaoYaoService.ExistFolder(WeChatConfig.PicturesPath));
            string picture = Path.GetTempFileName();
            XiaoYaoService.Push(picture, WeChatConfig.PicturesPath);
            Assert.True(XiaoYaoService.ExistFolder(WeChatConfig.PicturesPath));
            XiaoYaoService.DeleteFolder(WeChatConfig.PicturesPath);
            Assert.False(XiaoYaoService.ExistFolder(WeChatConfig.PicturesPath));

            XiaoYaoService.ImportNumberList(new List<string> { "13800138000", "13900139000" });
            Assert.Equal(new[] { "13800138000", "13900139000" }, TestEnvironment.StateLines("contacts.txt"));
            XiaoYaoService.ClearNumberList();
            Assert.Empty(TestEnvironment.StateLines("contacts.txt"));

            WeChatService.ClearWeChatData();
            Assert.Equal("adb -s 127.0.0.1:21503 shell pm clear com.tencent.mm", TestEnvironment.Commands().Last());
        }

        [Fact]
        public void NoEmulatorGivesAnEmptyPath()
        {
            Environment.SetEnvironmentVariable("MEmu_Path", Path.GetTempPath());
            Assert.Equal("", XiaoYaoService.GetPath());
            Environment.SetEnvironmentVariable("MEmu_Path", null);
            Assert.Equal("", XiaoYaoService.GetPath());
        }
    }
}
