/*
 * A WPF page that runs one of two friend jobs, the pick job or the clear job, chosen by radio
 * buttons, and shows its accounts, the friend records it gathers and a timestamped log. The
 * constructor wires the control handlers, sets which inputs are enabled, loads saved settings into
 * the text boxes and binds the lists. It then subscribes to the Outlog, RunStatusChange and
 * RefreshData events of FriendOperation_Pick and FriendOperation_Clear. Those events may arrive
 * off the UI thread, so every handler marshals to the dispatcher first. The data lives in
 * FriendOperationService.AccountList and lstFriendInfo and in SoftSetting.Setting, while the Start
 * button's caption records whether a job is running.
 */
using Core.AccountService;
using Core.FriendOperation;
using Core.SettingService;
using Core.WeChatServices;
using FuncLib.PublicService;
using ModelService;
using quaravel.WeChat.Core.UI;
using quaravel.WeChat.Core.Util;
using quaravel.WeChat.Core.Util.Outlog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace UI.Pages
{
    /// <summary>
    /// Page_FriendOperation.xaml 的交互逻辑
    /// </summary>
    public partial class Pange_FriendOperation : Page
    {
        /// <summary>
        /// Set by the Loaded handler, so it stays null until the page is in a window, and message
        /// boxes or dialogs opened earlier get no owner.
        /// </summary>
        Window OwnerWindow;

        public Pange_FriendOperation()
        {
            InitializeComponent();

            InitControlsEvent();
            FuncStatChange();
            SetToForm();

            RefAllList();

            FriendOperation_Pick.Outlog += ShowLog;
            FriendOperation_Pick.RunStatusChange += RunStatusChange;
            // Only the pick job can ask for the lists to be rebound; the clear job has no
            // RefreshData subscription here.
            FriendOperation_Pick.RefreshData += RefAllList;

            FriendOperation_Clear.Outlog += ShowLog;
            FriendOperation_Clear.RunStatusChange += RunStatusChange;
        }

        void SetToForm()
        {
            // Copies the saved numbers into the text boxes; FormToSet writes them back when Start
            // is clicked.
            txt_FiendActivity.Text = SoftSetting.Setting.Operation_FriendActivity.ToString();

            txt_StartLocation.Text = SoftSetting.Setting.Operation_StartLocation.ToString();
        }

        /// <summary>
        /// Convert.ToInt32 throws FormatException for empty or non-numeric text and
        /// OverflowException outside the int range, and the Start handler catches both. If the
        /// second box fails, the first value has already been stored.
        /// </summary>
        void FormToSet()
        {
            SoftSetting.Setting.Operation_FriendActivity = Convert.ToInt32(txt_FiendActivity.Text);

            SoftSetting.Setting.Operation_StartLocation = Convert.ToInt32(txt_StartLocation.Text);
        }

        void InitControlsEvent()
        {
            rdo_Clear.Click += (s, e) =>
            {
                FuncStatChange();
            };
            rdo_Pick.Click += (s, e) =>
            {
                FuncStatChange();
            };

            // Passes the work log folder to Process.Start only if it exists, and any error is
            // ignored, so a failed open does nothing visible.
            txt_CheckOutLog.MouseLeftButtonDown += (s, e) =>
            {
                try
                {
                    if (System.IO.Directory.Exists(PathService.WorkLogPath))
                    {
                        Process.Start(PathService.WorkLogPath);
                    }
                }
                catch
                {

                }
            };

            Loaded += (s, e) =>
            {
                OwnerWindow = Window.GetWindow(this);
            };


            // Pause and resume reach only the job whose radio button is checked. The radios are
            // disabled while a job runs, so this is still the job that was started. The caption
            // then shows the next action.
            btn_Stop.Click += (s, e) =>
            {
                if (FriendOperationService.IsPause)
                {
                    if (rdo_Pick.IsChecked == true)
                    {
                        FriendOperation_Pick.Resume();
                    }
                    else if (rdo_Clear.IsChecked == true)
                    {
                        FriendOperation_Clear.Resume();
                    }
                    btn_Stop.Content = "暂停发送";
                }
                else
                {
                    if (rdo_Pick.IsChecked == true)
                    {
                        FriendOperation_Pick.Pause();
                    }
                    else if (rdo_Clear.IsChecked == true)
                    {
                        FriendOperation_Clear.Pause();
                    }
                    btn_Stop.Content = "继续发送";
                }
            };

            btn_Start.Click += (s, e) =>
            {
                // Settings are saved on both start and stop. Both boxes must hold integer text;
                // otherwise the user is told and the job is not touched.
                try
                {
                    FormToSet();
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    MsgBox.Show(MsgBoxType.Warning, OwnerWindow, "请输入有效的整数");
                    return;
                }

                // RunStatusChange sets this caption while a job runs, so the text decides between
                // starting and stopping. The log is cleared only when starting.
                if (btn_Start.Content.ToString() != "停止发送")
                {
                    listBoxLog.Items.Clear();

                    if (rdo_Pick.IsChecked == true)
                    {
                        FriendOperation_Pick.Start();
                    }
                    else if (rdo_Clear.IsChecked == true)
                    {
                        FriendOperation_Clear.Start();
                    }
                }
                else
                {
                    if (rdo_Pick.IsChecked == true)
                    {
                        FriendOperation_Pick.Stop();
                    }
                    else if (rdo_Clear.IsChecked == true)
                    {
                        FriendOperation_Clear.Stop();
                    }
                }

            };

            menu_FriendInfo_Remove.Click += (s, e) =>
            {
                // The selection is copied into a new list before any removal, and the view is
                // rebound afterwards through RefAllList.
                foreach (var item in new List<WeChatService.WeChatFriendInfo>(lv_FriendInfo.SelectedItems.Cast<WeChatService.WeChatFriendInfo>()))
                {
                    FriendOperationService.lstFriendInfo.Remove(item);
                }
                RefAllList();
            };

            menu_FriendInfo_Clear.Click += (s, e) =>
            {
                FriendOperationService.lstFriendInfo.Clear();

                RefAllList();
            };

            menu_FriendInfo_ExportToExcel.Click += (s, e) =>
            {
                WeChatService.OutFriendInfoToExcel();
            };

            menu_FriendInfo_ExportToTxt.Click += (s, e) =>
            {
                WeChatService.OutFriendInfoToTxt();

            };

            menu_FriendInfo_ExportWeChatNameToTxt.Click += (s, e) =>
            {
                WeChatService.OutWeChatToTxt();

            };

            Import_Accounts.Click += (s, e) =>
            {
                // Account lists can only be changed while no job runs; otherwise the click is
                // ignored.
                if (!FriendOperationService.isRun)
                {

                    AccountItem[] SelectedAccounts = null;

                    if (new SelectAccountsWindows()
                    {
                        Owner = OwnerWindow,
                    }.ShowDialog(out SelectedAccounts).Value)
                    {
                        List<AccountItem> lstAccounts = new List<AccountItem>(SelectedAccounts);

                        // Drops accounts whose ID is already listed. With IDs 1 and 2 present and
                        // 2 and 3 selected, only 3 is added. Repeats within the selection itself
                        // are not filtered.
                        lstAccounts = lstAccounts.FindAll(t => !FriendOperationService.AccountList.Exists(ts => t.ID == ts.ID));

                        // Each new account is wrapped in AccountItem_Status before it joins the
                        // shared list.
                        FriendOperationService.AccountList.AddRange(lstAccounts.ConvertAll(t => new AccountItem_Status(t)));

                        RefAllList();
                    }
                }

            };

            Import_Menu_Accounts.Click += (s, e) =>
            {
                // The menu items reuse the button handlers through PerformClick, so they keep the
                // same running check and confirmation.
                Import_Accounts.PerformClick();
            };

            Remove_Accounts.Click += (s, e) =>
            {
                if (!FriendOperationService.isRun)
                {

                    if (MsgBox.Show(MsgBoxType.Question, OwnerWindow, "是否删除选中账号") == MessageBoxResult.Yes)
                    {
                        foreach (var item in new List<AccountItem_Status>(Accounts.SelectedItems.Cast<AccountItem_Status>()))
                        {
                            FriendOperationService.AccountList.Remove(item);
                        }

                        RefAllList();
                    }
                }
            };

            Remove_Menu_Accounts.Click += (s, e) =>
            {
                Remove_Accounts.PerformClick();
            };


            Clear_Accounts.Click += (s, e) =>
            {
                if (!FriendOperationService.isRun)
                {
                    if (MsgBox.Show(MsgBoxType.Question, OwnerWindow, "是否删除所有账号") == MessageBoxResult.Yes)
                    {
                        FriendOperationService.AccountList.Clear();
                        RefAllList();
                    }
                }
            };


            Clear_Menu_Accounts.Click += (s, e) =>
            {
                Clear_Accounts.PerformClick();
            };


            // Only the first selected account is used. Every account after it is reset to Null,
            // any earlier X mark is cleared, and then it gets X. For accounts A, B, C and D with B
            // selected, C and D become Null, and B becomes X.
            btn_SetStartLocation.Click += (s, e) =>
            {
                List<AccountItem_Status> SelList = new List<AccountItem_Status>(Accounts.SelectedItems.Cast<AccountItem_Status>());

                if (SelList.Count != 0)
                {
                    var Index = FriendOperationService.AccountList.IndexOf(FriendOperationService.AccountList.Find(p => p.ID == SelList[0].ID));
                    foreach (var item in FriendOperationService.AccountList)
                    {
                        if (FriendOperationService.AccountList.IndexOf(item) > Index)
                        {
                            item.Status = AccountStatusEnum.Null;
                        }

                        if (item.Status == AccountStatusEnum.X)
                        {
                            item.Status = AccountStatusEnum.Null;
                        }
                    }

                    FriendOperationService.AccountList.Find(p => p.ID == SelList[0].ID).Status = AccountStatusEnum.X;

                    RefAllList();
                }
            };


            Set_Menu_StartAccounts.Click += (s, e) =>
            {
                btn_SetStartLocation.PerformClick();
            };


        }

        /// <summary>
        /// Can be called from a worker through RefreshData, so it re-enters on the dispatcher with
        /// a blocking Invoke.
        /// </summary>
        void RefAllList()
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                Dispatcher.Invoke(new Action(RefAllList));
                return;
            }

            // Assigning the same list again would not change the property, so clearing it first
            // forces the view to rebind and show items added or removed since.
            Accounts.ItemsSource = null;
            Accounts.ItemsSource = FriendOperationService.AccountList;


            lv_FriendInfo.ItemsSource = null;
            lv_FriendInfo.ItemsSource = FriendOperationService.lstFriendInfo;

            // Once more than ten records are shown, the newest one is scrolled into view.
            if (lv_FriendInfo.Items.Count > 10)
            {
                lv_FriendInfo.ScrollIntoView(lv_FriendInfo.Items[lv_FriendInfo.Items.Count - 1]);
            }


        }

        void RunStatusChange(bool NowRunStatus)
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                Dispatcher.Invoke(new Action<bool>(RunStatusChange), NowRunStatus);
                return;
            }

            // Disables buttons, text boxes, combo boxes, list boxes and radio buttons under
            // MainGrid while a job runs, and enables them when it ends.
            Motheds.GetVisuals(MainGrid).ToList().ForEach(item =>
            {
                if (item is Button || item is TextBox || item is ComboBox || item is ListBox || item is RadioButton)
                {
                    (item as Control).IsEnabled = !NowRunStatus;
                }
            });

            btn_Start.Content = NowRunStatus ? "停止发送" : "开始发送";
            // Start stays enabled so it can act as the stop button. Stop is usable only while
            // running, and its caption returns to the pause text.
            btn_Start.IsEnabled = true;

            btn_Stop.IsEnabled = NowRunStatus;
            btn_Stop.Content = "暂停发送";
        }

        /// <summary>
        /// Holds the last message. It is static, so all instances of the page share it.
        /// </summary>
        static string log = "";
        /// <summary>
        /// Every message is added to the list, but one equal to the previous message is not written
        /// to the work log again. For "a", "a", "b" the list shows three rows and the file gets "a"
        /// and "b".
        /// </summary>
        void ShowLog(string msg)
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                Dispatcher.Invoke(new Action<string>(ShowLog), msg);
            }
            else
            {
                listBoxLog.Items.Add(string.Format("{0:HH:mm:ss}:   {1}", DateTime.Now, msg));

                listBoxLog.ScrollIntoView(listBoxLog.Items[listBoxLog.Items.Count - 1]);

                if (!msg.Equals(log))
                {
                    Outlog.OutWorkLog(msg);
                }
            }

            // Runs on both paths. After a marshalled call returns, it stores the same message the
            // UI-thread call already stored.
            log = msg;
        }

        void FuncStatChange()
        {
            // The activity box applies only to the clear job, so it is enabled only when that
            // radio is checked.
            txt_FiendActivity.IsEnabled = rdo_Clear.IsChecked.Value;
        }
    }
}
