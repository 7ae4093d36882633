/*
 * Panel holding six menu buttons, a range marker, a number display and a run/stop label. Binding a
 * menu clears everything first, then fills the six buttons in order. Slots past the end of the
 * list get blank MenuButtonData; a null or empty list leaves every button cleared. Panel data goes
 * to panelControl's DataContext, while Clear also resets the panel's own DataContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DM65DeskTop.UserDefineControls
{
    /// <summary>
    /// ShowPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ShowPanel
    {
        /// <summary>
        /// Holds the six buttons in fixed order; the binding loops index into it by position 0 to
        /// 5, so it must hold all six.
        /// </summary>
        public List<MenuButton> MenuItemList = new List<MenuButton>();

        public ShowPanel()
        {
            InitializeComponent();
            MenuItemList.Add(menuButton1);
            MenuItemList.Add(menuButton2);
            MenuItemList.Add(menuButton3);
            MenuItemList.Add(menuButton4);
            MenuItemList.Add(menuButton5);
            MenuItemList.Add(menuButton6);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="panelData"></param>
        public void BindPanelData(ShowPanelData panelData)
        {
            panelControl.DataContext = panelData;
        }

        /// <summary>
        /// Both states set the same text; only the colour differs, green for Run and red for Stop.
        /// </summary>
        public void SetRunStop(RunStopState state, string stateStr)
        {
            if (state == RunStopState.Run)
            {
                label_autoTrigger.Text = stateStr;
                label_autoTrigger.Foreground = new SolidColorBrush(Colors.Green);
            }
            else
            {
                label_autoTrigger.Text = stateStr;
                label_autoTrigger.Foreground = new SolidColorBrush(Colors.Red);
            }
        }

        /// <summary>
        /// 绑定菜单列表
        /// </summary>
        /// <param name="dataList"></param>
        public void BindMenuListData(List<MenuButtonData> dataList)
        {
            // Clearing first also hides the range marker and clears the number display, so a new
            // menu never shows the previous menu's range.
            ClearMenuList();
            if (dataList == null || !dataList.Any())
            {
                return;
            }

            // Only the first six entries are used. With three entries, buttons 4 to 6 get fresh
            // empty data and entries past six are ignored.
            for (int i = 0; i < 6; i++)
            {
                if (i < dataList.Count)
                {
                    MenuItemList[i].BindMenuData(dataList[i]);
                }
                else
                {
                    var btData = new MenuButtonData();
                    MenuItemList[i].BindMenuData(btData);
                }
            }
        }

        /// <summary>
        /// 绑定菜单列表
        /// </summary>
        /// <param name="listData"></param>
        public void BindMenuListData(MenuListData listData)
        {
            ClearMenuList();
            // Only the inner list is checked for null or empty; listData itself must be non-null.
            var dataList = listData.menuButtonDataList;
            if (dataList == null || !dataList.Any())
            {
                return;
            }

            for (int i = 0; i < 6; i++)
            {
                if (i < dataList.Count)
                {
                    MenuItemList[i].BindMenuData(dataList[i]);
                }
                else
                {
                    var btData = new MenuButtonData();
                    MenuItemList[i].BindMenuData(btData);
                }
            }
        }

        /// <summary>
        /// 清空菜单列表
        /// </summary>
        public void ClearMenuList()
        {
            MenuItemList.ForEach(o => o.Clear());
            showRangeControl.Visibility = Visibility.Hidden;
            showNumberControl.Clear();
        }

        public void Clear()
        {
            ClearMenuList();
            DataContext = null;
        }

        public void BindRangeCntrolData(string rangeStr, int rangeCount)
        {
            // A null or empty text, or a count of zero, hides the marker instead of drawing it.
            if (ToolServer.IsNullorEmpty(rangeStr) || rangeCount == 0)
            {
                showRangeControl.Visibility = Visibility.Hidden;
                return;
            }

            showRangeControl.RangeStr = rangeStr;
            showRangeControl.RangeCount = rangeCount;
            showRangeControl.Visibility = Visibility.Visible;
        }
    }
}
