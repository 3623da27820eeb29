/*
 * A dialog for picking accounts. The user chooses a group, ticks accounts, and ShowDialog returns
 * the ticked ones through its out array. AllList holds AccountItem_Check wrappers for the current
 * group's accounts and is rebuilt on every group change, so ticks made in an earlier group are
 * dropped. SelectAll sets IsSelected on every wrapper, and SelectItem_Click clears SelectAll when
 * a single item is unticked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Core.AccountService;

namespace quaravel.WeChat.Core.UI
{
	public partial class SelectAccountsWindows : Window
	{
		/// <summary>
		/// Starts empty, so ShowDialog returns an empty array if no group was ever loaded.
		/// </summary>
		private List<AccountItem_Check> AllList = new List<AccountItem_Check>();

		public SelectAccountsWindows()
		{
			this.InitializeComponent();
			this.Groups.SelectionChanged += delegate(object sender, SelectionChangedEventArgs e)
			{
				// GetSelectedGroupID gives Guid.Empty when no group is selected; the result
				// becomes a fresh wrapper list with nothing ticked.
				this.AllList = new List<AccountItem>(AccountService.GetAccount_ByGroup(this.GetSelectedGroupID())).ConvertAll(t => new AccountItem_Check(t));
				this.Accounts.ItemsSource = this.AllList;
				// The new list has nothing ticked, so SelectAll is reset to match.
				this.SelectAll.IsChecked = false;
			};
			this.SelectAll.Click += delegate(object sender, RoutedEventArgs e)
			{
				if (this.SelectAll.IsChecked == true)
				{
					for (int i = 0; i < this.AllList.Count; i++)
					{
						this.AllList[i].IsSelected = true;
					}
					return;
				}
				for (int j = 0; j < this.AllList.Count; j++)
				{
					this.AllList[j].IsSelected = false;
				}
			};
			this.Accept.Click += delegate(object sender, RoutedEventArgs e)
			{
				this.DialogResult = true;
			};
			this.Cancel.Click += delegate(object sender, RoutedEventArgs e)
			{
				this.DialogResult = false;
			};
		}

		public bool? ShowDialog(out AccountItem[] SelectAccounts)
		{
			// Setting index 0 raises SelectionChanged, which loads that group's accounts before
			// the dialog appears.
			this.Groups.ItemsSource = AccountService.GetGroup(true, true);
			if (this.Groups.Items.Count > 0)
			{
				this.Groups.SelectedIndex = 0;
			}
			// The ticked accounts are collected whatever the result, including Cancel or the close
			// button, so the caller must check the returned value.
			bool? result = base.ShowDialog();
			List<AccountItem> list = new List<AccountItem>();
			foreach (AccountItem_Check accountItem_Check in this.AllList)
			{
				if (accountItem_Check.IsSelected)
				{
					// The wrapper itself is returned as an AccountItem, since AccountItem_Check is
					// assignable to it.
					list.Add(accountItem_Check);
				}
			}
			SelectAccounts = list.ToArray();
			return result;
		}

		private void SelectItem_Click(object sender, RoutedEventArgs e)
		{
			// Only unticking matters here: one unticked item means not all are selected. Ticking
			// the last remaining item does not set SelectAll again.
			if (!(sender as CheckBox).IsChecked.Value)
			{
				if (this.SelectAll.IsChecked.Value)
				{
					this.SelectAll.IsChecked = false;
				}
			}
		}

		private Guid GetSelectedGroupID()
		{
			// The cast yields null when nothing is selected, and that case maps to Guid.Empty.
			AccountGroup accountGroup = (AccountGroup)this.Groups.SelectedItem;
			Guid groupId;
			if (accountGroup != null)
			{
				groupId = accountGroup.ID;
			}
			else
			{
				groupId = Guid.Empty;
			}
			return groupId;
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			base.DragMove();
		}

		private void btn_Close_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}

		private void Accounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}
	}
}
