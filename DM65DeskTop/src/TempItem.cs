/*
 * Runs the temperature panel, which adds actions for the temperature unit and the probe type. A
 * unit change updates all three unit fields and sends a UNIT:TEMP command. A probe change only
 * rewrites the range text and sends nothing to the device.
 */
using System.Windows;
using System.Windows.Controls;


namespace DM65DeskTop
{
    public class TempItem : BaseMeasurePanelData
    {
        public TempItem(MenuListData data, string itemName)
            : base(data, itemName)
        {
        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "Temperature";
            // BindToPanel skips the Auto range step for the Temp item name, so this text survives
            // binding.
            showPanelData.RangeValue = "TEF IEC-751";//除非自动量程，这个是固定的
            showPanelData.BaseUnit = "℃";
            showPanelData.UnitStr = "℃";
            showPanelData.StandUnit = "℃";
            showPanelData.MeasureStr = "+Overload";
        }

        protected override void AddAction()
        {
            actionDic.Add("UnitChange", UnitChange);//matCmd
            actionDic.Add("ProbeChange", ProbeChange);    
        }

        /// <summary>
        /// 这个有点特殊，调用cmdstr,因为菜单和指令不是一一对应的...
        /// </summary>
        /// <param name="value"></param>
        void UnitChange(string value)
        {
            this.showPanelData.BaseUnit = value;
            this.showPanelData.UnitStr = value;
            this.showPanelData.StandUnit = value;
            string cmdStr= "UNIT:TEMP ";
            // Maps the shown symbol to the command letter, e.g. ℉ sends UNIT:TEMP F. Any unmatched
            // value sends C, even though the display fields already hold that value.
            string currentUnit = "C";
            if (value == "℃")
                currentUnit = "C";
            if (value == "℉")
                currentUnit = "F";
            if (value == "K")
                currentUnit = "K";
            DMDriver.ControlDevice(cmdStr+currentUnit);
        }

        void ProbeChange(string value)//在没有进入auto的情况下有效
        {
            // Both RTD types share one range text and both thermistor types share another. Any
            // other value leaves the range unchanged.
            if (value == "RTD 2w")
                showPanelData.RangeValue = "TEF IEC-751";
            if (value == "RTD 4w")
                showPanelData.RangeValue = "TEF IEC-751";            
            if (value == "Thermis2w")
                showPanelData.RangeValue = "Thermistor 5KΩ 4407";
            if (value == "Thermis4w")
                showPanelData.RangeValue = "Thermistor 5KΩ 4407";
        }
    }
}
