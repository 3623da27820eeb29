using Core.AccountService;
using Core.FriendOperation;
using Core.SettingService;
using Core.StaticConfig;
using Core.WeChatServices;
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// Collecting and clearing friends, and the exports, against the stand-in showing a contacts
    /// list and profiles that the test writes.
    /// </summary>
    public class FriendJobTests
    {
        // Nickname, WeChat ID, region, Moments pictures on the profile.
        private static readonly string[][] Friends =
        {
            new[] { "阿明", "aming", "广东 深圳", "0" },
            new[] { "小红", "xiaohong", "北京 朝阳", "3" },
            new[] { "大伟", "dawei", "上海 浦东", "1" },
            new[] { "Lily", "lily_88", "浙江 杭州", "2" },
        };

        public FriendJobTests()
        {
            TestEnvironment.ResetData();
            TestEnvironment.StartDevice(true);
            FriendOperationService.AccountList.Clear();
            FriendOperationService.lstFriendInfo.Clear();
            FriendOperationService.AccountList.Add(new AccountItem_Status(new AccountItem { ID = Guid.NewGuid(), UserName = "u1", Password = "p" }));

            string screens = Path.Combine(TestEnvironment.State, "screens");
            Directory.CreateDirectory(screens);
            var list = "<node text=\"新的朋友\" resource-id=\"other\" bounds=\"[0,100][720,200]\" />"
                + string.Concat(Friends.Select((f, i) => string.Format("<node text=\"{0}\" resource-id=\"{1}\" bounds=\"[0,{2}][720,{3}]\" />", f[0], WeChatConfig.ContactNameId, 200 + i * 100, 300 + i * 100)));
            // WeChat's main screen has the contacts tab, which opens the list.
            File.WriteAllText(Path.Combine(screens, WeChatConfig.LauncherUIName + ".xml"), "<hierarchy><node text=\"通讯录\" bounds=\"[180,1200][360,1280]\" /></hierarchy>");
            File.WriteAllText(Path.Combine(screens, "通讯录.xml"), "<hierarchy><node>" + list + "</node></hierarchy>");
            foreach (var f in Friends)
            {
                File.WriteAllText(Path.Combine(screens, f[0] + ".xml"), string.Format(
                    "<hierarchy><node text=\"{0}\" resource-id=\"{1}\" /><node text=\"微信号: {2}\" /><node text=\"地区：{3}\" />{4}</hierarchy>",
                    f[0], WeChatConfig.ProfileNickId, f[1], f[2],
                    string.Concat(Enumerable.Repeat("<node resource-id=\"" + WeChatConfig.ProfileAlbumImageId + "\" />", int.Parse(f[3])))));
            }
        }

        [Fact]
        public void PickCollectsTheFriendsAfterTheStartPosition()
        {
            SoftSetting.Setting.Operation_StartLocation = 1;
            int refreshed = 0;
            DelegateItemChange onRefresh = () => refreshed++;
            FriendOperation_Pick.RefreshData += onRefresh;
            try
            {
                TestEnvironment.RunJob<FriendOperation_Pick>();
            }
            finally
            {
                FriendOperation_Pick.RefreshData -= onRefresh;
            }

            Assert.Equal(3, refreshed);
            Assert.Equal(Friends.Skip(1).Select(f => f[0] + "  " + f[1] + "  " + f[2]), FriendOperationService.lstFriendInfo.Select(t => t.ToString()));
            Assert.Equal("xiaohong", FriendOperationService.lstFriendInfo[0].WeChatID);
            Assert.Equal("北京 朝阳", FriendOperationService.lstFriendInfo[0].Region);
            Assert.DoesNotContain(TestEnvironment.Commands(), t => t.Contains(TestEnvironment.Tap(WeChatConfig.DeleteConfirm)));
        }

        [Fact]
        public void ClearDeletesExactlyTheFriendsBelowTheThreshold()
        {
            SoftSetting.Setting.Operation_StartLocation = 0;
            SoftSetting.Setting.Operation_FriendActivity = 2;

            var logs = TestEnvironment.RunJob<FriendOperation_Clear>();

            Assert.Equal(new[] { "已删除好友：阿明（活跃度0）", "已删除好友：大伟（活跃度1）" }, logs.Where(t => t.StartsWith("已删除")));
            Assert.Equal(2, TestEnvironment.Commands().Count(t => t.EndsWith(TestEnvironment.Tap(WeChatConfig.DeleteConfirm))));
            Assert.Empty(FriendOperationService.lstFriendInfo);
        }

        [Fact]
        public void ExportsWriteTheCollectedFriends()
        {
            FriendOperationService.lstFriendInfo.AddRange(Friends.Take(2).Select(f => new WeChatService.WeChatFriendInfo { NickName = f[0], WeChatID = f[1], Region = f[2] }));

            string excel = WeChatService.OutFriendInfoToExcel();
            using (var stream = File.OpenRead(excel))
            {
                var sheet = new XSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal(2, sheet.LastRowNum);
                Assert.Equal(new[] { "昵称", "微信号", "地区" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
                Assert.Equal(Friends[1].Take(3), sheet.GetRow(2).Cells.Select(c => c.StringCellValue));
            }
            Assert.Equal(new[] { "阿明  aming  广东 深圳", "小红  xiaohong  北京 朝阳" }, File.ReadAllLines(WeChatService.OutFriendInfoToTxt()));
            Assert.Equal(new[] { "aming", "xiaohong" }, File.ReadAllLines(WeChatService.OutWeChatToTxt()));
        }
    }
}
