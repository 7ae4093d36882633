/*
 * Prepares the continuity panel with a fixed source-current range text and OPEN as the first
 * reading.
 */
namespace DM65DeskTop
{
    public class ContItem : BaseMeasurePanelData
    {
        public ContItem(MenuListData data, string itemName)
            : base(data,itemName)
        {

        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "Continuity";
            showPanelData.BaseUnit = "Ω";
            showPanelData.UnitStr = "Ω";
            showPanelData.StandUnit = "Ω";
            showPanelData.MeasureStr = "OPEN";
            showPanelData.RangeValue="Source ~1mA";
        }

        protected override void AddAction()
        {
            
        }

        /// <summary>
        /// ProcessMeasureValue shows this text in place of OverLoad when a reading exceeds 9E+08 in
        /// magnitude, and it clears the unit.
        /// </summary>
        protected override string GetOverLoadString()
        {
            return "OPEN";
        }
    }
}
