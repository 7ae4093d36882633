namespace DM65DeskTop
{
    /// <summary>
    /// 电阻
    /// </summary>
    public class ResItem : BaseMeasurePanelData
    {
        public ResItem(MenuListData data, string itemName)
            : base(data, itemName)
        {
        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "2Wire Resistance";
            showPanelData.BaseUnit = "Ω";
            showPanelData.StandUnit = "Ω";
            showPanelData.UnitStr = "Ω";
            showPanelData.MeasureStr = "+000.0000";//有的是5位的
        }

        protected override void AddAction()
        {
        }

        /// <summary>
        /// Returns the same text as the base version.
        /// </summary>
        protected override string GetOverLoadString()
        {
            return "OverLoad";
        }
    }
}
