/*
 * Gives the capacitance panel farads as base and standard unit, nF as the first shown unit and a
 * five-decimal placeholder. Readings, ranges and menus are handled by BaseMeasurePanelData.
 */
using System.Windows;
using System.Windows.Controls;

namespace DM65DeskTop
{
    /// <summary>
    /// 电容
    /// </summary>
    public class CapItem : BaseMeasurePanelData
    {
        public CapItem(MenuListData data, string itemName)
            : base(data, itemName)
        {
        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "Capacitance";
            showPanelData.BaseUnit = "F";
            showPanelData.StandUnit = "F";
            showPanelData.UnitStr = "nF";
            showPanelData.MeasureStr = "0.00000";//有的是5位的
        }

        protected override void AddAction()
        {
        }
    }
}
