/*
 * Runs the frequency panel, which switches between frequency and period readings and sets the
 * period timeout mode. A FreqPeri click sends the configure command first. It then rewrites the
 * title and units and broadcasts the new panel name.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DM65DeskTop
{
    public class FreqItem : BaseMeasurePanelData
    {
        public FreqItem(MenuListData data,string itemName)
            : base(data,itemName)
        {

        }

        protected override void InitShowPanelData()
        {
            showPanelData.TitleName = "Frequency";
            showPanelData.BaseUnit = "Hz";
            showPanelData.StandUnit = "Hz";
            showPanelData.UnitStr = "Hz";
            showPanelData.MeasureStr = "000.000";//有的是5位的
        }

        protected override void AddAction()
        {
            actionDic.Add("FreqPeri",FreqPeri);
            actionDic.Add("TimeOut", TimeOut);
        }

        void TimeOut(string value)
        {
            // Any value other than "auto", in any letter case, turns the automatic timeout off.
            if (value.ToLower() == "auto")
                DMDriver.ControlDevice("PERiod:TIM:AUTO ON");
            else
                DMDriver.ControlDevice("PERiod:TIM:AUTO OFF");
        }

        void FreqPeri(string value)
        {
            //默认是Freq
            string cmdStr = "CONF:Period";
            // Period is the fallback, so any value except "freq" configures period. For example,
            // both "Period" and an unrecognised value send CONF:Period.
            if (value.ToLower() == "freq")
                cmdStr = "CONF:Freq";//定制的假指令
            DMDriver.ControlDevice(cmdStr);
            
            // The display changes only for "freq" or "period". Any other value has already sent
            // CONF:Period, but it leaves the title and units as they were.
            if (value.ToLower() == "freq")
            {
                showPanelData.TitleName = "Frequency";
                showPanelData.BaseUnit = "Hz";
                showPanelData.StandUnit = "Hz";
                showPanelData.UnitStr = "Hz";
                showPanelData.MeasureStr = "000.000";//有的是5位的
                CommonCore.BroadCastMeasurePanelChange("Freq");               
                
            }
            else if (value.ToLower() == "period")
            {

                showPanelData.TitleName = "Period";
                showPanelData.BaseUnit = "s";
                showPanelData.StandUnit = "s";
                showPanelData.UnitStr = "s";
                showPanelData.MeasureStr = "000.000";//有的是5位的
                CommonCore.BroadCastMeasurePanelChange("Period");               
            }
        }
    }
}
