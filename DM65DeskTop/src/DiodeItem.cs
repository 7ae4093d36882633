/*
 * Prepares the diode test panel in volts DC, with a fixed source-current range text and OPEN as
 * the first reading.
 */
namespace DM65DeskTop
{
    public class DiodeItem : BaseMeasurePanelData
    {
        public DiodeItem(MenuListData data, string itemName)
            : base(data, itemName)
        {

        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "DiodeItem";
            showPanelData.BaseUnit = "VDC";
            showPanelData.UnitStr = "VDC";
            showPanelData.StandUnit = "VDC";
            showPanelData.MeasureStr = "OPEN";
            showPanelData.RangeValue = "Source ~1mA";
        }

        protected override void AddAction()
        {
            
        }

        /// <summary>
        /// Overload readings show OPEN. For the item name Diode, BindToPanel skips Auto range and
        /// OffValue returns at once, so this range text stays.
        /// </summary>
        protected override string GetOverLoadString()
        {
            return "OPEN";
        }
    }
}
