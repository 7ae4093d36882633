/*
 * Implements the actions behind the utility menu keys of a multimeter panel, each as a
 * BaseUtilityData subclass whose OnClick the menu calls. The math and null actions look up SCPI
 * query strings in the shared mathCmdDic by the current panel's ItemName and send them through
 * DMDriver. A query becomes a setting by replacing its '?' with a space and appending a value.
 * Reset, single and run/stop send their commands and then bring panels, menu keys and the global
 * run state into line. Every action reads MainWindow.curreneMeasurePanelData or other shared
 * statics at call time, so it acts on whichever panel is current.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;


//utility => 工具功能菜单
namespace DM65DeskTop
{
    /// <summary>
    /// Base of all utility actions: OnClick does nothing unless overridden. mathCmdDic maps each
    /// measurement item name to its null state query, its null value query and a label text. An
    /// item name not in the table, such as Cont or Diode, makes the indexer throw
    /// KeyNotFoundException, so callers must rule those names out first.
    /// </summary>
    public class BaseUtilityData
    {
        /// <summary>
        /// Not a copy: every instance reads the one static MainWindow.menuDataItemDic, so a change
        /// there is seen by all actions at once.
        /// </summary>
        public Dictionary<string, MenuListData> menuListDic { get { return MainWindow.menuDataItemDic; } }
        public virtual void OnClick()
        {

        }

        /// <summary>
        /// 控制设备指令表
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> mathCmdDic = new Dictionary<string, Dictionary<string, string>>
        {
           //查询当前NULL值则加“?”，设定NULL值打开则为“1”，扰设定NULL值关就为“0”
           {"DCV",new Dictionary<string, string>{{ "nullStateCmd","VOLT:DC:NULL:STAT?"},{ "nullValueCmd" ,"VOLT:DC:NULL:VALue?"},{ "label2_1", "DCV Null" }}
           },
           
           {"DCI",new Dictionary<string, string>{{ "nullStateCmd","CURR:DC:NULL:STAT?"},{ "nullValueCmd" ,"CURR:DC:NULL:VALue?"},{ "label2_1", "DCI Null" }}
           },

            {"ACV",new Dictionary<string, string>{{ "nullStateCmd","VOLT:AC:NULL:STAT?"},{ "nullValueCmd" ,"VOLT:AC:NULL:VALue?"},{ "label2_1", "ACV Null" }}
           },
          
           {"ACI",new Dictionary<string, string>{{ "nullStateCmd","CURR:AC:NULL:STAT?"},{ "nullValueCmd" ,"CURR:AC:NULL:VALue?"},{ "label2_1", "ACI Null" }}
           },

           {"OHM2W",new Dictionary<string, string>{{ "nullStateCmd","Res:NULL:STAT?"},{ "nullValueCmd" ,"Res:NULL:VALue?"},{ "label2_1", "Ohms Null" }}
           },

           {"OHM4W",new Dictionary<string, string>{{ "nullStateCmd","FRes:NULL:STAT?"},{ "nullValueCmd" ,"FRes:NULL:VALue?"},{ "label2_1", "Ohms Null" }}
           },
           {"Freq",new Dictionary<string, string>{{ "nullStateCmd","FReq:NULL:STAT?"},{ "nullValueCmd" ,"FReq:NULL:value?"},{ "label2_1", "Freq Null" }}
           },

            {"Cap",new Dictionary<string, string>{{ "nullStateCmd","Cap:NULL:State?"},{ "nullValueCmd" ,"Cap:NULL:value?"},{ "label2_1", "Cap Null"}}
           },

            {"Temp",new Dictionary<string, string>{{ "nullStateCmd","Temp:NULL:State?"},{ "nullValueCmd" ,"Temp:NULL:value?"},{ "label2_1", "Temp Null"}}
           }
        };
        
    }


    /// <summary>
    /// Menu list for a panel's math menu; it adds per-list state to MenuListData but no behaviour
    /// of its own.
    /// </summary>
    public class MathMenuListData : MenuListData
    {
        public bool IsBind;//绑定了测量项目,从远程读取,防止在菜单中因模式问题重复从远程读取
        public OffOrValue offOrValue;//判断远程关闭null时读取到的NULL值会是1e-37
        /// <summary>
        /// PC当前保存的测量测量值(基于当前档位的测量值)
        /// </summary>
        public float CurrentValue;

        /// <summary>
        /// Only the node is passed on, so ParentMenuListData stays null for a math list.
        /// </summary>
        public MathMenuListData(System.Xml.XmlNode xmlNode) : base(xmlNode) { }
    }
    /// <summary>
    /// 计算功能菜单(Math)
    /// </summary>
    public class Unility_math : BaseUtilityData
    {
        /// <summary>
        /// Does nothing when the current panel has no math menu. The value is read before the
        /// state, so the number control already holds the device's null value when ReadNullState
        /// shows it.
        /// </summary>
        public override void OnClick() 
        {
            MenuListData curMenuListData = MainWindow.curreneMeasurePanelData.mathMenuListData;
            if (curMenuListData == null)
            {
                return;
            }
            CommonCore.mainWindow.BindMenuListData(curMenuListData);
            ReadDeviceNullValue();
            ReadNullState();
        }


        /// <summary>
        /// 读取NULL测量值（远程）
        /// </summary>
        public static void ReadDeviceNullValue()
        {
            // Assumes the current panel has a math menu whose first button is the null key; a
            // missing menu throws NullReferenceException. For ItemName "DCV" the query sent is
            // "VOLT:DC:NULL:VALue?".
            BaseMeasurePanelData curMeasurePanelData = MainWindow.curreneMeasurePanelData;
            string itemName = curMeasurePanelData.ItemName;//DCV
            MenuButtonData nullMenuButtonData = curMeasurePanelData.mathMenuListData.menuButtonDataList[0];//null菜单数据项

            KeySightAdapter.BaseReturnData returnData = DMDriver.ReadDevice(mathCmdDic[itemName]["nullValueCmd"]);
            // On a failed read the key and number control keep their previous values.
            if (returnData.HasError)//如果有错时直接返回
            {
                return;
            }
            string valueStr = returnData.StringValue;
            // float.Parse, like the double.Parse below, throws on a non-numeric reply. The value is
            // read as a double, so +1.229000000E-02 shows as 0.01229.
            nullMenuButtonData.setDefaultValue = float.Parse(valueStr).ToString();
            nullMenuButtonData.numberControlData.SetDeviceValue(double.Parse(valueStr, NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sends the null value edited with the arrow keys, when numberData is the current panel's
        /// null entry: "VOLT:DC:NULL:VALue?" becomes "VOLT:DC:NULL:VALue 2.4".
        /// </summary>
        public static void WriteDeviceNullValue(ShowNumberControlData numberData)
        {
            BaseMeasurePanelData curMeasurePanelData = MainWindow.curreneMeasurePanelData;
            MenuListData mathMenuListData = curMeasurePanelData.mathMenuListData;
            // The reference check keeps edits of any other number control from being written as a
            // null value. A panel without a math menu sends nothing.
            if (mathMenuListData == null || mathMenuListData.menuButtonDataList[0].numberControlData != numberData)
            {
                return;
            }
            string cmdStr = mathCmdDic[curMeasurePanelData.ItemName]["nullValueCmd"].Replace("?", " ");
            DMDriver.ControlDevice(cmdStr + numberData.ToStringValue());
        }


        /// <summary>
        /// Queries whether null is on for the current item and makes the null key and its number
        /// control match the reply. It needs the same math menu as ReadDeviceNullValue.
        /// </summary>
        public static void ReadNullState()
        {
            BaseMeasurePanelData curMeasurePanelData = MainWindow.curreneMeasurePanelData;
            string itemName = curMeasurePanelData.ItemName;//DCV
            MenuButtonData nullMenuButtonData = curMeasurePanelData.mathMenuListData.menuButtonDataList[0];//null菜单数据项
            KeySightAdapter.BaseReturnData returnData = DMDriver.ReadDevice(mathCmdDic[itemName]["nullStateCmd"]);
            if (returnData.HasError)//如果有错时直接返回
            {
                return;
            }
            // Only the exact reply "1" counts as on. Any other text is treated as off. The click
            // toggles the key, so it is made only when the key is on Off.
            if (returnData.StringValue == "1")
            {
                // IsShow is set before the click or ShowToControl, so the number control is
                // visible when the key shows On.
                nullMenuButtonData.numberControlData.IsShow = true;
                if (nullMenuButtonData.ActiveValue.ToLower() == "off")
                    MainWindow.showPanel.menuButton1.OnMenuClick();
                else
                    nullMenuButtonData.numberControlData.ShowToControl();
            }
            else
            {
                // Off: the number control is hidden and the key moves to its left choice through
                // ActiveLeft.
                nullMenuButtonData.numberControlData.IsShow = false;
                nullMenuButtonData.ActiveLeft();
            }
        }
    }
    /// <summary>
    /// 设备复位
    /// </summary>
    public class Unility_reset : BaseUtilityData
    {
        /// <summary>
        /// Panel state is cleared only after *RST has been sent, and ShowDefaultPanel runs last,
        /// after the panel data and keys are reset.
        /// </summary>
        public override void OnClick()
        {
            DMDriver.ControlDevice("*RST");//设备复位
            // *RST turns null off in every function and sets the display and trigger source back
            // to their defaults, so the panels and keys follow.
            foreach (var panelData in CommonCore.basePanelItemDic.Values)
            {
                panelData.showPanelData.Clear();
            }
            // The indexer throws KeyNotFoundException if the menu dictionary has no "Display" or
            // "Acquire" entry.
            menuListDic["Display"].menuButtonDataList.ForEach(o => o.ReLoad());
            menuListDic["Acquire"].menuButtonDataList.ForEach(o => o.ReLoad());
            ShowDefaultPanel();
        }

        private void ShowDefaultPanel()
        {
            // With no main window the reset still reaches the device and the data; only the panel
            // switch is skipped.
            if (CommonCore.mainWindow != null)
            {
                CommonCore.mainWindow.ShowDefaultpanel();
            }
        }

    }

    public class Unility_null : BaseUtilityData
    {
        /// <summary>
        /// Toggles null for the current item: it flips the panel's null indicator first, then
        /// either sends the matching state command or clicks the null key.
        /// </summary>
        public override void OnClick()
        {
            BaseMeasurePanelData curBaseMeasurePanelData = MainWindow.curreneMeasurePanelData;
            ShowPanelData tempShowPanelData = curBaseMeasurePanelData.showPanelData;
            string itemName = curBaseMeasurePanelData.ItemName;//DCV

            if(itemName == "Cont" || itemName == "Diode")//连续性和Diode界面没有空值 2015-5-21
            {
                return;
            }
    
            // Example for DCV: "VOLT:DC:NULL:STAT?" becomes "VOLT:DC:NULL:STAT ", and after the
            // branch below "VOLT:DC:NULL:STAT  1", with two spaces before the value.
            string tempCmd = BaseUtilityData.mathCmdDic[itemName]["nullStateCmd"].Replace("?", " ");//测量项转成设备"测量项"不含问号的控制命令,
            // The indicator is flipped from its own state, not from a device reply, so the command
            // sent is the opposite of what the panel showed.
            if (tempShowPanelData.State_null == System.Windows.Visibility.Visible)
            {
                tempShowPanelData.State_null = System.Windows.Visibility.Hidden;
                tempCmd += " 0";
            }
            else
            {
                tempShowPanelData.State_null = System.Windows.Visibility.Visible;
                tempCmd += " 1";
            }
            // When the null key sits in menuButton1, OnMenuClick is called instead and tempCmd is
            // not sent.
            if(curBaseMeasurePanelData.mathMenuListData.menuButtonDataList[0] == MainWindow.showPanel.menuButton1.buttonData)//是否当前菜单项 ，当前菜单项通过输出到showPanel的control无效
            {
                MainWindow.showPanel.menuButton1.OnMenuClick();
            }
            else
            {
                DMDriver.ControlDevice(tempCmd);
            }

        }
    }

    public class Unility_single : BaseUtilityData
    {
        /// <summary>
        /// isSingle is set before the command and the one reading, so a later Run/Stop click treats
        /// the meter as stopped.
        /// </summary>
        public override void OnClick()
        {
            GlobalState.isSingle = true;
            DMDriver.ControlDevice("");
            PerSingle();
        }

        private void PerSingle()
        {
            // The indicator shows Run only while ReadMeasureValueOnce runs and then switches to
            // Stop with "Single Stopped"; GlobalState.runStopState itself is left unchanged.
            CommonCore.mainWindow.showPanelControl.SetRunStop(RunStopState.Run, "Auto Trigger");
            ReadMeasureValueOnce();
            CommonCore.mainWindow.showPanelControl.SetRunStop(RunStopState.Stop, "Single Stopped");
        }
        private void ReadMeasureValueOnce()
        {
            CommonCore.mainWindow.ReadMeasureValueOnce();
        }
    }

    public class Unility_runStop : BaseUtilityData
    {
        /// <summary>
        /// Switches between running and stopped, updating the indicator and GlobalState before the
        /// command is sent.
        /// </summary>
        public override void OnClick()
        {
            string controlCmd;
            // Single mode counts as stopped, so a click after Single always goes to Run, and
            // SetStateRun clears isSingle.
            if(GlobalState.runStopState == RunStopState.Stop || GlobalState.isSingle)
            {
                controlCmd = "";
                SetStateRun();
            }
            else
            {
                controlCmd = "";
                SetStateStop();
            }
            DMDriver.ControlDevice(controlCmd);
        }

        void SetStateRun()
        {
            CommonCore.mainWindow.showPanelControl.SetRunStop(RunStopState.Run,"Auto Trigger");
            GlobalState.runStopState = RunStopState.Run;
            GlobalState.isSingle = false;


        }
        /// <summary>
        /// isSingle is already false whenever this runs, because the first branch takes every click
        /// made in single mode.
        /// </summary>
        void SetStateStop()
        {
            CommonCore.mainWindow.showPanelControl.SetRunStop(RunStopState.Stop, "Stopped");
            GlobalState.runStopState = RunStopState.Stop;
        }
    }


}
