using FuncLib.PublicService;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.AccountService
{
    /// <summary>
    /// Groups and accounts, saved to the data folder at every change.
    /// </summary>
    public static class AccountService
    {
        private const string FileName = "accounts.json";

        /// <summary>
        /// The ID of "全部", the entry that stands for every account.
        /// </summary>
        public static readonly Guid AllGroupID = new Guid("6f1c2b1e-0a57-4c39-9d5e-2f7a0c3b9a11");

        private static Store store = PathService.ReadJson<Store>(FileName);

        public static event DelegateItemChange GroupsChange;

        public static AccountGroup[] GetGroup(bool includeAll, bool includeUngrouped)
        {
            var list = new List<AccountGroup>();
            if (includeAll)
            {
                list.Add(new AccountGroup { ID = AllGroupID, Name = "全部" });
            }
            if (includeUngrouped)
            {
                list.Add(new AccountGroup { ID = Guid.Empty, Name = "未分组" });
            }
            list.AddRange(store.Groups);
            return list.ToArray();
        }

        public static AccountItem[] GetAccount_ByGroup(Guid groupId)
        {
            return store.Accounts.Where(t => groupId == AllGroupID || t.Group == groupId).ToArray();
        }

        public static void AddGroup(string name)
        {
            store.Groups.Add(new AccountGroup { ID = Guid.NewGuid(), Name = name });
            Save(true);
        }

        /// <summary>
        /// Removes the groups; their accounts move to targetGroup when kept, else they are deleted.
        /// </summary>
        public static void RemoveGroup(Guid[] ids, bool keepAccounts, Guid targetGroup)
        {
            store.Groups.RemoveAll(t => ids.Contains(t.ID));
            if (keepAccounts)
            {
                store.Accounts.FindAll(t => ids.Contains(t.Group)).ForEach(t => t.Group = targetGroup);
            }
            else
            {
                store.Accounts.RemoveAll(t => ids.Contains(t.Group));
            }
            Save(true);
        }

        /// <summary>
        /// Removes every group; kept accounts become ungrouped, else all accounts are deleted.
        /// </summary>
        public static void EmptyGroup(bool keepAccounts)
        {
            if (!keepAccounts)
            {
                store.Accounts.Clear();
            }
            RemoveGroup(store.Groups.ConvertAll(t => t.ID).ToArray(), true, Guid.Empty);
        }

        public static void AddAccount(Guid group, string userName, string password)
        {
            store.Accounts.Add(new AccountItem { ID = Guid.NewGuid(), Group = group, UserName = userName, Password = password });
            Save(false);
        }

        public static void ModifyAccount(Guid id, Guid group, string userName, string password)
        {
            var account = store.Accounts.Find(t => t.ID == id);
            if (account == null)
            {
                return;
            }
            account.Group = group;
            account.UserName = userName;
            account.Password = password;
            Save(false);
        }

        /// <summary>
        /// Reads the accounts file again.
        /// </summary>
        internal static void Load()
        {
            store = PathService.ReadJson<Store>(FileName);
        }

        private static void Save(bool groupsChanged)
        {
            PathService.WriteJson(FileName, store);
            if (groupsChanged)
            {
                GroupsChange?.Invoke();
            }
        }

        private class Store
        {
            public List<AccountGroup> Groups { get; set; } = new List<AccountGroup>();

            public List<AccountItem> Accounts { get; set; } = new List<AccountItem>();
        }
    }
}
