/*
 * Lets the user manage a shared list of saved locations held in LocationService.Locations. Typing
 * in the input box queries a place-suggestion web service and fills a result list with
 * hyphen-joined place names. Double-clicking a result adds it to the shared list unless an item
 * with the same text is already there. The Remove and Clear buttons edit the same list after a
 * confirmation dialog. Every change ends with RefAllList so the list box shows the current
 * contents.
 */
using Core.LocationServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Effects;
using MsgBox = quaravel.WeChat.Core.Util.MsgBox;
using MsgBoxType = quaravel.WeChat.Core.Util.MsgBoxType;
using Network = quaravel.WeChat.Core.Util.Network;
using Newtonsoft.Json;
using System.Web;

namespace UI.Pages
{
    /// <summary>
    /// Page_Setting_Location.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Setting_Location : System.Windows.Controls.Page
    {
        /// <summary>
        /// The constructor wires the events and fills the list at once, so saved locations are
        /// shown as soon as the page is built.
        /// </summary>
        public Page_Setting_Location()
        {
            InitializeComponent();
            InitControls();
            InitControlsEvents();
            RefAllList();
        }

        /// <summary>
        /// This stays null until the Loaded event fires, so a dialog shown before then gets no
        /// owner window.
        /// </summary>
        Window OwnerWindow;
        private void InitControls()
        {
            
        }

        private void InitControlsEvents()
        {
            Loaded += (sender, e) =>
            {
                OwnerWindow = Window.GetWindow(this);
            };

            btn_Location_Remove.Click += (sender, e) =>
            {
                if (MsgBox.Show(MsgBoxType.Question, OwnerWindow, "是否删除选中的位置") == MessageBoxResult.Yes)
                {
                    // The selection is copied first so the loop does not walk the live
                    // SelectedItems collection while items leave the source list.
                    foreach (var location in new List<LocationItem>(lstb_Locations.SelectedItems.Cast<LocationItem>()))
                    {
                        LocationService.Locations.Remove(location);
                    }

                    RefAllList();
                }
            };
            btn_Location_Clear.Click += (sender, e) =>
            {
                if (MsgBox.Show(MsgBoxType.Question, OwnerWindow, "是否清空所有位置") == MessageBoxResult.Yes)
                {
                    LocationService.Locations.Clear();
                    RefAllList();
                }
            };
        }

        void RefAllList()
        {
            // Clearing the source first makes the list box rebuild. Reassigning the same list
            // instance would not refresh its items.
            lstb_Locations.ItemsSource = null;
            lstb_Locations.ItemsSource = LocationService.Locations;
        }
        
        private void btn_Find_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void txt_Input_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any network or parsing failure is caught and ignored, so the result list keeps only
            // the entries added before the failure.
            try
            {
                lstb_FindResult.Items.Clear();
                // With fewer than two characters no request is sent, and the result list stays
                // empty after the clear above.
                if (txt_Input.Text.Length >= 2)
                {
                    string ResponseText = Network.GetUrlText("http://api.map.baidu.com/place/v2/suggestion?query=" + HttpUtility.UrlEncode(txt_Input.Text) + "&region=全国&output=json&ak=YOUR_BAIDU_MAP_AK", Encoding.UTF8, 15);
                    // JSON解析
                    LocationInfo locationInfo = JsonConvert.DeserializeObject<LocationInfo>(ResponseText);

                    // A hyphen goes in only between two non-empty pieces. For example, city "A",
                    // district "B" and name "C" give "A-B-C".
                    foreach (var item in locationInfo.result)
                    {
                        string Result = "";
                        if (!string.IsNullOrEmpty(item.district))
                        {
                            Result = item.city;
                        }

                        if (!string.IsNullOrEmpty(Result) && !string.IsNullOrEmpty(item.district))
                            Result += "-";

                        if (!string.IsNullOrEmpty(item.district))
                            Result += item.district;

                        if (!string.IsNullOrEmpty(Result) && !string.IsNullOrEmpty(item.name))
                            Result += "-";

                        if (!string.IsNullOrEmpty(item.name))
                            Result += item.name;

                        lstb_FindResult.Items.Add(Result);
                    }
                }
            }
            catch
            { }
        }

        private void lstb_FindResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstb_FindResult.SelectedItem == null)
                return;

            string Locationinfo = lstb_FindResult.SelectedItem.ToString();
            // Matching is by exact display text, so double-clicking the same suggestion again adds
            // nothing.
            if (LocationService.Locations.FindIndex(p => p.Location == Locationinfo) < 0)
            {
                LocationItem locationItem = new LocationItem(Locationinfo);
                LocationService.Locations.Add(locationItem);
                RefAllList();
            }

        }

        #region json
        /// <summary>
        /// The field names match the JSON keys that the deserializer fills from the suggestion
        /// response.
        /// </summary>
        public class LocationInfo
        {
            public String status;
            public String message;

            public List<CityInfo> result;
        }
        public class CityInfo
        {
            public String name;
            public String city;
            public String district;
        }

        #endregion
    }
}
