using Core.AccountService;
using Core.CircleOfFriendsServices;
using Core.SettingService;
using Core.ShareCollectionServices;
using Core.StaticConfig;
using Core.WeChatServices;
using ModelService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// The Moments and share jobs, started as their pages start them, against the stand-in.
    /// </summary>
    public class JobTests
    {
        public JobTests()
        {
            TestEnvironment.ResetData();
            CircleOfFriendsService.AccountList.Clear();
            CircleOfFriendsService.MessageList.Clear();
            CircleOfFriendsService.ImgList.Clear();
            ShareCollectionService.AccountList.Clear();
            ShareCollectionService.CollectionList.Clear();
            ShareCollectionService.GongzhongList.Clear();
            ShareCollectionService.FriendCardList.Clear();
            var setting = SoftSetting.Setting;
            setting.Circle_AccountDelay = setting.Circle_SendDelay = 0;
            setting.Share_AccountDelay = setting.Share_SendDelay = 0;
        }

        private static void AddAccounts(List<AccountItem_Status> list, params string[] users)
        {
            list.AddRange(users.Select(t => new AccountItem_Status(new AccountItem { ID = Guid.NewGuid(), UserName = t, Password = "pw" + t })));
        }

        [Fact]
        public void PostingStartsAtTheMarkerAndSendsPicturesAndChineseText()
        {
            TestEnvironment.StartDevice(true);
            AddAccounts(CircleOfFriendsService.AccountList, "u1", "u2", "u3");
            CircleOfFriendsService.AccountList[1].Status = AccountStatusEnum.开始位置设定中;
            CircleOfFriendsService.MessageList.Add(new GUIDstring("今天天气 不错's"));
            CircleOfFriendsService.MessageList.Add(new GUIDstring("第二条"));
            string picture = Path.Combine(Path.GetTempPath(), "moment.png");
            File.WriteAllText(picture, "png");
            CircleOfFriendsService.ImgList.Add(picture);

            var logs = TestEnvironment.RunJob<CircleOfFriendsMessageService>();

            Assert.Equal(new[] { "u2", "pwu2", "今天天气 不错's", "u3", "pwu3", "第二条" }, TestEnvironment.StateLines("typed.txt"));
            Assert.True(File.Exists(Path.Combine(TestEnvironment.State, "sdcard", "Pictures", "moment.png")));
            var commands = TestEnvironment.Commands();
            Assert.Contains(commands, t => t.Contains("MEDIA_SCANNER_SCAN_FILE -d file:///sdcard/Pictures/moment.png"));
            Assert.Contains(commands, t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.AlbumFirstCheck)));
            Assert.Equal(2, commands.Count(t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.MomentsPublish))));
            Assert.All(CircleOfFriendsService.AccountList, t => Assert.Equal(AccountStatusEnum.等待, t.Status));
            Assert.False(CircleOfFriendsService.isRun);
            Assert.Contains("发布朋友圈完成", logs);
        }

        [Fact]
        public void CommentAndLikeWorkOnTheNextPostOncePerItem()
        {
            TestEnvironment.StartDevice(true);
            SoftSetting.Setting.Circle_AccountSendNum = 2;
            AddAccounts(CircleOfFriendsService.AccountList, "u1");
            CircleOfFriendsService.MessageList.Add(new GUIDstring("赞一个"));
            CircleOfFriendsService.MessageList.Add(new GUIDstring("好看"));

            TestEnvironment.RunJob<CircleOfFriendReplySedrvice>();
            Assert.Equal(new[] { "u1", "pwu1", "赞一个", "好看" }, TestEnvironment.StateLines("typed.txt"));
            Assert.Equal(2, TestEnvironment.Commands().Count(t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.SendComment))));

            // Liking needs no messages.
            CircleOfFriendsService.MessageList.Clear();
            TestEnvironment.RunJob<CircleOfFriendAgreeService>();
            var commands = TestEnvironment.Commands();
            Assert.Equal(2, commands.Count(t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.LikeButton))));
            Assert.Equal(4, commands.Count(t => t.Contains("input swipe")));
        }

        [Fact]
        public void EachShareFunctionReachesEachTarget()
        {
            var lists = new Dictionary<ShareFunOperation, List<GUIDstring>>
            {
                { ShareFunOperation.推荐收藏, ShareCollectionService.CollectionList },
                { ShareFunOperation.推荐公众号, ShareCollectionService.GongzhongList },
                { ShareFunOperation.推荐名片, ShareCollectionService.FriendCardList },
            };
            AddAccounts(ShareCollectionService.AccountList, "u1");
            foreach (var what in lists.Keys)
            {
                lists[what].Add(new GUIDstring("名字" + what));
            }
            foreach (var what in lists.Keys)
            {
                SoftSetting.Setting.ShareFunoperation = what;
                foreach (var target in new[] { "contact", "group", "moments" })
                {
                    TestEnvironment.StartDevice(true);
                    if (target == "contact")
                    {
                        TestEnvironment.RunJob<ShareCollctionTxlService>();
                    }
                    else if (target == "group")
                    {
                        TestEnvironment.RunJob<ShareCollectionQunliaoService>();
                    }
                    else
                    {
                        TestEnvironment.RunJob<ShareCollectionCircleService>();
                    }
                    Assert.Equal("名字" + what, TestEnvironment.StateLines("typed.txt").Last());
                    var commands = TestEnvironment.Commands();
                    Assert.Equal(what == ShareFunOperation.推荐收藏, commands.Any(t => t.EndsWith("am start -n " + WeChatConfig.FavoriteIndexUI)));
                    Assert.Equal(target == "group", commands.Any(t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.SelectGroupChat))));
                    Assert.Equal(target == "moments", commands.Any(t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.MenuShareMoments))));
                    Assert.Equal(target != "moments", commands.Any(t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.ConfirmSend))));
                }
            }
        }

        [Fact]
        public void RandomModeDrawsMessagesOutOfTurn()
        {
            TestEnvironment.StartDevice(true);
            SoftSetting.Setting.Share_AccountSendNum = 24;
            SoftSetting.Setting.Share_MsgSelectMod = EnumerationSelectMod.随机;
            AddAccounts(ShareCollectionService.AccountList, "u1");
            var names = new[] { "a", "b", "c" };
            ShareCollectionService.CollectionList.AddRange(names.Select(t => new GUIDstring(t)));

            TestEnvironment.RunJob<ShareCollctionTxlService>();

            var sent = TestEnvironment.StateLines("typed.txt").Skip(2).ToArray();
            Assert.Equal(24, sent.Length);
            Assert.All(sent, t => Assert.Contains(t, names));
            Assert.NotEqual(Enumerable.Range(0, 24).Select(i => names[i % 3]), sent);
        }

        [Fact]
        public void PauseHoldsTheRunUntilResumed()
        {
            TestEnvironment.StartDevice(true);
            SoftSetting.Setting.Circle_AccountSendNum = 3;
            AddAccounts(CircleOfFriendsService.AccountList, "u1");
            CircleOfFriendsService.MessageList.Add(new GUIDstring("消息"));

            TestEnvironment.RunJob<CircleOfFriendReplySedrvice>(() =>
            {
                CircleOfFriendReplySedrvice.Pause();
                Assert.True(CircleOfFriendsService.IsPause);
                Thread.Sleep(1500);
                int count = TestEnvironment.Commands().Length;
                Thread.Sleep(1000);
                Assert.Equal(count, TestEnvironment.Commands().Length);
                Assert.True(CircleOfFriendsService.isRun);
                CircleOfFriendReplySedrvice.Resume();
            });

            Assert.Equal(3, TestEnvironment.StateLines("typed.txt").Count(t => t == "消息"));
            Assert.False(CircleOfFriendsService.IsPause);
        }

        [Fact]
        public void StopEndsInsideADelayAndLeavesTheMarkerOnTheCurrentAccount()
        {
            TestEnvironment.StartDevice(true);
            SoftSetting.Setting.Share_AccountSendNum = 2;
            SoftSetting.Setting.Share_SendDelay = 60;
            AddAccounts(ShareCollectionService.AccountList, "u1", "u2");
            ShareCollectionService.CollectionList.Add(new GUIDstring("收藏"));
            var begun = DateTime.Now;

            var logs = TestEnvironment.RunJob<ShareCollctionTxlService>(() =>
            {
                while (!TestEnvironment.StateLines("typed.txt").Contains("收藏"))
                {
                    Thread.Sleep(100);
                }
                // Another job of the same page is refused while this one runs.
                ShareCollectionQunliaoService.Start();
                ShareCollctionTxlService.Stop();
            });

            Assert.True((DateTime.Now - begun).TotalSeconds < 30);
            Assert.Equal(new[] { AccountStatusEnum.开工, AccountStatusEnum.离线 }, ShareCollectionService.AccountList.Select(t => t.Status).ToArray());
            Assert.Single(TestEnvironment.StateLines("typed.txt"), "收藏");
            Assert.Contains("分享到通讯录已停止", logs);
            Assert.False(ShareCollectionService.isRun);
        }

        [Fact]
        public void LoopStartsOverFromTheFirstAccount()
        {
            TestEnvironment.StartDevice(true);
            SoftSetting.Setting.CircleisLoop = true;
            AddAccounts(CircleOfFriendsService.AccountList, "u1", "u2");
            CircleOfFriendsService.AccountList[1].Status = AccountStatusEnum.开始位置设定中;
            CircleOfFriendsService.MessageList.Add(new GUIDstring("循环"));

            TestEnvironment.RunJob<CircleOfFriendsMessageService>(() =>
            {
                while (TestEnvironment.StateLines("typed.txt").Count(t => t == "u2") < 2)
                {
                    Thread.Sleep(100);
                }
                CircleOfFriendsMessageService.Stop();
            });

            var typed = TestEnvironment.StateLines("typed.txt");
            Assert.Equal(new[] { "u2", "pwu2", "循环", "u1", "pwu1", "循环", "u2" }, typed.Take(7));
        }

        [Fact]
        public void NoAccountsOrNoMessagesDoNotStart()
        {
            CircleOfFriendsService.MessageList.Add(new GUIDstring("消息"));
            Assert.Contains("请先导入账号", TestEnvironment.RunJob<CircleOfFriendsMessageService>());

            AddAccounts(ShareCollectionService.AccountList, "u1");
            ShareCollectionService.CollectionList.Add(new GUIDstring("收藏"));
            SoftSetting.Setting.ShareFunoperation = ShareFunOperation.推荐名片;
            Assert.Equal(new[] { "请先添加消息" }, TestEnvironment.RunJob<ShareCollectionQunliaoService>());
            Assert.False(ShareCollectionService.isRun);
        }

        [Fact]
        public void AFailedLoginGoesOnWithTheNextAccount()
        {
            TestEnvironment.StartDevice(false);
            AddAccounts(CircleOfFriendsService.AccountList, "u1", "u2");
            CircleOfFriendsService.MessageList.Add(new GUIDstring("消息"));

            var logs = TestEnvironment.RunJob<CircleOfFriendsMessageService>();

            Assert.Contains("账号u1登录失败，跳过", logs);
            Assert.Contains("账号u2登录失败，跳过", logs);
            Assert.Empty(TestEnvironment.StateLines("typed.txt"));
            Assert.All(CircleOfFriendsService.AccountList, t => Assert.Equal(AccountStatusEnum.等待, t.Status));
        }
    }
}
