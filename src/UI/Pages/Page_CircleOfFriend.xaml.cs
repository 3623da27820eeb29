/*
 * A WPF page that lets the user configure and run three background jobs:
 * CircleOfFriendsMessageService, CircleOfFriendReplySedrvice and CircleOfFriendAgreeService. The
 * page edits shared static data: the account, message and image lists on CircleOfFriendsService,
 * and the settings on SoftSetting.Setting. Those lists are shown by rebinding the list controls
 * after every change. The checked radio button decides which service receives Start, Stop, Pause
 * and Resume. The services report back through static Outlog and RunStatusChange events, which may
 * arrive off the UI thread. RunStatusChange then locks or unlocks the controls and relabels the
 * start and pause buttons. While CircleOfFriendsService.isRun is true, most list edits do nothing.
 */
using quaravel.WeChat.Core.UI;
using quaravel.WeChat.Core.Util;
using Core;
using Core.AccountService;
using Core.CircleOfFriendsServices;
using Core.SettingService;
using FuncLib.PublicService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Core.StaticConfig;
using System.IO;
using ModelService;
using quaravel.WeChat.Core.Util.Outlog;
using System.Runtime.InteropServices;

namespace UI.Pages
{
    /// <summary>
    /// Page_CircleOfFriend.xaml 的交互逻辑
    /// </summary>
    public partial class Page_CircleOfFriend : Page
    {
        /// <summary>
        /// Last message handled by ShowLog. It is static, so it is shared by every instance of this
        /// page. It is used to skip writing the same message to the work log twice in a row.
        /// </summary>
        private static string log = "";

        /// <summary>
        /// Set in the Loaded handler and used as the owner of message boxes and dialogs. It stays
        /// null until the page has been loaded into a window.
        /// </summary>
        private Window OwnerWindow;


        public Page_CircleOfFriend()
        {
            InitializeComponent();

            // Fills the selection-mode combo box and selects the stored mode before any handlers
            // are attached. Because of that order, the initial selection does not fire the
            // SelectionChanged handler below.
            InitControls();
            InitControlsEvents();
            SetToForm();
            RefAllList();
            //事件编写


            Core.CircleOfFriendsServices.CircleOfFriendsMessageService.Outlog += ShowLog;
            // These are static events, so every page constructed adds another pair of handlers to
            // each service. Handlers can be raised from worker threads, and both ShowLog and
            // RunStatusChange move themselves onto the dispatcher thread.
            Core.CircleOfFriendsServices.CircleOfFriendsMessageService.RunStatusChange += RunStatusChange;
            Core.CircleOfFriendsServices.CircleOfFriendReplySedrvice.Outlog += ShowLog;
            Core.CircleOfFriendsServices.CircleOfFriendReplySedrvice.RunStatusChange += RunStatusChange;
            Core.CircleOfFriendsServices.CircleOfFriendAgreeService.Outlog += ShowLog;
            Core.CircleOfFriendsServices.CircleOfFriendAgreeService.RunStatusChange += RunStatusChange;
        }

        /// <summary>
        /// 设置参数到窗口
        /// </summary>
        private void SetToForm()
        {
            //发送参数
            this.txt_AccountDelay.Text = Core.SettingService.SoftSetting.Setting.Circle_AccountDelay.ToString();
            this.txt_AccountNum.Text = Core.SettingService.SoftSetting.Setting.Circle_AccountSendNum.ToString();
            this.txt_Adddelay.Text = Core.SettingService.SoftSetting.Setting.Circle_SendDelay.ToString();
            this.chk_CircleisLoop.IsChecked = Core.SettingService.SoftSetting.Setting.CircleisLoop;

            
        }

        /// <summary>
        /// 从窗口设置参数
        /// </summary>
        private void FormToSet()
        {

            // Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
            // for values outside Int32. The Start handler catches both. Fields are assigned one at
            // a time, so if the second box is invalid, the first value has already been stored.
            Core.SettingService.SoftSetting.Setting.Circle_AccountDelay = Convert.ToInt32(this.txt_AccountDelay.Text);
            Core.SettingService.SoftSetting.Setting.Circle_AccountSendNum = Convert.ToInt32(this.txt_AccountNum.Text);
            Core.SettingService.SoftSetting.Setting.Circle_SendDelay = Convert.ToInt32(this.txt_Adddelay.Text);

            //选取机制
            Core.SettingService.SoftSetting.Setting.Circle_MsgSelectMod = (this.SelectMod_Message.SelectedItem as SelectedItemBindEnum<EnumerationSelectMod>).SelectedEnum;
            Core.SettingService.SoftSetting.Setting.CircleisLoop = this.chk_CircleisLoop.IsChecked.Value;
        }

        private void InitControls()
        {
            //发送机制
            SelectMod_Message.ItemsSource = new List<ModelService.SelectedItemBindEnum<EnumerationSelectMod>>()
            {
                new ModelService.SelectedItemBindEnum<EnumerationSelectMod>("顺序选取",EnumerationSelectMod.Order),
                new ModelService.SelectedItemBindEnum<EnumerationSelectMod>("随机选取",EnumerationSelectMod.Random)
            };
            // Finds the item whose enum equals the stored setting. If none matches, the combo box
            // is left with no selection.
            foreach (var item in this.SelectMod_Message.Items)
            {
                var bindItem = item as SelectedItemBindEnum<EnumerationSelectMod>;
                if (bindItem.SelectedEnum == Core.SettingService.SoftSetting.Setting.Circle_MsgSelectMod)
                {
                    this.SelectMod_Message.SelectedItem = item;
                    break;
                }
            }
        }




        private void InitControlsEvents()
        {
            txt_CheckOutLog.MouseLeftButtonDown += (sender, e) =>
            {
                try
                {
                    // Process.Start with a directory path opens it through the shell. Any
                    // exception is swallowed, so clicking the link never shows an error.
                    if (Directory.Exists(PathService.WorkLogPath))
                    {
                        Process.Start(PathService.WorkLogPath);
                    }
                }
                catch
                {

                }

            };

            //暂停
            this.btn_Stop.Click += (sender, e) =>
            {
                // The paused flag is read from the shared CircleOfFriendsService, while the radio
                // button picks which service to resume or pause. If no radio button is checked,
                // only the button text flips between 暂停 and 继续.
                if (Core.CircleOfFriendsServices.CircleOfFriendsService.IsPause)
                {
                    if (this.rdo_CircleMessage.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendsMessageService.Resume();
                    }
                    else if (this.rdo_CircleReply.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendReplySedrvice.Resume();
                    }
                    else if (this.rdo_CircleAgree.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendAgreeService.Resume();
                    }
                    btn_Stop.Content = "暂停";
                }
                else 
                {
                    if (this.rdo_CircleMessage.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendsMessageService.Pause();
                    }
                    else if (this.rdo_CircleReply.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendReplySedrvice.Pause();
                    }
                    else if (this.rdo_CircleAgree.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendAgreeService.Pause();
                    }

                    btn_Stop.Content = "继续";
                }
                
            };



            this.btn_Start.Click += (sender, e) =>
            {
                 
                // This runs on both start and stop. Text that is not a whole number is reported
                // here, before any service is called.
                try
                {
                    this.FormToSet();
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    MsgBox.Show(MsgBoxType.Warning, OwnerWindow, "请输入有效的整数");
                    return;
                }

                // The label is set by RunStatusChange: it reads 停止 while a service runs. So the
                // same button starts the selected job when idle and stops it when running.
                if (this.btn_Start.Content.ToString() != "停止")
                {
                    this.listBoxLog.Items.Clear();
                    // Writes the just-parsed values back into the boxes, so text such as "007" is
                    // shown as "7" after starting.
                    this.SetToForm();

                    if (this.rdo_CircleMessage.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendsMessageService.Start();
                    }
                    else if (this.rdo_CircleReply.IsChecked == true)
                    {
                        CircleOfFriendReplySedrvice.Start();
                    }
                    else if (this.rdo_CircleAgree.IsChecked == true)
                    {
                        CircleOfFriendAgreeService.Start();
                    }
                }
                else
                {
                    if (this.rdo_CircleMessage.IsChecked == true)
                    {
                        Core.CircleOfFriendsServices.CircleOfFriendsMessageService.Stop();
                    }
                    else if (this.rdo_CircleReply.IsChecked == true)
                    {
                        CircleOfFriendReplySedrvice.Stop();
                    }
                    else if (this.rdo_CircleAgree.IsChecked == true)
                    {
                        CircleOfFriendAgreeService.Stop();
                    }
                }
            };

            #region 消息列表
            //修改
            this.Modify_Message.Click += (sender, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    if (this.Messages.SelectedItems.Count == 0)
                    {
                        return;
                    }
                    // Only the first selected message is edited, even when several are selected.
                    var SelList = (GUIDstring)this.Messages.SelectedItems[0];

                    string NewString = InputBox.Show(InputBox.InputBoxMode.MultiString, OwnerWindow, "请输入消息", SelList.String);
                    if (!string.IsNullOrWhiteSpace(NewString))
                    {
                        // The message is looked up again in MessageList by Guid and changed there,
                        // so the edit lands on the stored entry and then shows after rebinding.
                        SelList = CircleOfFriendsService.MessageList.Find(p => p.Guid == SelList.Guid);
                        SelList.String = NewString;
                        this.RefAllList();
                    }
                }
            };







            #endregion

            #region 起始位置设定

            this.btn_SetStartLocation.Click += (sender, e) =>
            {
                var SelList = new List<AccountItem_Status>(this.Accounts.SelectedItems.Cast<AccountItem_Status>());
                if (SelList.Count == 0)
                {
                    return;
                }
                // Marks the first selected account as the starting point. Example with A, B, C, D
                // and B selected (index 1): C and D become 等待, and any account previously marked
                // 开始位置设定中 is reset. B is then marked 开始位置设定中. A keeps its status unless it was the
                // old marker.
                var Index = CircleOfFriendsService.AccountList.IndexOf(CircleOfFriendsService.AccountList.Find(p => p.ID == SelList[0].ID));
                foreach (var item in CircleOfFriendsService.AccountList)
                {
                    if (CircleOfFriendsService.AccountList.IndexOf(item) > Index)
                    {
                        item.Status = AccountStatusEnum.等待;
                    }
                    if (item.Status == AccountStatusEnum.开始位置设定中)
                    {
                        item.Status = AccountStatusEnum.等待;
                    }
                }
                CircleOfFriendsService.AccountList.Find(p => p.ID == SelList[0].ID).Status = AccountStatusEnum.开始位置设定中;
                RefAllList();
            };

            this.Set_Menu_StartAccounts.Click += (sender, e) =>
            {
                // The context-menu entry reuses the button's behaviour through PerformClick
                // instead of duplicating it.
                btn_SetStartLocation.PerformClick();
            };
            #endregion


            //加载窗口
            this.Loaded += (s, e) =>
            {
                // Window.GetWindow can locate the hosting window only once the page is in the
                // visual tree, which is why this runs on Loaded.
                this.OwnerWindow = Window.GetWindow(this);
            };

            #region 消息列表
            //添加话题
            this.Add_Message.Click += (s, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    // Blank or whitespace input is ignored, and so is text that exactly matches an
                    // existing message.
                    var TempMessage = InputBox.Show(InputBox.InputBoxMode.Url, OwnerWindow, "请输入消息");
                    if (!string.IsNullOrWhiteSpace(TempMessage))
                    {
                        if (CircleOfFriendsService.MessageList.FindIndex(c => c.String == TempMessage) < 0)
                        {
                            CircleOfFriendsService.MessageList.Add(new GUIDstring(TempMessage));
                            this.RefAllList();
                        }
                    }
                }
            };
            //删除话题
            this.Remove_Message.Click += (s, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    if (MsgBox.Show(MsgBoxType.Confirm, OwnerWindow, "是否删除选中消息") == MessageBoxResult.Yes)
                    {
                        // Loops over a copy of the selection and removes each message by reference
                        // from the shared list. The list is then rebound.
                        foreach (var item in new List<GUIDstring>(this.Messages.SelectedItems.Cast<GUIDstring>()))
                        {
                            CircleOfFriendsService.MessageList.Remove(item);
                        }
                        this.RefAllList();
                    }
                }
            };
            //清空
            this.Clear_Message.Click += (s, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    if (MsgBox.Show(MsgBoxType.Confirm, OwnerWindow, "是否清空所有消息") == MessageBoxResult.Yes)
                    {
                        CircleOfFriendsService.MessageList.Clear();
                        this.RefAllList();
                    }
                }
            };
            //选择机制
            this.SelectMod_Message.SelectionChanged += (s, e) =>
            {
                // The mode is saved as soon as the user changes it, independently of FormToSet,
                // which saves it again on start or stop.
                Core.SettingService.SoftSetting.Setting.Circle_MsgSelectMod = (this.SelectMod_Message.SelectedItem as SelectedItemBindEnum<EnumerationSelectMod>).SelectedEnum;
            };

            #endregion

            #region 账号列表
            //导入账号
            this.Import_Accounts.Click += (sender, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    AccountItem[] AccountList;
                    var SelectAccountsUI = new SelectAccountsWindows() { Owner = this.OwnerWindow };
                    // ShowDialog returns the picked accounts through the out parameter. Accounts
                    // are imported only when the dialog result is true.
                    if (SelectAccountsUI.ShowDialog(out AccountList).Value)
                    {
                        var newAccounts = new List<AccountItem>(AccountList);
                        // Drops accounts whose ID is already in AccountList. For example, existing
                        // IDs {1, 2} and imported {2, 3} add only 3. Repeats inside the imported
                        // array itself are not compared with each other.
                        newAccounts = newAccounts.FindAll(p =>
                        {
                            return !CircleOfFriendsService.AccountList.Exists(ts => p.ID == ts.ID);
                        });
                        CircleOfFriendsService.AccountList.AddRange(
                            newAccounts.ConvertAll(t => new AccountItem_Status(t)));

                        this.RefAllList();
                    }
                }


            };

            //导入账号菜单
            this.Import_Menu_Accounts.Click += (s, e) =>
            {
                this.Import_Accounts.PerformClick();
            };

            //移除
            this.Remove_Accounts.Click += (s, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    if (MsgBox.Show(MsgBoxType.Confirm, OwnerWindow, "是否删除选中账号") == MessageBoxResult.Yes)
                    {
                        // Works on a copy of the selection and removes each account by reference,
                        // so only the exact objects shown in the list are removed.
                        foreach (var item in new List<AccountItem_Status>(this.Accounts.SelectedItems.Cast<AccountItem_Status>()))
                        {
                            CircleOfFriendsService.AccountList.Remove(item);
                        }
                        this.RefAllList();
                    }
                 }
            };
            //移除账号菜单
            this.Remove_Menu_Accounts.Click += (s, e) =>
            {
                this.Remove_Accounts.PerformClick();
            };
            //清空
            this.Clear_Accounts.Click += (s, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    if (MsgBox.Show(MsgBoxType.Confirm, OwnerWindow, "是否删除所有账号") == MessageBoxResult.Yes)
                    {
                        CircleOfFriendsService.AccountList.Clear();
                        this.RefAllList();
                    }
                }
            };
            //清空账号菜单
            this.Clear_Menu_Accounts.Click += (s, e) =>
            {
                this.Clear_Accounts.PerformClick();
            };
            #endregion



            #region 图片库
            //删除选中
            this.btnLiulan_Del.Click += (s, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    if (MsgBox.Show(MsgBoxType.Confirm, OwnerWindow, "是否删除选中图片") == MessageBoxResult.Yes)
                    {
                        // Each selected entry is a file path string and is removed from ImgList by
                        // value.
                        foreach (var item in new List<string>(this.ImgListView.SelectedItems.Cast<string>()))
                        {
                            CircleOfFriendsService.ImgList.Remove(item);
                        }
                        this.RefImgList();
                    }
                }
            };

            //删除全部
            this.btnImg_DelAll.Click += (s, e) =>
            {
                if (!CircleOfFriendsService.isRun)
                {
                    if (MsgBox.Show(MsgBoxType.Confirm, OwnerWindow, "是否删除全部图片") == MessageBoxResult.Yes)
                    {
                        CircleOfFriendsService.ImgList.Clear();
                        this.RefImgList();
                    }
                }
            };
            //浏览图片
            this.btnLiulan.Click += (s, e) =>
            {
                // Uses the Windows Forms file dialog, and multiple files can be picked in one go.
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Multiselect = true;//该值确定是否可以选择多个文件
                dialog.Filter = "图片文件(*.jpeg,*.jpg,*.png,*.bmp,*.gif,*.ico,*.tif,*.tiff)|*.jpeg;*.jpg;*.png;*.bmp;*.gif;*.ico;*.tif;*.tiff";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Counts only paths newly added in this browse, and paths already in ImgList
                    // are skipped without counting. For example, picking 12 files of which 2 are
                    // already listed adds the first 9 new ones and ignores the rest. The cap
                    // applies per browse, not to the total size of ImgList.
                    var added=0;
                    foreach (var item in dialog.FileNames)
                    {
                        if (!CircleOfFriendsService.ImgList.Contains(item))
                        {
                            CircleOfFriendsService.ImgList.Add(item);
                            added++;
                            //说说最多可以发9张图
                            if (added >= 9)
                            {
                                break;
                            }
                        }
                    }
                    this.RefImgList();
                }
                
            };
            #endregion

        }




        //窗口运行状态变化
        private void RunStatusChange(bool NowRunStatus)
        {
            // If called from a service thread, the method re-runs itself on the page's dispatcher
            // with Dispatcher.Invoke, which waits for the UI update, and then returns.
            if (System.Threading.Thread.CurrentThread != base.Dispatcher.Thread)
            {
                base.Dispatcher.Invoke(new Action<bool>(RunStatusChange), NowRunStatus);
                return;
            }

            // While running, every Button, TextBox, ComboBox, ListBox and RadioButton that
            // GetVisuals returns under MainGrid is disabled. They are re-enabled when the job
            // stops.
            ModelService.Motheds.GetVisuals(MainGrid).ToList().ForEach(item =>
            {
                if (item is Button || item is TextBox || item is ComboBox || item is ListBox || item is RadioButton)
                {
                    (item as Control).IsEnabled = !NowRunStatus;
                }
            });

            this.btn_Start.Content = NowRunStatus ? "停止" : "开始";
            // The start button is turned back on after the loop disabled it, so it can act as the
            // stop button. Pause is usable only while running, and its label is reset on each
            // status change.
            this.btn_Start.IsEnabled = true;
            this.btn_Stop.IsEnabled = NowRunStatus;
            this.btn_Stop.Content = "暂停";

        }



        #region 方法


        private void RefAllList()
        {
            // The lists are List<T> instances with no change notifications. Clearing ItemsSource
            // and setting it again forces each control to re-read the current contents.
            Accounts.ItemsSource = null;
            Accounts.ItemsSource = CircleOfFriendsService.AccountList;
            Messages.ItemsSource = null;
            Messages.ItemsSource = CircleOfFriendsService.MessageList;
            RefImgList();
        }

        private void RefImgList()
        {
            // Rebinds only the image view. It is used after image edits and also called by
            // RefAllList.
            ImgListView.ItemsSource = null;
            ImgListView.ItemsSource = CircleOfFriendsService.ImgList;
        }

        #endregion


        #region 事件

        private void ShowLog(string msg)
        {
            if (Thread.CurrentThread != base.Dispatcher.Thread)
            {
                base.Dispatcher.Invoke(new Action<string>(ShowLog), msg);
                return;
            }
            // Prefixes the current time, so a message arrives as, for example, "14:05:09:   text",
            // and then scrolls to the newest entry.
            this.listBoxLog.Items.Add(string.Format("{0:HH:mm:ss}:   {1}", DateTime.Now, msg));
            this.listBoxLog.ScrollIntoView(this.listBoxLog.Items[this.listBoxLog.Items.Count - 1]);
            // Every message is shown in the list, but one identical to the previous message is not
            // written to the work log again. A repeat after a different message is still written.
            if (!msg.Equals(log))
            {
                Outlog.OutWorkLog(msg);
            }

            log = msg;
        }




        #endregion

    }



}
