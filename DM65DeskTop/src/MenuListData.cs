/*
 * Builds a menu page model from an XML node, with one MenuButtonData per child node, and binds it
 * to the shared MainWindow.showPanel. The range methods step through the range button's
 * MeasureRangeList and select the matching entry in its child list. Binding shows at most six
 * buttons at a time. A list longer than six is split into two pages, and BindNextPage toggles
 * between them, tracked in the page field.
 */
using KeySightAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;

namespace DM65DeskTop
{
    public class MenuListData
    {
        public MenuListData ParentMenuListData;//父级菜单
        public MenuButtonData activeMenuData;//激活的item菜单按钮

        /// <summary>
        /// Set by the constructor to the last child marked IsMeasureRangeMenu; null when no child
        /// is.
        /// </summary>
        public MenuButtonData RangeMenuButtonData;//档位菜单按钮
        public string RangeStr = "";

        public bool IsMeasureRangeListData; //是否是基本测量菜单的量程数据

        public string ChangeMeasureItemCmd { get; private set; }
        public List<MenuButtonData> menuButtonDataList = new List<MenuButtonData>(6);
        public XmlNode xmlNode;
        /// <summary>
        /// A value of 1 means the second page is showing or nothing has been bound yet, so the
        /// first BindNextPage call shows the first page.
        /// </summary>
        int page = 1;
        public MenuListData(XmlNode xmlNode, MenuListData parent = null)
        {
            // A null node gives an empty button list, a null ChangeMeasureItemCmd and no parent,
            // even when a parent is passed.
            if (xmlNode == null)
            {
                return;
            }
            this.xmlNode = xmlNode;
            XmlAttribute temCmdAttribute = xmlNode.Attributes["Cmd"];
            ChangeMeasureItemCmd = temCmdAttribute == null ? "" : temCmdAttribute.Value;
            XmlNodeList XmlNodeList = xmlNode.ChildNodes;
            for (int i = 0; i < XmlNodeList.Count; i++)
            {
                // The child's position i is passed on as the button's index.
                MenuButtonData temMenuButtonData = new MenuButtonData(XmlNodeList[i], this, i);
                menuButtonDataList.Add(temMenuButtonData);
                if (temMenuButtonData.IsMeasureRangeMenu)
                {
                    RangeMenuButtonData = temMenuButtonData;
                }
            }
            if (parent != null)
            {
                ParentMenuListData = parent;
            }
        }

        public void SelectRangeDefault()
        {
            if (RangeMenuButtonData != null && RangeMenuButtonData.IsVisable)
            {
                // Needs at least two entries in the range child list, because index 1 is picked.
                RangeMenuButtonData.ChildMenuListData.menuButtonDataList[1].SelectRangeMenuData();//已经量程父菜单按钮，首先要自动选中某个值，通常是默认第二个
            }
        }

        public void SelectRangeFront()
        {
            if (RangeMenuButtonData != null && RangeMenuButtonData.IsVisable)
            {
                string curValue = RangeMenuButtonData.ActiveValue;
                int curIndex = RangeMenuButtonData.MeasureRangeList.IndexOf(curValue);
                // Example: with MeasureRangeList [Auto, 100mV, 1V, 10V] and active "10V" (index
                // 3), "1V" is selected. At "100mV", or with an active value not in the list (-1),
                // nothing changes.
                if (curIndex <= 1)//<=1是为了排除了auto后第一个选项
                {
                    return;
                }
                string nextValue = RangeMenuButtonData.MeasureRangeList[curIndex - 1];
                // First throws InvalidOperationException when no child button shows the chosen
                // text on Line1 or Line2_1.
                RangeMenuButtonData.ChildMenuListData.menuButtonDataList.First((o) =>
                    {
                        return o.menuBindData.Line1 == nextValue || o.menuBindData.Line2_1 == nextValue;
                    }
                    ).SelectRangeMenuData();
            }
        }

        public void SelectRangeRear()
        {
            if (RangeMenuButtonData != null && RangeMenuButtonData.IsVisable)
            {
                string curValue = RangeMenuButtonData.ActiveValue;
                int curIndex = RangeMenuButtonData.MeasureRangeList.IndexOf(curValue);
                // With the same list, "1V" steps to "10V" and "10V" stops here. An active value
                // not in the list gives -1 and selects entry 0.
                if (curIndex >= RangeMenuButtonData.MeasureRangeList.Count - 1)
                {
                    return;
                }
                string nextValue = RangeMenuButtonData.MeasureRangeList[curIndex + 1];
                RangeMenuButtonData.ChildMenuListData.menuButtonDataList.First((o) =>
                    {
                        return o.menuBindData.Line1 == nextValue || o.menuBindData.Line2_1 == nextValue;
                    }
                    ).SelectRangeMenuData();
            }
        }

        /// <summary>
        /// 绑定到界面
        /// </summary>
        public void BindToMenuPanel()
        {
            int count = menuButtonDataList.Count();
            // Example: nine buttons show 0 to 5 on the first page with a range count of 5. Six or
            // fewer buttons are all shown, with a range count equal to their number.
            if (count > 6)
            {
                BaseBind(0, 6, 5);
                page = 0;
            }
            else
            {
                BaseBind(0, count, count);
            }
        }



        public void BindNextPage()
        {
            int count = menuButtonDataList.Count();
            // Six or fewer buttons make a single page, so the call does nothing.
            if (count > 6)
            {
                if (page == 1)
                {
                    BaseBind(0, 6, 5);
                    page = 0;
                }
                else if (page == 0)
                {
                    // The second page holds every button from index 6 to the end.
                    BaseBind(6, count, 3);
                    page = 1;
                }
            }
        }

        /// <summary>
        /// count is the exclusive end index, not a length. rangeCount and RangeStr are passed on to
        /// BindRangeCntrolData.
        /// </summary>
        void BaseBind(int index,int count,int rangeCount)
        {
            List<MenuButtonData> lists = new List<MenuButtonData>();
            for (int i = index; i < count; i++)
            {
                lists.Add(menuButtonDataList[i]);
            }
            MainWindow.showPanel.BindMenuListData(lists);
            ShowRangeStr(RangeStr, rangeCount);

        }
        private void ShowRangeStr(string rangeStr,int rangeCount)
        {
            MainWindow.showPanel.BindRangeCntrolData(rangeStr, rangeCount);
        }

        private void ClearShowNumberControl()
        {
            MainWindow.showPanel.showNumberControl.Clear();
        }
    }
}
