/*
 * Shows a modal list of account groups minus the excluded IDs, preselects the first, and returns
 * the dialog result with the chosen group's ID through an out parameter.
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
	/// SelectGroupWindow.xaml 的交互逻辑
	/// </summary>
	public partial class SelectGroupWindow : Window
	{
		public SelectGroupWindow()
		{
			this.InitializeComponent();

			Accept.Click += (object sender, RoutedEventArgs e) => { DialogResult = true; };
			Cancel.Click += (object sender, RoutedEventArgs e) => { DialogResult = false; };
		}

		public bool? ShowDialog(Guid[] ExcludeGroupList, out Guid SelectID)
		{
			List<AccountGroup> GroupList = new List<AccountGroup>(AccountService.GetGroup(false, true));
			List<AccountGroup> FilterList = new List<AccountGroup>();
			foreach (AccountGroup item in GroupList)
			{
				// ExcludeGroupList is used directly, so callers must pass an array, possibly
				// empty.
				if (ExcludeGroupList.Contains(item.ID) == false)
				{
					FilterList.Add(item);
				}
			}

			Groups.ItemsSource = FilterList;
			if (Groups.Items.Count > 0)
			{
				Groups.SelectedIndex = 0;
			}

			bool? Result = base.ShowDialog();

			// SelectID is set even after cancel, so callers must check the returned result; with
			// no selection it is Guid.Empty.
			AccountGroup SelectedGroup = (AccountGroup)Groups.SelectedItem;
			if (SelectedGroup != null)
			{
				SelectID = SelectedGroup.ID;
			}
			else
			{
				SelectID = Guid.Empty;
			}

			return Result;
		}
	}
}
