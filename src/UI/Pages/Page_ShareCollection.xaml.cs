/*
 * Connects a page of settings, message lists and account lists to three static sharing services,
 * named Txl, Qunliao and Circle, and routes start, stop, pause and resume to whichever target
 * radio button is checked. The message lists and the account list live in static members of
 * ShareCollectionService, and the page binds its list boxes to them. lst_FunOperation and
 * lb_FunOperation point at one of three message lists, chosen by the function radio buttons. The
 * add, edit and remove buttons act on that chosen list. The services report log lines and
 * run-state changes through static events, and the page marshals each of these onto the UI thread
 * before it touches controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Core;
using System.Diagnostics;
using Core.ShareCollectionServices;
using Core.SettingService;
using ModelService;
using Core.DealAccountServices.LoginService;
using System.Threading;
using FuncLib.PublicService;
using Core.AccountService;
using quaravel.WeChat.Core.UI;
using quaravel.WeChat.Core.Util;
using quaravel.WeChat.Core.Util.Outlog;

namespace UI.Pages
{
    /// <summary>
    /// Page_ShareCollection.xaml 的交互逻辑
    /// </summary>
    public partial class Page_ShareCollection : Page
    {
        /// <summary>
        /// Set in the Loaded handler. Used as the owner of every message box, input box and
        /// selection dialog this page opens.
        /// </summary>
        private Window OwnerWindow;

        /// <summary>
        /// Holds the same list object as one of ShareCollectionService's lists, not a copy. Adding,
        /// editing or removing through it changes the shared list that the services read.
        /// </summary>
        private List<GUIDstring> lst_FunOperation;

        /// <summary>
        /// The list box bound to the list in lst_FunOperation. The edit and remove handlers read
        /// their selection from it.
        /// </summary>
        private ListBox lb_FunOperation;

        /// <summary>
        /// Static, so it is shared by every instance of the page. It holds the last logged message,
        /// so that a message repeated back to back is written to the work log only once.
        /// </summary>
        private static string log = "";

        public Page_ShareCollection()
        {
            // InitControls selects the saved selection mode before InitControlsEvents subscribes
            // SelectionChanged. Because of that order, the initial selection does not write back
            // to the settings.
            InitializeComponent();
            InitControls();
            InitControlsEvents();
            SetToForm();

            RefAllList();

            // These are static events raised from service threads. ShowLog and RunStatusChange
            // check which thread they are on and re-invoke themselves on the Dispatcher.
            ShareCollctionTxlService.Outlog += ShowLog;
            ShareCollctionTxlService.RunStatusChange += RunStatusChange;

            ShareCollectionCircleService.Outlog += ShowLog;
            ShareCollectionCircleService.RunStatusChange += RunStatusChange;

            ShareCollectionQunliaoService.Outlog += ShowLog;
            ShareCollectionQunliaoService.RunStatusChange += RunStatusChange;
        }

        //状态设置
        private void SetToForm()
        {
            // Copies the numeric settings and the loop flag into the controls. The message
            // selection mode is handled separately in InitControls.
            txt_AccountDelay.Text = SoftSetting.Setting.Share_AccountDelay.ToString();
            txt_AccountNum.Text = SoftSetting.Setting.Share_AccountSendNum.ToString();
            txt_Adddelay.Text = SoftSetting.Setting.Share_SendDelay.ToString();
            chk_AddisLoop.IsChecked = SoftSetting.Setting.ShareisLoop;
        }
        private void FormToSet()
        {
            // Convert.ToInt32 throws FormatException on empty or non-numeric text and
            // OverflowException outside the int range. The start handler catches both. Fields are
            // written one at a time, so if "abc" is typed into txt_AccountNum, Share_AccountDelay
            // is already saved before the throw.
            SoftSetting.Setting.Share_AccountDelay = Convert.ToInt32(txt_AccountDelay.Text);
            SoftSetting.Setting.Share_AccountSendNum = Convert.ToInt32(txt_AccountNum.Text);
            SoftSetting.Setting.Share_SendDelay = Convert.ToInt32(txt_Adddelay.Text);

            SoftSetting.Setting.Share_MsgSelectMod = ((SelectedItemBindEnum<EnumerationSelectMod>)SelectMod_Message.SelectedItem).SelectedEnum;
            SoftSetting.Setting.ShareisLoop = chk_AddisLoop.IsChecked.Value;
        }

        //控件初始化
        private void InitControls()
        {
            //选取方式
            this.SelectMod_Message.ItemsSource = new List<SelectedItemBindEnum<EnumerationSelectMod>>
                {
                    new SelectedItemBindEnum<EnumerationSelectMod>("顺序选取",EnumerationSelectMod.顺序),
                    new SelectedItemBindEnum<EnumerationSelectMod>("随机选取",EnumerationSelectMod.随机),
                };
            // Selects the entry whose enum matches the saved mode. If no entry matches, the combo
            // box stays without a selection.
            foreach (SelectedItemBindEnum<EnumerationSelectMod> item in this.SelectMod_Message.Items)
            {
                if (item.SelectedEnum == SoftSetting.Setting.Share_MsgSelectMod)
                {
                    this.SelectMod_Message.SelectedItem = item;
                    break;
                }
            }
        }
        //事件初始化
        private void InitControlsEvents()
        {
            // Opens the work-log folder only if it exists. Any exception from Process.Start is
            // swallowed, so a click that fails does nothing.
            this.txt_CheckOutLog.MouseLeftButtonDown += (sender, e) =>
            {
                try
                {
                    if (Directory.Exists(PathService.WorkLogPath))
                    {
                        Process.Start(PathService.WorkLogPath);
                    }
                }
                catch
                {
                }
            }; //打开日志目录事件

            this.btn_Stop.Click += (sender, e) =>
                {
                    // The pause or resume branch is chosen by the shared IsPause flag, not by the
                    // button text. The call goes to whichever target radio button is currently
                    // checked.
                    if (ShareCollectionService.IsPause)
                    {
                        if (this.rdo_ShareTxl.IsChecked == true)
                        {
                            ShareCollctionTxlService.Resume();
                        }
                        else if (this.rdo_ShareQunliao.IsChecked == true)
                        {
                            ShareCollectionQunliaoService.Resume();
                        }
                        else if (this.rdo_ShareCircle.IsChecked == true)
                        {
                            ShareCollectionCircleService.Resume();
                        }
                        this.btn_Stop.Content = "暂停分享";
                    }
                    else
                    {
                        if (this.rdo_ShareTxl.IsChecked == true)
                        {
                            ShareCollctionTxlService.Pause();
                        }
                        else if (this.rdo_ShareQunliao.IsChecked == true)
                        {
                            ShareCollectionQunliaoService.Pause();
                        }
                        else if (this.rdo_ShareCircle.IsChecked == true)
                        {
                            ShareCollectionCircleService.Pause();
                        }
                        this.btn_Stop.Content = "继续分享";
                    }
                }; //暂停或者开始事件

            this.btn_Start.Click += (sender, e) =>
            {
                try
                {
                    // FormToSet runs even when the click stops a task. An invalid number therefore
                    // blocks both starting and stopping until it is corrected.
                    FormToSet();
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    MsgBox.Show(MsgBoxType.Warning, OwnerWindow, "请输入有效的整数");
                    return;
                }
                // The button text serves as the run state. RunStatusChange sets it to "停止分享" while
                // a service runs, so any other text means this click starts a task.
                if (this.btn_Start.Content.ToString() != "停止分享")
                {
                    //开始任务
                    this.listBoxLog.Items.Clear();
                    // Writes the parsed values back, so the controls show the normalized numbers.
                    // For example, "007" is shown again as "7".
                    SetToForm();
                    if (this.rdo_ShareTxl.IsChecked == true)
                    {
                        ShareCollctionTxlService.Start();
                    }
                    else if (this.rdo_ShareQunliao.IsChecked == true)
                    {
                        ShareCollectionQunliaoService.Start();
                    }
                    else if (this.rdo_ShareCircle.IsChecked == true)
                    {
                        ShareCollectionCircleService.Start();
                    }
                }
                else
                {
                    //结束任务
                    if (this.rdo_ShareTxl.IsChecked == true)
                    {
                        ShareCollctionTxlService.Stop();
                    }
                    else if (this.rdo_ShareQunliao.IsChecked == true)
                    {
                        ShareCollectionQunliaoService.Stop();
                    }
                    else if (this.rdo_ShareCircle.IsChecked == true)
                    {
                        ShareCollectionCircleService.Stop();
                    }
                }
            }; //开始任务和停止任务事件

            this.Modify_Message.Click += (sender, e) =>
                {
                    // Message and account editing is refused while any service runs, because the
                    // services read these same lists.
                    if (ShareCollectionService.isRun)
                    {
                        return;
                    }
                    if (lb_FunOperation.SelectedItems.Count == 0)
                    {
                        return;
                    }
                    // Only the first selected message is edited, even when several are selected.
                    GUIDstring SelList = (GUIDstring)lb_FunOperation.SelectedItems[0];
                    string NewString = InputBox.Show(InputBox.InputBoxMode.Textbox, OwnerWindow, "请输入消息", SelList.String);
                    if (!string.IsNullOrWhiteSpace(NewString))
                    {
                        // The item is found by Guid, so it keeps its identity and only its text
                        // changes. Whitespace-only input leaves the message unchanged.
                        lst_FunOperation.Find(p => p.Guid == SelList.Guid).String = NewString;
                        RefAllList();
                    }
                }; //修改消息事件

            this.btn_SetStartLocation.Click += (sender, e) =>
                {
                    // Copies the selection into a list, because RefAllList rebinds the list box
                    // and changes SelectedItems.
                    List<AccountItem_Status> SelList = new List<AccountItem_Status>(this.Accounts.SelectedItems.Cast<AccountItem_Status>());
                    if (SelList.Count == 0)
                    {
                        return;
                    }
                    // Example: the accounts are A, B, C and D, and B is selected, so StartIndex is
                    // 1. C and D are set to 离线, and any 开工 account is also reset to 离线. Then B
                    // alone is set to 开工, which marks where the run begins.
                    int StartIndex = ShareCollectionService.AccountList.IndexOf(ShareCollectionService.AccountList.Find(p => p.ID == SelList[0].ID));
                    foreach (var item in ShareCollectionService.AccountList)
                    {
                        if (ShareCollectionService.AccountList.IndexOf(item) > StartIndex)
                        {
                            item.Status = AccountStatusEnum.离线;
                        }
                        if (item.Status == AccountStatusEnum.开工)
                        {
                            item.Status = AccountStatusEnum.离线;
                        }
                    }
                    ShareCollectionService.AccountList.Find(p => p.ID == SelList[0].ID).Status = AccountStatusEnum.开工;
                    RefAllList();
                }; //设置开始位置事件
            this.Set_Menu_StartAccounts.Click += (sender, e) =>
                {
                    ExButton.PerformClick(btn_SetStartLocation);
                }; //设置开始位置事件

            this.Loaded += (sender, e) =>
                {
                    // OwnerWindow is available only once the page sits in a window, which is why
                    // it is resolved here and not in the constructor.
                    OwnerWindow = Window.GetWindow(this);

                    // Syncs lst_FunOperation and lb_FunOperation with the function radio button
                    // already checked in XAML. Before this runs, both are null.
                    rdo_fun_Collection_Click(sender, e);
                }; //窗口加载事件

            this.Add_Message.Click += (sender, e) =>
                {
                    if (ShareCollectionService.isRun)
                    {
                        return;
                    }
                    string TempMessage = InputBox.Show(InputBox.InputBoxMode.Multiline, OwnerWindow, "请输入消息");
                    if (!string.IsNullOrWhiteSpace(TempMessage))
                    {
                        // Text that already exists exactly is ignored silently, so no duplicate
                        // text is stored.
                        if (lst_FunOperation.FindIndex(p => p.String == TempMessage) < 0)
                        {
                            lst_FunOperation.Add(new GUIDstring(TempMessage));
                            RefAllList();
                        }
                    }
                };//消息添加事件

            this.Remove_Message.Click += (sender, e) =>
                {
                    if (ShareCollectionService.isRun)
                    {
                        return;
                    }
                    if (MsgBox.Show(MsgBoxType.YesNo, OwnerWindow, "是否删除选中消息") == MessageBoxResult.Yes)
                    {
                        // The selection is snapshotted first, because removing items and rebinding
                        // would change SelectedItems while it is being iterated. List.Remove
                        // matches items through the item's Equals.
                        foreach (var item in new List<GUIDstring>(lb_FunOperation.SelectedItems.Cast<GUIDstring>()))
                        {
                            lst_FunOperation.Remove(item);
                        }
                        RefAllList();
                    }
                }; //消息移除事件

            this.Clear_Message.Click += (sender, e) =>
                {
                    if (ShareCollectionService.isRun)
                    {
                        return;
                    }
                    if (MsgBox.Show(MsgBoxType.YesNo, OwnerWindow, "是否清空所有消息") == MessageBoxResult.Yes)
                    {
                        lst_FunOperation.Clear();
                        RefAllList();
                    }
                }; //消息清空事件
            this.SelectMod_Message.SelectionChanged += (sender, e) =>
                {
                    // Saves the selection mode at once, so a change persists even if sharing is
                    // never started. FormToSet also writes this value when a task starts.
                    SoftSetting.Setting.Share_MsgSelectMod = ((SelectedItemBindEnum<EnumerationSelectMod>)SelectMod_Message.SelectedItem).SelectedEnum;
                }; //消息选取方式更改事件


            this.Import_Accounts.Click += (sender, e) =>
                {
                    if (ShareCollectionService.isRun)
                    {
                        return;
                    }
                    SelectAccountsWindows TempWindow = new SelectAccountsWindows()
                    {
                        Owner = OwnerWindow,
                    };
                    AccountItem[] TempAccountList;
                    // ShowDialog returns a nullable bool here. The accounts are taken only when it
                    // is true.
                    if (TempWindow.ShowDialog(out TempAccountList).Value)
                    {
                        List<AccountItem> OutAccountList = new List<AccountItem>(TempAccountList);
                        // Skips accounts whose ID is already listed. Example: if A and B are
                        // listed and A, C are chosen, only C is added.
                        OutAccountList = OutAccountList.FindAll(t => !ShareCollectionService.AccountList.Exists(ts => t.ID == ts.ID));
                        // Each imported AccountItem is wrapped in an AccountItem_Status, so the
                        // run can track a status for it.
                        ShareCollectionService.AccountList.AddRange(OutAccountList.ConvertAll(t => new AccountItem_Status(t)));
                        RefAllList();
                    }
                }; //导入账号事件

            this.Import_Menu_Accounts.Click += (sender, e) =>
                {
                    // The menu items forward to the matching buttons, so each action has a single
                    // implementation.
                    ExButton.PerformClick(this.Import_Accounts);
                };//导入账号事件
            this.Remove_Accounts.Click += (sender, e) =>
                {
                    if (ShareCollectionService.isRun)
                    {
                        return;
                    }
                    if (MsgBox.Show(MsgBoxType.YesNo, OwnerWindow, "是否删除选中账号") == MessageBoxResult.Yes)
                    {
                        foreach (var item in new List<AccountItem_Status>(this.Accounts.SelectedItems.Cast<AccountItem_Status>()))
                        {
                            ShareCollectionService.AccountList.Remove(item);
                        }
                        RefAllList();
                    }
                }; //移除账号事件
            this.Remove_Menu_Accounts.Click += (sender, e) =>
                {
                    ExButton.PerformClick(this.Remove_Accounts);
                };//移除账号事件
            this.Clear_Accounts.Click += (sender, e) =>
                {
                    if (ShareCollectionService.isRun)
                    {
                        return;
                    }
                    if (MsgBox.Show(MsgBoxType.YesNo, OwnerWindow, "是否删除所有账号") == MessageBoxResult.Yes)
                    {
                        ShareCollectionService.AccountList.Clear();
                        RefAllList();
                    }
                }; //清空账号事件
            this.Clear_Menu_Accounts.Click += (sender, e) =>
                {
                    ExButton.PerformClick(this.Clear_Accounts);
                };//清空账号事件
        }


        //状态设置
        private void RunStatusChange(bool NowRunStatus)
        {
            if (Thread.CurrentThread != this.Dispatcher.Thread)
            {
                // Dispatcher.Invoke is synchronous, so the service thread waits until the controls
                // have been updated.
                this.Dispatcher.Invoke(new Action<bool>(RunStatusChange), NowRunStatus);
                return;
            }
            // Walks every visual under MainGrid and locks or unlocks all inputs together,
            // including the radio buttons, so the target and the lists cannot change during a run.
            this.MainGrid.GetVisuals().ToList().ForEach(p =>
                {
                    if (p is Button || p is TextBox || p is ComboBox || p is ListBox || p is RadioButton)
                    {
                        (p as Control).IsEnabled = !NowRunStatus;
                    }
                });
            //重置按钮禁用状态和文字
            this.btn_Start.Content = NowRunStatus ? "停止分享" : "开始分享";
            // Re-enabled after the sweep, which disabled it, so a running task can still be
            // stopped.
            this.btn_Start.IsEnabled = true;
            // Pause is usable only while a task runs. Its text is reset because every new state
            // begins unpaused.
            this.btn_Stop.IsEnabled = NowRunStatus;
            this.btn_Stop.Content = "暂停分享";
        }

        //刷新账号列表
        private void RefAllList()
        {
            // The lists are plain List<T> and do not raise change notifications. Setting
            // ItemsSource to null first forces a rebind, because assigning the same reference
            // again would not refresh the view.
            this.Accounts.ItemsSource = null;
            this.Accounts.ItemsSource = ShareCollectionService.AccountList;
            this.lb_Collection.ItemsSource = null;
            this.lb_Collection.ItemsSource = ShareCollectionService.CollectionList;
            this.lb_Gongzhong.ItemsSource = null;
            this.lb_Gongzhong.ItemsSource = ShareCollectionService.GongzhongList;
            this.lb_FriendCard.ItemsSource = null;
            this.lb_FriendCard.ItemsSource = ShareCollectionService.FriendCardList;
        }
        //输出消息
        private void ShowLog(string msg)
        {
            if (System.Threading.Thread.CurrentThread != this.Dispatcher.Thread)
            {
                // Re-invokes itself on the UI thread and returns. Only the else branch touches the
                // list box.
                this.Dispatcher.Invoke(new OutLog(ShowLog), msg);
            }
            else
            {
                // Every message is shown with an HH:mm:ss prefix, repeats included.
                this.listBoxLog.Items.Add(string.Format("{0:HH:mm:ss}:   {1}", DateTime.Now, msg));
                // Keeps the newest line visible after each addition.
                this.listBoxLog.ScrollIntoView(this.listBoxLog.Items[this.listBoxLog.Items.Count - 1]);
                // Only the work-log file skips consecutive duplicates. A message that reappears
                // after a different one is written again.
                if (!msg.Equals(log))
                {
                    Outlog.OutWorkLog(msg);
                }
                log = msg;
            }
        }

        //功能选择改变事件
        private void rdo_fun_Collection_Click(object sender, RoutedEventArgs e)
        {
            // Points the message operations at the list that matches the checked function, and
            // saves that function to the settings. The first branch leaves all three targets
            // available.
            if (rdo_fun_Collection.IsChecked == true)
            {
                lst_FunOperation = ShareCollectionService.CollectionList; 
                lb_FunOperation = lb_Collection;
                SoftSetting.Setting.ShareFunoperation = ShareFunOperation.推荐收藏;
                this.rdo_ShareTxl.IsEnabled = true;
                this.rdo_ShareQunliao.IsEnabled = true;
                this.rdo_ShareCircle.IsEnabled = true;
            }
            else if (rdo_fun_Gongzhong.IsChecked == true)
            {
                lst_FunOperation = ShareCollectionService.GongzhongList;
                lb_FunOperation = lb_Gongzhong;
                SoftSetting.Setting.ShareFunoperation = ShareFunOperation.推荐公众号;
                this.rdo_ShareTxl.IsEnabled = true;
                this.rdo_ShareQunliao.IsEnabled = true;
                // Circle is not offered for this function, so a checked Circle target is moved to
                // Txl. That keeps start, stop and pause from routing to a disabled target.
                this.rdo_ShareCircle.IsEnabled = false;
                if (this.rdo_ShareCircle.IsChecked == true)
                {
                    this.rdo_ShareTxl.IsChecked = true;
                }
            }
            else if (rdo_fun_FriendCard.IsChecked == true)
            {
                lst_FunOperation = ShareCollectionService.FriendCardList;
                lb_FunOperation = lb_FriendCard;
                SoftSetting.Setting.ShareFunoperation = ShareFunOperation.推荐名片;
                this.rdo_ShareTxl.IsEnabled = true;
                this.rdo_ShareQunliao.IsEnabled = true;
                // Same rule as the Gongzhong branch: Circle is disabled, and a checked Circle
                // target falls back to Txl.
                this.rdo_ShareCircle.IsEnabled = false;
                if (this.rdo_ShareCircle.IsChecked == true)
                {
                    this.rdo_ShareTxl.IsChecked = true;
                }
            }
        }
    }
}
