/*
 * A WPF dialog for adding or editing an account: ShowDialog(AccountItem, Guid) loads the group
 * combo box from AccountService, pre-fills the fields when an account is given, shows the modal
 * window, and on acceptance calls ModifyAccount or AddAccount. Accept_Click closes with true only
 * once user name and password are non-blank.
 */
using Core.AccountService;
using quaravel.WeChat.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace quaravel.WeChat.Core.UI
{
	/// <summary>
	/// AddAccountWindow.xaml 的交互逻辑
	/// </summary>
	public partial class AddAccountWindow : Window
	{
		public AddAccountWindow()
		{
			this.InitializeComponent();

			Accept.Click += new RoutedEventHandler(Accept_Click);
			Cancel.Click += (object sender, RoutedEventArgs e) =>{DialogResult = false;};
		}

		void Accept_Click(object sender, RoutedEventArgs e)
		{
			// User name is checked before password; the failing box is focused and its text
			// selected so the user can retype at once.
			if (string.IsNullOrWhiteSpace(UserName.Text.Trim()))
			{
				MsgBox.Show(MsgBoxType.Warning, this, "用户名不能为空");
				UserName.Focus();
				UserName.SelectAll();
				return;
			}
			if (string.IsNullOrWhiteSpace(Password.Text.Trim()))
			{
				MsgBox.Show(MsgBoxType.Warning, this, "密码不能为空");
				Password.Focus();
				Password.SelectAll();
				return;
			}

			DialogResult = true;
		}

		/// <summary>
		/// A null Account means add mode, where DefaultGroupID is preselected; otherwise the
		/// account's own group is.
		/// </summary>
		public bool? ShowDialog(AccountItem Account,Guid DefaultGroupID)
		{
			List<AccountGroup> GroupList = new List<AccountGroup>(AccountService.GetGroup(false,true));
			Group.ItemsSource = GroupList;
			if (Account != null)
			{
				Title = "编辑账号";
				UserName.Text = Account.UserName;
				Password.Text = Account.Password;
				SelectGroup(Account.Group);
			}
			else
			{
				Title = "添加账号";
				SelectGroup(DefaultGroupID);
			}

			bool? Result = base.ShowDialog();
			// Nothing is saved unless the user accepted.
			if (Result.Value)
			{
				AccountGroup GroupItem = (AccountGroup)Group.SelectedItem;
				// With no group selected the account is stored under Guid.Empty.
				Guid GroupID = GroupItem != null ? GroupItem.ID : Guid.Empty;
				if (Account != null)
				{
					//  修改账号
					AccountService.ModifyAccount(Account.ID, GroupID, UserName.Text, Password.Text);
				}
				else
				{
					//  添加账号
					AccountService.AddAccount(GroupID, UserName.Text, Password.Text);
				}
			}

			return Result;
		}

		private void SelectGroup(Guid GroupID)
		{
			if (Group.Items != null)
			{
				List<AccountGroup> GroupList = new List<AccountGroup>(Group.Items.Cast<AccountGroup>());
				int index = GroupList.FindIndex(t => { return t.ID == GroupID; });
				// An ID not in the list gives -1, so the first group is selected instead.
				Group.SelectedIndex = index > -1 ? index : 0;
			}
		}
	}
}
