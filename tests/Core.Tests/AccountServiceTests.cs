using Core.AccountService;
using Core.SettingService;
using ModelService;
using System;
using System.Linq;
using Xunit;

namespace Core.Tests
{
    public class AccountServiceTests
    {
        public AccountServiceTests()
        {
            TestEnvironment.ResetData();
        }

        [Fact]
        public void GroupsAndAccountsAreAddedEditedListedAndReadBack()
        {
            int changes = 0;
            DelegateItemChange onChange = () => changes++;
            AccountService.AccountService.GroupsChange += onChange;
            try
            {
                AccountService.AccountService.AddGroup("甲组");
            }
            finally
            {
                AccountService.AccountService.GroupsChange -= onChange;
            }
            Assert.Equal(1, changes);
            var group = AccountService.AccountService.GetGroup(false, false).Single();
            Assert.Equal("甲组", group.ToString());

            // The add-account window: a new account, then the same window editing it.
            AccountService.AccountService.AddAccount(group.ID, "user1", "pw1");
            AccountService.AccountService.AddAccount(Guid.Empty, "user2", "pw2");
            var first = AccountService.AccountService.GetAccount_ByGroup(group.ID).Single();
            AccountService.AccountService.ModifyAccount(first.ID, Guid.Empty, "user1b", "pw1b");

            AccountService.AccountService.Load();
            Assert.Equal(new[] { "全部", "未分组", "甲组" }, AccountService.AccountService.GetGroup(true, true).Select(t => t.Name));
            Assert.Equal(new[] { "未分组", "甲组" }, AccountService.AccountService.GetGroup(false, true).Select(t => t.Name));
            Assert.Equal(Guid.Empty, AccountService.AccountService.GetGroup(false, true)[0].ID);
            var all = AccountService.AccountService.GetGroup(true, true)[0].ID;
            Assert.Equal(new[] { "user1b", "user2" }, AccountService.AccountService.GetAccount_ByGroup(all).Select(t => t.ToString()));
            Assert.Equal("pw1b", AccountService.AccountService.GetAccount_ByGroup(Guid.Empty)[0].Password);
            Assert.Empty(AccountService.AccountService.GetAccount_ByGroup(group.ID));
        }

        [Fact]
        public void RemovingGroupsKeepsAccountsInTheTargetOrDeletesThem()
        {
            AccountService.AccountService.AddGroup("A");
            AccountService.AccountService.AddGroup("B");
            AccountService.AccountService.AddGroup("C");
            var groups = AccountService.AccountService.GetGroup(false, false);
            AccountService.AccountService.AddAccount(groups[0].ID, "a", "p");
            AccountService.AccountService.AddAccount(groups[1].ID, "b", "p");
            AccountService.AccountService.AddAccount(groups[2].ID, "c", "p");

            AccountService.AccountService.RemoveGroup(new[] { groups[0].ID }, true, groups[2].ID);
            Assert.Equal(new[] { "a", "c" }, AccountService.AccountService.GetAccount_ByGroup(groups[2].ID).Select(t => t.UserName).OrderBy(t => t));

            AccountService.AccountService.RemoveGroup(new[] { groups[1].ID }, false, Guid.Empty);
            AccountService.AccountService.Load();
            Assert.Equal(new[] { "C" }, AccountService.AccountService.GetGroup(false, false).Select(t => t.Name));
            Assert.Equal(2, AccountService.AccountService.GetAccount_ByGroup(AccountService.AccountService.AllGroupID).Length);
        }

        [Fact]
        public void EmptyingGroupsKeepsAccountsUngroupedOrDeletesAll()
        {
            AccountService.AccountService.AddGroup("A");
            var group = AccountService.AccountService.GetGroup(false, false)[0];
            AccountService.AccountService.AddAccount(group.ID, "a", "p");
            AccountService.AccountService.AddAccount(Guid.Empty, "b", "p");

            AccountService.AccountService.EmptyGroup(true);
            Assert.Empty(AccountService.AccountService.GetGroup(false, false));
            Assert.Equal(2, AccountService.AccountService.GetAccount_ByGroup(Guid.Empty).Length);

            AccountService.AccountService.AddGroup("B");
            AccountService.AccountService.EmptyGroup(false);
            AccountService.AccountService.Load();
            Assert.Empty(AccountService.AccountService.GetGroup(false, false));
            Assert.Empty(AccountService.AccountService.GetAccount_ByGroup(AccountService.AccountService.AllGroupID));
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            Assert.Equal(EnumerationSelectMod.Order, EnumerationSelectMod.顺序);
            SoftSetting.Setting.Share_MsgSelectMod = EnumerationSelectMod.随机;
            SoftSetting.Setting.ShareFunoperation = ShareFunOperation.推荐名片;
            SoftSetting.Setting.Circle_AccountSendNum = 7;
            SoftSetting.Setting.WindowSreenStyle = false;
            SoftSetting.Save();
            SoftSetting.Reload();
            Assert.Equal(EnumerationSelectMod.Random, SoftSetting.Setting.Share_MsgSelectMod);
            Assert.Equal(ShareFunOperation.推荐名片, SoftSetting.Setting.ShareFunoperation);
            Assert.Equal(7, SoftSetting.Setting.Circle_AccountSendNum);
            Assert.False(SoftSetting.Setting.WindowSreenStyle);
        }
    }
}
