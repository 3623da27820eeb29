using Core.FriendOperation;
using Core.StaticConfig;
using FuncLib.PublicService;
using FuncLib.TemService;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Core.WeChatServices
{
    public static partial class WeChatService
    {
        public class WeChatFriendInfo
        {
            public string NickName { get; set; }

            /// <summary>
            /// 微信号
            /// </summary>
            public string WeChatID { get; set; }

            /// <summary>
            /// 地区
            /// </summary>
            public string Region { get; set; }

            public override string ToString()
            {
                return string.Format("{0}  {1}  {2}", NickName, WeChatID, Region);
            }
        }

        /// <summary>
        /// Opens the contacts list and, for each friend after the first skip, opens the profile
        /// and calls onFriend with the friend and its activity (the Moments pictures shown on the
        /// profile). Scrolls on until no new name appears. step is called before each friend.
        /// </summary>
        public static void WalkFriends(int skip, Action step, Action<WeChatFriendInfo, int> onFriend)
        {
            XiaoYaoService.StartActivity(WeChatConfig.LauncherUI);
            XiaoYaoService.Tap(WeChatConfig.ContactsTab);
            var seen = new HashSet<string>();
            var list = XiaoYaoService.DumpUI();
            while (true)
            {
                step();
                var next = ContactNodes(list).FirstOrDefault(t => !seen.Contains(Text(t)));
                if (next == null)
                {
                    XiaoYaoService.Swipe(WeChatConfig.ScrollFrom, WeChatConfig.ScrollTo, 500);
                    list = XiaoYaoService.DumpUI();
                    if (ContactNodes(list).All(t => seen.Contains(Text(t))))
                    {
                        return;
                    }
                    continue;
                }
                seen.Add(Text(next));
                if (seen.Count <= skip)
                {
                    continue;
                }
                XiaoYaoService.Tap(Center(next));
                var nodes = XiaoYaoService.DumpUI().Descendants("node").ToList();
                var friend = new WeChatFriendInfo
                {
                    NickName = nodes.Where(t => (string)t.Attribute("resource-id") == WeChatConfig.ProfileNickId).Select(Text).FirstOrDefault(),
                    WeChatID = ProfileValue(nodes, WeChatConfig.ProfileWeChatIdPrefix),
                    Region = ProfileValue(nodes, WeChatConfig.ProfileRegionPrefix),
                };
                onFriend(friend, nodes.Count(t => (string)t.Attribute("resource-id") == WeChatConfig.ProfileAlbumImageId));
                // A deleted friend's profile closes by itself.
                list = XiaoYaoService.DumpUI();
                if (!ContactNodes(list).Any())
                {
                    XiaoYaoService.Back();
                    list = XiaoYaoService.DumpUI();
                }
            }
        }

        /// <summary>
        /// Deletes the friend whose profile is open, through the profile's menu.
        /// </summary>
        public static void DeleteFriend()
        {
            XiaoYaoService.Tap(WeChatConfig.ProfileMenu);
            XiaoYaoService.Tap(WeChatConfig.ProfileMenuDelete);
            XiaoYaoService.Tap(WeChatConfig.DeleteConfirm);
        }

        /// <summary>
        /// The collected friends as a new xlsx file in the export folder: 昵称, 微信号, 地区.
        /// </summary>
        public static string OutFriendInfoToExcel()
        {
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("好友");
            var rows = new List<string[]> { new[] { "昵称", "微信号", "地区" } };
            rows.AddRange(FriendOperationService.lstFriendInfo.Select(t => new[] { t.NickName, t.WeChatID, t.Region }));
            for (int i = 0; i < rows.Count; i++)
            {
                var row = sheet.CreateRow(i);
                for (int j = 0; j < 3; j++)
                {
                    row.CreateCell(j).SetCellValue(rows[i][j]);
                }
            }
            string file = ExportFile(".xlsx");
            using (var stream = File.Create(file))
            {
                workbook.Write(stream);
            }
            return file;
        }

        /// <summary>
        /// The collected friends, one a line, as a new text file in the export folder.
        /// </summary>
        public static string OutFriendInfoToTxt()
        {
            return WriteExport(FriendOperationService.lstFriendInfo.Select(t => t.ToString()));
        }

        /// <summary>
        /// The collected friends' WeChat IDs, one a line, as a new text file in the export folder.
        /// </summary>
        public static string OutWeChatToTxt()
        {
            return WriteExport(FriendOperationService.lstFriendInfo.Select(t => t.WeChatID));
        }

        private static string WriteExport(IEnumerable<string> lines)
        {
            string file = ExportFile(".txt");
            File.WriteAllLines(file, lines, Encoding.UTF8);
            return file;
        }

        private static string ExportFile(string extension)
        {
            Directory.CreateDirectory(PathService.ExportPath);
            return Path.Combine(PathService.ExportPath, "好友" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + extension);
        }

        private static IEnumerable<XElement> ContactNodes(XDocument screen)
        {
            return screen.Descendants("node").Where(t => (string)t.Attribute("resource-id") == WeChatConfig.ContactNameId);
        }

        private static string Text(XElement node)
        {
            return (string)node.Attribute("text") ?? "";
        }

        /// <summary>
        /// The text after "prefix:" (or "prefix：") on the profile.
        /// </summary>
        private static string ProfileValue(List<XElement> nodes, string prefix)
        {
            var text = nodes.Select(Text).FirstOrDefault(t => t.StartsWith(prefix));
            return text == null ? "" : text.Substring(prefix.Length).TrimStart(':', '：', ' ');
        }

        private static Point Center(XElement node)
        {
            var b = Regex.Matches((string)node.Attribute("bounds") ?? "", @"\d+").Cast<Match>().Select(t => int.Parse(t.Value)).ToArray();
            return new Point((b[0] + b[2]) / 2, (b[1] + b[3]) / 2);
        }
    }
}
