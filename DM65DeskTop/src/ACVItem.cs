/*
 * Starts the AC voltage panel at mVAC, with AC voltage as title and VAC as base unit. It adds no
 * click actions beyond the base class's OffValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace DM65DeskTop
{
    public class ACVItem : BaseMeasurePanelData
    {
        public ACVItem(MenuListData data, string itemName)
            : base(data, itemName)
        {

        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "AC Voltage";
            showPanelData.BaseUnit = "VAC";
            showPanelData.StandUnit = "V";
            showPanelData.UnitStr = "mVAC";
            showPanelData.MeasureStr = "000.000";
        }

        /// <summary>
        /// 主要是做一些私有命令值的替换
        /// </summary>
        /// <param name="cmdStr"></param>
        /// <param name="activeValue"></param>
        protected override void ProcessCmdStr(string cmdStr, string activeValue)
        {
            // Sends the menu command as it is, and activeValue plays no part. The first-command
            // path in the base class is different, since it appends the value.
            DMDriver.ControlDevice(cmdStr);//会有变化的
        }

        protected override void AddAction()
        {
        }
    }
}
