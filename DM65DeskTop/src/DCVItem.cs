/*
 * Runs the DC voltage panel, which adds menu actions for input impedance and for ratio mode.
 * Switching ratio on or off rewrites the display fields and broadcasts the new panel name. It then
 * sends the matching configure command to the device.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DM65DeskTop
{
    public class DCVItem : BaseMeasurePanelData
    {
        public DCVItem(MenuListData data, string itemName)
            : base(data, itemName)
        {

        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "DC Voltage";
            showPanelData.BaseUnit = "VDC";
            showPanelData.StandUnit = "V";
            showPanelData.UnitStr = "mVDC";
            showPanelData.MeasureStr = "000.0000";//有的是5位的
        }

        protected override void ProcessCmdStr(string cmdStr,string activeValue)
        {
            DMDriver.ControlDevice(cmdStr);//会有变化的
        }

        protected override void AddAction()
        {
            // The keys must equal the click strings the menus send, because ProcessClickStr looks
            // the action up by that string and passes the menu's active value.
            actionDic.Add("InputZ",Action_InputZ);//matCmd
            actionDic.Add("Ratio", Action_Ratio);//matCmd
        }

        void Action_InputZ(string value)//matCmd
        {
            string cmdStr = "VOLT:DC:IMPedance:AUTO";
            // Only "auto", in any letter case, turns automatic impedance on. Any other value sends
            // VOLT:DC:IMPedance:AUTO OFF.
            var activityStr = (value.ToLower() == "auto")?"ON":"OFF";
            DMDriver.ControlDevice(cmdStr+" "+activityStr);
        }

        void Action_Ratio(string value)//matCmd
        {
            string cmdStr;
            if (value.ToLower() == "on")
            {
                cmdStr = "CONFigure:VOLTage:DC:RATio";
                showPanelData.TitleName = "DC Voltage Ratio";
                // Ratio readings carry no unit, so after this ProcessMeasureValue builds UnitStr
                // from the magnitude prefix alone.
                showPanelData.BaseUnit = "";
                showPanelData.StandUnit = "";
                showPanelData.UnitStr = "";
                showPanelData.MeasureStr = "000.0000";
                CommonCore.BroadCastMeasurePanelChange("DCVRatio");
            }
            else
            {
                cmdStr = "CONFigure:VOLTage:DC";

                showPanelData.TitleName = "DC Voltage";
                showPanelData.BaseUnit = "VDC";
                showPanelData.StandUnit = "V";
                showPanelData.UnitStr = "mVDC";
                showPanelData.MeasureStr = "000.0000";//有的是5位的
                CommonCore.BroadCastMeasurePanelChange("DCV");
            }
            DMDriver.ControlDevice(cmdStr);         
        }

        /// <summary>
        /// Db设置，没有下发指令。。
        /// </summary>
        /// <param name="value"></param>
        public void DbOnOff(string value)
        {
            // Both branches send an empty command string, and a value other than exactly "On" or
            // "Off" sends nothing.
            if (value == "On")
                DMDriver.ControlDevice("");
            else if (value == "Off")
                DMDriver.ControlDevice("");
        }
    }
}
