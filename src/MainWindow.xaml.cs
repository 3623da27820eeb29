using Core.AccountService;
using Core.SettingService;
using FuncLib.TemService;
using quaravel.WeChat.Core.UI;
using quaravel.WeChat.SubWindows;
using SolbeRiaLibrary.APISdk.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using WeChat.Login;

namespace UI
{
    /// <summary>
    /// Hosts the five pages and opens the windows no page opens.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void AddAccount_Click(object sender, RoutedEventArgs e)
        {
            new AddAccountWindow { Owner = this }.ShowDialog(null, Guid.Empty);
        }

        private void EditAccount_Click(object sender, RoutedEventArgs e)
        {
            AccountItem[] accounts;
            if (new SelectAccountsWindows { Owner = this }.ShowDialog(out accounts) == true && accounts.Length > 0)
            {
                new AddAccountWindow { Owner = this }.ShowDialog(accounts[0], accounts[0].Group);
            }
        }

        private void GroupManagement_Click(object sender, RoutedEventArgs e)
        {
            new AccountGroupManagementWindow { Owner = this }.ShowDialog();
        }

        private void MobileWindow_Click(object sender, RoutedEventArgs e)
        {
            new MobileWindow { Owner = this, ImportToList = XiaoYaoService.ImportNumberList }.ShowDialog();
        }

        private void QRWindow_Click(object sender, RoutedEventArgs e)
        {
            new QRWindow(HardDeviceUtils.GetDeviceCode()) { Owner = this }.ShowDialog();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            SoftSetting.Save();
        }
    }
}
