/*
 * Lets the user add and delete account groups while the Groups list stays in step with
 * AccountService. The constructor fills the list once and subscribes to the static GroupsChange
 * event, and OnClosed unsubscribes. The button handlers never touch the list themselves; they call
 * AccountService, and the list is refreshed only through that event. Deleting selected groups
 * first asks whether their accounts are kept, and if so asks for a target group through
 * SelectGroupWindow.
 */
using quaravel.WeChat.Core.UI;
using quaravel.WeChat.Core.Util;
using Core.AccountService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace quaravel.WeChat.Core.UI
{
	public partial class AccountGroupManagementWindow : Window
	{
		public AccountGroupManagementWindow()
		{
			this.InitializeComponent();
			this.InitControlsEvent();
			// The list is filled before subscribing, so the window shows the current groups at
			// once instead of waiting for the first change.
			this.AccountService_GroupsChange();
			AccountService.GroupsChange += new DelegateItemChange(this.AccountService_GroupsChange);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			// The event is static, so without this removal the service would keep the closed
			// window reachable and keep resetting its ItemsSource.
			AccountService.GroupsChange -= new DelegateItemChange(this.AccountService_GroupsChange);
		}

		private void InitControlsEvent()
		{
			Add.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
			{
                // Only names of 1 to 30 characters pass; an empty box has length 0 and is refused.
                if (NameEdit.Text.Length <= 0 || NameEdit.Text.Length > 30)
                {
                    MsgBox.Show(MsgBoxType.Info, null, "分组名称须为1~30个字符长度");
                    return;
                }
                AccountService.AddGroup(NameEdit.Text);
                // Focusing and selecting the name lets the next group name be typed straight over
                // the previous one.
                NameEdit.Focus();
                NameEdit.SelectAll();
			});
			RemoveSel.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
			{
                if (Groups.SelectedItems.Count == 0)
                {
                    MsgBox.Show(MsgBoxType.Info, this, "请选择要删除的分组");
                    return;
                }
                if (MsgBox.Show(MsgBoxType.Question, this, "是否删除选中分组？") != MessageBoxResult.Yes)
                {
                    return;
                }
                // The selection is copied into a list so the chosen groups are fixed before the
                // dialogs below run.
                List<AccountGroup> groups = new List<AccountGroup>(Groups.SelectedItems.Cast<AccountGroup>());
                if (groups != null && groups.Count > 0)
                {
                    List<Guid> groupIds = groups.ConvertAll(t => t.ID);
                    // Yes keeps the accounts and then needs a target group; any other answer
                    // deletes the groups together with their accounts.
                    if (MsgBox.Show(MsgBoxType.Question, this, "是否保留分组中的账号？\n选择“是”则需选择一个分组用于保存账号\n选择“否”则会删除所选分组中的所有账号") == MessageBoxResult.Yes)
                    {
                        Guid targetGroupId;
                        // The selected ids go to SelectGroupWindow; if that dialog is not
                        // confirmed, nothing is removed at all, even though the user chose to keep
                        // the accounts.
                        if (new SelectGroupWindow
                        {
                            Owner = this
                        }.ShowDialog(groupIds.ToArray(), out targetGroupId) == true)
                        {
                            AccountService.RemoveGroup(groupIds.ToArray(), true, targetGroupId);
                            return;
                        }
                    }
                    else
                    {
                        // Guid.Empty is passed as the target because the accounts are deleted
                        // rather than moved.
                        AccountService.RemoveGroup(groupIds.ToArray(), false, Guid.Empty);
                    }
                }
			});
			RemoveAll.Click += new RoutedEventHandler(delegate(object sender, RoutedEventArgs e)
			{
				if (MsgBox.Show(MsgBoxType.Question, this, "是否删除所有分组？") == MessageBoxResult.Yes)
				{
					// The second answer becomes the flag: Yes keeps every account (the message
					// says they go to the ungrouped group), while No or any other result passes
					// false and deletes them.
					AccountService.EmptyGroup(MsgBox.Show(MsgBoxType.Question, this, "是否保留所有账号？\n选择“是”则会将所有账号放入“未分组”中\n选择“否”则会删除所有账号") == MessageBoxResult.Yes);
				}
			});
		}

		private void AccountService_GroupsChange()
		{
			// The whole ItemsSource is replaced, so any selection in the list is lost on every
			// change.
			this.Groups.ItemsSource = AccountService.GetGroup(false, false);
		}
	}
}
