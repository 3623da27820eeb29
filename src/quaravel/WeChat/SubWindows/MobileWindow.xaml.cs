/*
 * Builds lists of phone numbers from carrier number segments and hands them to the caller.
 * Provinces and cities come from location.xml at XmlPath, and segments come from the t_telnum
 * table through MobileService. When a concrete province and city are chosen, the user queries that
 * city and picks segments; otherwise segments are drawn at random rows. ShengCheng appends four
 * digits to each segment following the bracket expression in txtSet. Import appends the numbers to
 * mobile.txt, passes them to ImportToList and closes the window.
 */
using quaravel.WeChat.Core.Util;
using Core.MobileService;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace quaravel.WeChat.SubWindows
{
	public partial class MobileWindow : Window
	{
		private BackgroundWorker backgroundWorker = new BackgroundWorker();

		/// <summary>
		/// It is invoked without a null check, so the caller must set it before Import is clicked.
		/// </summary>
		public Action<List<string>> ImportToList;

		public string XmlPath { get; set; }

		public MobileWindow()
		{
			this.InitializeComponent();
			// Resolved from the application's startup folder, so it does not depend on the current
			// directory.
			this.XmlPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "Res", "Mobile", "location.xml");
			this.BindData();
			this.InitControls();
		}

		private void InitControls()
		{
			this.comboxProvice.SelectionChanged += delegate(object s, SelectionChangedEventArgs e)
			{
				string value = this.comboxProvice.SelectedItem.ToString();
				// The selected province's item nodes are read as its cities. When none match, the
				// province name itself becomes the only city; for "随机" this gives the list "随机",
				// "随机".
				List<string> list = ConfigXML.ReadNode(this.XmlPath, "/root/province[@name='" + value + "']/item", false, "");
                if (list.Count == 0)
                {
                    list.Add(value);
                }
				// "随机" is always first and gets selected, which raises comboxCity's
				// SelectionChanged and disables the query controls.
				list.Insert(0, "随机");
				this.comboxCity.ItemsSource = list;
				this.comboxCity.SelectedIndex = 0;
			};
			this.comboxCity.SelectionChanged += delegate(object s, SelectionChangedEventArgs e)
			{
				// SelectedItem is null while the city ItemsSource is being replaced.
				if (this.comboxCity.SelectedItem == null)
				{
					return;
				}
				string value = this.comboxCity.SelectedItem.ToString();
				// The segment list and the query button are enabled only for a concrete city.
				this.EnableControl(value != "随机");
			};
			this.lblshuoming.MouseUp += delegate(object s, MouseButtonEventArgs e)
			{
				MsgBox.Show(MsgBoxType.Info, this, "通过修改该表达式，可以设置顺序生成号码的数字区间、范围；\r\n表达式“[x-y]”代表：从x到y的顺序数，比如“[0-5]”，表示依次从0到5的数字；\r\n“[1,3,5]”表示：依次在1,3,5之中顺序选择；\r\n“[2,4,6,8]”则表示：依次在2,4,6,8之中顺序选择；\r\n该表达式共四位，请填写四组表达式规则，根据您的实际需要编写达式。");
			};
			this.btnChaxun.Click += new RoutedEventHandler(this.btnChaxun_Click);
			this.btnShengCheng.Click += new RoutedEventHandler(this.btnShengCheng_Click);
			this.btnImport.Click += new RoutedEventHandler(this.btnImport_Click);
			this.clearall.Click += delegate(object sender, RoutedEventArgs e)
			{
				this.listviewResult.ItemsSource = null;
			};
		}

		private void btnImport_Click(object sender, RoutedEventArgs e)
		{
			// With nothing to import the window stays open and no file is touched.
			if (this.listviewResult.Items.Count == 0)
			{
				return;
			}
			List<string> list = new List<string>();
			foreach (Mobile mobile in this.listviewResult.Items)
			{
				list.Add(mobile.Num);
			}
			// The numbers are appended to mobile.txt in the current directory as UTF-8, separated
			// by \r\n.
			File.AppendAllText(Path.Combine(Environment.CurrentDirectory, "mobile.txt"), string.Join("\r\n", list), Encoding.UTF8);
			this.ImportToList(list);
			base.Close();
		}

		private void btnChaxun_Click(object sender, RoutedEventArgs e)
		{
			// Cleared first, so a refused query leaves the segment list empty rather than stale.
			this.ListViewHaoduan.ItemsSource = null;
			bool isDianxin = this.chkDianxin.IsChecked == true;
			bool isLiantong = this.chkLiantong.IsChecked == true;
			bool isYidong = this.chkYidong.IsChecked == true;
            if (!isDianxin && !isLiantong && !isYidong)
            {
                MsgBox.Show(MsgBoxType.Info, this, "请选择一个运营商");
                return;
            }
            string province = this.comboxProvice.SelectedItem.ToString();
            // This uses SelectionBoxItem, the shown text, whereas btnShengCheng reads
            // SelectedItem.
            string city = this.comboxCity.SelectionBoxItem.ToString();
            // Quotes are doubled by EscapeSql. Each unticked carrier adds a telecom != clause, so
            // with all three ticked no carrier filter is added.
            string strSql = string.Format("select * from t_telnum where province='{0}' and city='{1}'", EscapeSql(province), EscapeSql(city));
			if (!isDianxin)
			{
				strSql += " and telecom!='电信'";
			}
            if (!isLiantong)
            {
                strSql += " and telecom!='联通'";
            }
			if (!isYidong)
			{
				strSql += " and telecom!='移动'";
			}
			List<Mobile> itemsSource = (from DataRow dr in MobileService.Query(strSql).Rows
			select new Mobile
			{
				Num = dr["num"].ToString(),
				Telecom = dr["telecom"].ToString(),
				Province = dr["province"].ToString(),
				City = dr["city"].ToString()
			}).ToList();
			this.ListViewHaoduan.ItemsSource = itemsSource;
		}

		private void btnShengCheng_Click(object sender, RoutedEventArgs args)
		{
			bool isDianxin = this.chkDianxin.IsChecked == true;
			bool isLiantong = this.chkLiantong.IsChecked == true;
			bool isYidong = this.chkYidong.IsChecked == true;
            int requested;
            // Any integer passes here, including zero or negative counts.
            if (!int.TryParse(this.txtCount.Text, out requested))
            {
                MsgBox.Show(MsgBoxType.Info, this, "请填写取号码段数量。");
                return;
            }
            if (requested > 10000)
            {
                // The text is capped so that ShengCheng, which reads txtCount again, also sees at
                // most 10000.
                this.txtCount.Text = "10000";
            }
			if (!isDianxin && !isLiantong && !isYidong)
			{
				MsgBox.Show(MsgBoxType.Info, this, "请选择一个运营商");
				return;
			}
            string province = this.comboxProvice.SelectedItem.ToString();
            string city = this.comboxCity.SelectedItem.ToString();
			// Segments come from the user's selection only when both province and city are
			// concrete. A concrete province with city "随机" takes the random path filtered by
			// province.
			if (province != "随机" && city != "随机")
			{
				if (this.ListViewHaoduan.SelectedItems.Count == 0)
				{
					MsgBox.Show(MsgBoxType.Info, this, "请至少选择一个号码段生成。");
					return;
				}
				List<Mobile> haomaList = (from Mobile dr in this.ListViewHaoduan.SelectedItems
				select dr).ToList();
				List<Mobile> list = this.ShengCheng(this.txtSet.Text.Trim(), haomaList);
				if (list != null)
				{
					this.listviewResult.ItemsSource = list;
					return;
				}
			}
			else
			{
				if (this.txtCount.Text == "")
				{
					MsgBox.Show(MsgBoxType.Info, this, "请填写取号码段数量。");
					return;
				}
				List<string> conditions = new List<string>();
				if (!isDianxin)
				{
					conditions.Add("telecom != '电信'");
				}
				if (!isLiantong)
				{
					conditions.Add("telecom != '联通'");
				}
				if (!isYidong)
				{
					conditions.Add("telecom != '移动'");
				}
				if (province != "随机")
				{
					conditions.Add("province = '" + EscapeSql(province) + "'");
				}
				// For example, with only 移动 ticked and province X, this gives " WHERE telecom !=
				// '电信' AND telecom != '联通' AND province = 'X'"; with all carriers ticked and a
				// random province it stays empty.
				string where = string.Join(" AND ", conditions);
				if (where != "")
				{
					where = " WHERE " + where;
				}
				// The number of matching rows bounds the random offsets drawn below.
				int total = MobileService.QueryCount("SELECT COUNT(*) FROM `t_telnum`" + where);
				int count = Convert.ToInt32(this.txtCount.Text);
				List<Mobile> segments = new List<Mobile>();
                if (count > 10000)
                {
                    count = 10000;
                }
				// One segment is drawn per 100 numbers requested, with at least 1 and at most 30:
				// 250 gives 2 draws and 5000 gives 30.
				int times = Math.Max(1, count / 100);
				if (times > 30)
				{
					times = 30;
				}
				for (int i = 0; i < times; i++)
				{
					int offset = ExRandom.Next(total);
					// LIMIT offset,1 reads the single row at that offset of the filtered table.
					List<Mobile> collection = (from DataRow dr in MobileService.Query("SELECT * FROM `t_telnum`" + @where + " LIMIT " + offset + ",1").Rows
					select new Mobile
					{
						Num = dr["num"].ToString(),
						Telecom = dr["telecom"].ToString(),
						Province = dr["province"].ToString(),
						City = dr["city"].ToString()
					}).ToList();
					// A segment drawn twice would give the same numbers twice, so it is taken once.
					segments.AddRange(collection.FindAll(m => !segments.Exists(t => t.Num == m.Num)));
				}
				// Because repeated draws are dropped, fewer segments than draws may reach
				// ShengCheng, and each then gets a larger share.
				List<Mobile> result = this.ShengCheng(this.txtSet.Text.Trim(), segments);
				if (result != null)
				{
					this.listviewResult.ItemsSource = result;
				}
			}
		}

		private static string EscapeSql(string value)
		{
			return (value ?? string.Empty).Replace("'", "''");
		}

		private List<Mobile> ShengCheng(string expression, List<Mobile> haomaList)
		{
			// Reads the already capped count; it is split across the segments below.
			int count = Convert.ToInt32(this.txtCount.Text);
			if (string.IsNullOrEmpty(expression))
			{
				MsgBox.Show(MsgBoxType.Info, this, "生成表达式不正确，请重新输入。");
				return null;
			}
			// Each bracketed group is expanded into its digit list. Exactly four groups are
			// required, each expanding to at least one digit, as in "[0-9][0-9][1,3,5][0-2]".
			List<List<string>> digits = Regex.Matches(expression, @"\[(.*?)\]").Cast<Match>().Select(m => ExpandGroup(m.Groups[1].Value)).ToList();
			if (digits.Count != 4 || digits.Exists(t => t.Count == 0))
			{
                MsgBox.Show(MsgBoxType.Info, this, "生成表达式不正确，请重新输入。");
				return null;
			}
			if (haomaList == null || haomaList.Count < 1)
			{
				MsgBox.Show(MsgBoxType.Info, this, "请至少选择一个号码段生成。");
				return null;
			}
			List<Mobile> list = new List<Mobile>();
			foreach (Mobile item in haomaList)
			{
				// A separate table per segment, so the same suffix may appear under different
				// segments.
				Hashtable used = new Hashtable();
				// The segments share count; the first count % haomaList.Count of them take one more.
				int share = count / haomaList.Count + (haomaList.IndexOf(item) < count % haomaList.Count ? 1 : 0);
				for (int i = 0; i < share; i++)
				{
					// The i-th suffix of the expression's sequence, the last group turning fastest;
					// past the last one the sequence starts again and the repeats are skipped.
					string suffix = "";
					// With "[0-9][0-9][1,3,5][0-2]" and i = 7: 7 % 3 = 1 gives "1", then n = 2
					// picks "5", and the remaining groups give "0", "0", so the suffix is "0051".
					for (int n = i, d = 3; d >= 0; n /= digits[d].Count, d--)
					{
						suffix = digits[d][n % digits[d].Count] + suffix;
					}
					// Keys and values are both the suffix, so this check is the same as a key
					// lookup.
					if (!used.ContainsValue(suffix))
					{
						used.Add(suffix, suffix);
						list.Add(new Mobile
						{
							Num = item.Num + suffix,
							Province = item.Province,
							City = item.City,
							Telecom = item.Telecom
						});
					}
				}
			}
			return list;
		}

		/// <summary>
		/// The digits of one group of the expression, in order: "x-y" gives x to y, "a,b,c" gives a,
		/// b and c. Empty when the group is neither.
		/// </summary>
		private static List<string> ExpandGroup(string group)
		{
			List<string> digits = new List<string>();
			foreach (string part in group.Split(','))
			{
				// "1-3,7" gives 1, 2, 3, 7, and a single "5" splits into one part and gives 5.
				// "5-2", "12" or any part that is not a number empties the whole group. Repeated
				// digits such as "1,1" are kept, which produces repeated suffixes that ShengCheng
				// skips.
				string[] range = part.Split('-');
				int from, to;
				if (range.Length > 2 || !int.TryParse(range[0], out from) || !int.TryParse(range[range.Length - 1], out to) || from < 0 || to > 9 || from > to)
				{
					return new List<string>();
				}
				for (int d = from; d <= to; d++)
				{
					digits.Add(d.ToString());
				}
			}
			return digits;
		}

		private void BindData()
		{
			// The name attribute of each province node becomes a province entry.
			List<string> list = ConfigXML.ReadNode(this.XmlPath, "/root/province", true, "name");
			list.Insert(0, "随机");
			this.comboxProvice.ItemsSource = list;
			// BindData runs before InitControls attaches the handlers, so this selection raises
			// nothing. The city list is therefore filled here by hand, and the query controls are
			// disabled.
			this.comboxProvice.SelectedIndex = 0;
			List<string> cities = new List<string>();
			cities.Insert(0, "随机");
			this.comboxCity.ItemsSource = cities;
			this.comboxCity.SelectedIndex = 0;
			this.EnableControl(false);
		}

		private void EnableControl(bool isEnable)
		{
			this.ListViewHaoduan.IsEnabled = isEnable;
			this.btnChaxun.IsEnabled = isEnable;
		}

		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			base.DragMove();
		}

		private void btn_Close_Click(object sender, RoutedEventArgs e)
		{
			base.Close();
		}
	}
}
