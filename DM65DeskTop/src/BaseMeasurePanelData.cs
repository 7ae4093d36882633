using DM65DeskTop.UserDefineControls;
using KeySightAdapter.VisaWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace DM65DeskTop
{
    //暂时放着这里，如果需要启动另外一个线程，可以放外面
    public class BaseMeasurePanelData
    {
        protected Dictionary<string,string> valueDic;

        #region 基类成员
        //主界面数据显示        
        public string ItemName { get; private set; }
        public MenuListData menuListData { get; private set; }
        public MenuListData mathMenuListData { get; set; }
        public ShowPanelData showPanelData = new ShowPanelData();        
        //页面上所有的附加操作的字典
        protected Dictionary<string, Action<string>> actionDic = new Dictionary<string, Action<string>>();

        /// <summary>
        /// Only these item names broadcast range changes, and they must match ItemName exactly.
        /// Other items update the range text only.
        /// </summary>
        List<string> rangeChangeNeedBroadCastList =
            new List<string>{ "DCV", "DCI", "ACV", "ACI", "OHM2W", "OHM4W", "Cap" };           

        /// <summary>
        /// The steps run in order: the default range text is set, then actions are added, then
        /// InitShowPanelData runs so it can replace that range text (Temp, Diode and Cont do).
        /// These virtual methods run from the base constructor, before the subclass constructor
        /// body.
        /// </summary>
        public BaseMeasurePanelData(MenuListData item, string itemName)
        {
            menuListData = item;
            this.ItemName = itemName;
            var rangeDataMenu = menuListData.menuButtonDataList.FirstOrDefault(o => o.IsMeasureRangeMenu);
            if (rangeDataMenu != null)
            {
                // The range menu must have at least two entries. Entry [1] is shown as the
                // starting "Auto" range.
                var value = rangeDataMenu.MeasureRangeList[1];
                this.showPanelData.RangeValue = "Auto " + value;
            }
            AddBaseAndChindAction();
            InitShowPanelData();
            CreateMathMenuListData();
        }

        /// <summary>
        /// 右边单独生成了本身菜单+Mathmenu的子菜单列表.
        /// </summary>
        void CreateMathMenuListData()
        {
            //Cont和Diode不需要。。。
            if (ItemName == "Cont" || ItemName == "Diode")
                return;
            // Needs MainWindow.menuDataItemDic to contain "Math" before any item is built, and
            // mathCmdDic to contain every ItemName except Cont and Diode. Otherwise the dictionary
            // lookup throws.
            var mathMenu = MainWindow.menuDataItemDic["Math"];
            MenuListData mathMenuData = new MenuListData(mathMenu.xmlNode, null);
            var listData = new MenuListData(null, null);
            // Each item's list holds the first Math button, relabelled for this item. DCV and ACV
            // also get the second button.
            listData.menuButtonDataList.Add(mathMenuData.menuButtonDataList[0]);
            listData.menuButtonDataList[0].menuBindData.Line2_1 = BaseUtilityData.mathCmdDic[ItemName]["label2_1"];

            //注：DCV和AC有倒数的功能，这里多加了一个菜单。
            if (ItemName == "DCV" || ItemName == "ACV")
                listData.menuButtonDataList.Add(mathMenuData.menuButtonDataList[1]);
            mathMenuListData = listData;
        }
        #endregion

        /// <summary>
        /// 保存旧版的发送指令到机器上，进入界面刷新显示
        /// </summary>
        public void BindToPanel()
        {
            // The order is: switch the device mode, set the display back to its defaults and bind
            // it, reload each button and sync it to the device, then force Auto range. Temp, Diode
            // and Cont skip Auto because it would overwrite the fixed range text set in
            // InitShowPanelData.
            if (!string.IsNullOrEmpty(menuListData.ChangeMeasureItemCmd))
                DMDriver.ControlDevice(menuListData.ChangeMeasureItemCmd);//是有变化的
            InitShowPanelData();
            BindPanelData();
            BindMenuListData();
            //切换测量数据类型之后的量程处理：保险起见，一定要在时间测量。。。。
            if (ItemName != "Temp" && ItemName != "Diode" && ItemName != "Cont")
                MeasureRangeChage("Auto");
        }

        /// <summary>
        /// 子类可以继承，用于修改主界面显示，然后调用基类实现
        /// </summary>
        protected virtual void BindPanelData()
        {
            MainWindow.showPanel.BindPanelData(showPanelData);
        }

        void BindMenuListData()
        {
            foreach (var item in menuListData.menuButtonDataList)
            {
                item.ReLoad();
                item.SyncDeviceState();
            }
            MainWindow.showPanel.BindMenuListData(menuListData);
        }

        /// <summary>
        /// 量程切换按钮：先发送下指令，然后同步Auto或者特定的量程指令
        /// </summary>
        public void MeasureRangeChage(string value)
        {
            string Line2_3 = "";
            string rangeValue = value;
            // "auto" shows entry [1] of the range list. Any other value is shown as given, e.g.
            // "1A" becomes "Manual 1A".
            if (value.ToLower() == "auto")
            {
                rangeValue = menuListData.RangeMenuButtonData.MeasureRangeList[1];
                Line2_3 = string.Format("Auto {0}", rangeValue);
            }
            else
            {
                Line2_3 = string.Format("Manual {0}", rangeValue);
            }

            showPanelData.RangeValue = Line2_3;
            RangeChanged(rangeValue);
        }

        protected void RangeChanged(string rangeValue)
        {
            if(rangeChangeNeedBroadCastList.Contains(ItemName))
                CommonCore.BroadCastMeasureRangeChange(rangeValue);
        }

        /// <summary>
        /// 由于菜单点击之后发来的事件，需要个具体的处理
        /// </summary>
        public void MenuClick(string clickStr, string cmdStr, string firstCmdStr, string activeValue)
        {
            // Each non-empty part runs in this order: the click action, then the command, then the
            // first command with the active value appended.
            if (ToolServer.IsNotEmpty(clickStr))
                ProcessClickStr(clickStr, activeValue);
            if(ToolServer.IsNotEmpty(cmdStr))
                ProcessCmdStr(cmdStr, activeValue);
            if (ToolServer.IsNotEmpty(firstCmdStr))
                ProcessFirstCmdStr(firstCmdStr, activeValue);
        }

        /// <summary>
        /// 有些菜单点击之后会调用一些私有方法，比如Input Z有这种需求
        /// </summary>
        private void ProcessClickStr(string clickStr,string activeValue)
        {
            // A click name with no registered action is ignored.
            if (actionDic.ContainsKey(clickStr))
                actionDic[clickStr](activeValue);
        }

        protected virtual void ProcessCmdStr(string cmdStr,string activeValue)
        {
            DMDriver.ControlDevice(cmdStr);//会有变化的
        }

        protected virtual void ProcessFirstCmdStr(string firstCmdStr, string activeValue)
        {
            // The value is appended after a space, e.g. firstCmdStr "X" with activeValue "ON"
            // sends "X ON".
            DMDriver.ControlDevice(firstCmdStr+" "+activeValue);//会有变化的
        }

        /// <summary>
        /// 处理每个测量界面接到的消息，容易出错.因为要考虑单位的变化
        /// </summary>
        public virtual void ProcessMeasureValue(string readStr)
        {
            var value=ToolServer.ToFloat(readStr);
            //readStr有可能读取的是超界的字符串s,当然处理temp的时候，还要再考虑..做了一次防呆
            string MeasureStr = ToolServer.ToCustomValuWithoutUnite(value, showPanelData.UnitStr, "000.000 00");
            // Readings above 9E+08 in magnitude show the overload text, clear the unit and are not
            // broadcast. The unit comes back only with the next reading in range.
            if (Math.Abs(value) > 9E+08)
            {
                MeasureStr = GetOverLoadString();

                showPanelData.MeasureStr = MeasureStr;
                showPanelData.UnitStr = "";
                return;
            }

            string BasicUnit = showPanelData.BaseUnit;

            float convertVal;
            UnitLevel unitLevel;
            ToolServer.ToHumanizedValue(value, out convertVal, out unitLevel);
            // The prefix is the UnitLevel name, and it is left out at std.
            string unitPrefix = (unitLevel == UnitLevel.std ? "" : unitLevel.ToString());
            showPanelData.MeasureStr = convertVal.ToString("0.000000");
            showPanelData.UnitStr = string.Format("{0}{1}", unitPrefix, BasicUnit);
            // The broadcast carries the raw, unscaled value with StandUnit, not the prefixed
            // display unit.
            CommonCore.BroadCastReadValue(value,showPanelData.StandUnit);//附带当前单位标准，用于系统间的转化
        }

        /// <summary>
        /// 如果是overload，不同的界面有不同的显示
        /// </summary>
        /// <returns></returns>
        protected virtual string GetOverLoadString()
        {
            return "OverLoad";
        }

        //前四个和标题右边与基类有关
        void AddBaseAndChindAction()
        {
            // Subclass actions are added first. A subclass that also adds "OffValue" makes
            // Dictionary.Add throw here.
            AddAction();
            actionDic.Add("OffValue", OffValue);//matCmd
        }

        protected virtual void AddAction()
        {
        }

        protected virtual void InitShowPanelData()
        {

        }

        /// <summary>
        /// 是OFF状态，还是NULL状态
        /// </summary>
        /// <param name="value"></param>
        protected void OffValue(string value)
        {
            // Cont and Diode have no null state. The '?' in nullStateCmd becomes a space and 0 or
            // 1 is appended, e.g. "X?" becomes "X 1". The flags are set on the current panel, not
            // necessarily on this one. When switching on, the device null value is read after the
            // enable command is sent, since the meter takes the present reading as its null value.
            if (ItemName == "Cont" || ItemName == "Diode")
                return;
            string cmdStr = BaseUtilityData.mathCmdDic[ItemName]["nullStateCmd"].Replace("?", " ");
            if (value.ToLower() == "off")
            {
                MainWindow.curreneMeasurePanelData.showPanelData.State_null = Visibility.Hidden;
                MainWindow.showPanel.showNumberControl.Visibility = Visibility.Hidden;
                cmdStr += "0";
            }
            else
            {
                MainWindow.curreneMeasurePanelData.showPanelData.State_null = Visibility.Visible;
                MainWindow.showPanel.showNumberControl.Visibility = Visibility.Visible;
                cmdStr += "1";
            }
            DMDriver.ControlDevice(cmdStr);//不涉及到动态的变化
            if (cmdStr.EndsWith("1"))
                Unility_math.ReadDeviceNullValue();
        }

        #region 作废
        protected virtual void InitValueDic()
        {

        }

        /// <summary>
        /// 将菜单界面的数据设置到旧版的值里面
        /// </summary>
        /// <param name="listData"></param>
        protected virtual void SyncDataToDevice(MenuListData listData)
        {

        }
        #endregion
    }
}
