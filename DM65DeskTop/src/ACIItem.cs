using System;
using System.Windows;
using System.Windows.Controls;



namespace DM65DeskTop
{
    public class ACIItem : BaseMeasurePanelData
    {
        string rangeStr_10A="Fixed 10A";
        string rangeStr_3A;
        string unit_3A;
        public ACIItem(MenuListData data, string itemName)
            : base(data,itemName)
        {

        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "AC Current";
            showPanelData.BaseUnit = "AAC";
            showPanelData.StandUnit = "A";
            showPanelData.UnitStr = "uAAC";
            showPanelData.MeasureStr = "000.000";
        }

        protected override void AddAction()
        {
            actionDic.Add("Terminals", Action_Terminals);//matCmd
        }

        void Action_Terminals(string value)//matCmd
        {
            // Going to 10A saves the current range text and unit so that "3A" can restore them; a
            // repeated "10A" keeps what was saved. "3A" restores them only from 10A, so before any
            // "10A" it leaves the range as it is.
            if (value == "10A")
            {
                if (showPanelData.RangeValue != rangeStr_10A)
                {
                    rangeStr_3A = showPanelData.RangeValue;
                    unit_3A = showPanelData.UnitStr;
                }
                this.showPanelData.RangeValue = rangeStr_10A;
                showPanelData.UnitStr = "AAC";
            }
            else if (value == "3A" && showPanelData.RangeValue == rangeStr_10A)
            {
                this.showPanelData.RangeValue=rangeStr_3A;
                showPanelData.UnitStr = unit_3A;
            }
            // The second word of the range text is broadcast, e.g. "Fixed 10A" gives "10A".
            string rangeStr = showPanelData.RangeValue.Split(new char[] { ' ' })[1];
            RangeChanged(rangeStr);
        }
    }
}
