/*
 * Runs the main window of a measuring instrument's front panel. Function and utility buttons pick
 * a measuring panel or an action, and a background loop reads values from the device and hands
 * them to the current panel. InitData builds one panel-data object per function from the loaded
 * menu settings and shares that dictionary through CommonCore. PressMeasurePanelClick binds the
 * chosen object to the static showPanel and sets curreneMeasurePanelData, which the read loop, the
 * range keys and the Shift indicator all use. A Shift toggle gives each dual-purpose button its
 * second meaning and is cleared after most presses. Window_Loaded connects, shows DCV and only
 * then starts the loop.
 */
using DM65DeskTop.UserDefineControls;
using KeySightAdapter;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace DM65DeskTop
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 存储主菜单相关的所有列表数据
        /// </summary>
        public static Dictionary<string, MenuListData> menuDataItemDic = new Dictionary<string, MenuListData>();
        /// <summary>
        /// 当前选中状态的量程选择菜单列表
        /// </summary>
        public static BaseMeasurePanelData curreneMeasurePanelData = null;

        /// <summary>
        /// Backing field for IsShift; it starts false and is flipped by the Shift button.
        /// </summary>
        private bool isShift;
        private bool IsShift
        {
            get => isShift;
            // The setter also shows or hides the shift indicator on the current panel's display
            // data, so it may only be assigned once a panel has been bound by BindPanelData.
            set
            {
                isShift = value;
                curreneMeasurePanelData.showPanelData.State_shift = isShift ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Set by PressMeasurePanelClick on the UI thread and cleared by the read loop on its own
        /// thread after the extra wait.
        /// </summary>
        private bool isPanelChanged;

        /// <summary>
        /// 存储CON DIODE 等功能属性操作数据
        /// </summary>
        private Dictionary<string, BaseMeasurePanelData> baseMeasurePanelDataDic = new Dictionary<string, BaseMeasurePanelData>();
        /// <summary>
        /// 主显示面板控件
        /// </summary>
        public static ShowPanel showPanel = null;

        /// <summary>
        /// 构造方法
        /// </summary>
        public MainWindow()
        {
            // showPanelControl exists only after InitializeComponent, so it is published to the
            // static showPanel here, before InitData or any binding uses it.
            InitializeComponent();
            showPanel = showPanelControl;//确定全局面板为当前主面板
            InitData();
            CommonCore.mainWindow = this;
        }
        /// <summary>
        /// 显示另外三块窗口
        /// </summary>
        private void ShowOtherWindow()
        {
            // A second Shift+Temp closes the windows the first one opened, so one set stays docked.
            foreach (Window oldWindow in new Window[] { CommonCore.gridTabelPanel, CommonCore.chartPanel, CommonCore.trendPanel })
            {
                if (oldWindow != null && oldWindow.IsVisible)
                    oldWindow.Close();
            }
            // Offsets come from this window's current Top, Left, Width and Height, the same
            // formulas that Window_LocationChanged reuses.
            var top = this.Top;
            var left = this.Left;
            // The table sits right of this window and the chart below it. Left 100 with Width 900
            // puts the table at Left 1000. Owner makes them close with this window.
            var gridTabelPanel = new GridTabelPanel()
            {
                Owner = this,
                Left = left + this.Width,
                Top = top
            };
            CommonCore.gridTabelPanel = gridTabelPanel;
            ChartWindow chartWindow = new ChartWindow()
            {
                Owner = this,
                Left = left,
                Top = top + this.Height
            };
            CommonCore.chartPanel = chartWindow;
            // The trend window goes right of the chart and under the table, clear of all three.
            ChartPanel trendPanel = new ChartPanel()
            {
                Owner = this,
                Left = left + this.Width,
                Top = top + this.Height
            };
            CommonCore.trendPanel = trendPanel;
            // All three references are already in CommonCore before any window appears, so
            // Window_LocationChanged can move them straight away.
            chartWindow.Show();
            gridTabelPanel.Show();
            trendPanel.Show();
        }
        /// <summary>
        /// 显示默认的DCV数据
        /// </summary>
        public void ShowDefaultpanel()
        {
            // DCV whatever Shift says, and a Shift the user has toggled stays on.
            bool shift = IsShift;
            // Selecting a panel clears IsShift, so the saved value is written back afterwards.
            PressMeasurePanelClick("DCV");
            IsShift = shift;
        }
        /// <summary>
        /// 开启后台线程进行读取数据操作
        /// </summary>
        /// <returns></returns>
        private async Task ReadMeasureValueInThread()
        {
            // Runs on a pool thread started by Window_Loaded until Window_Closed sets
            // GlobalState.SystemClose. Each pass checks that flag, reconnects if needed, waits,
            // and may read once.
            while (true)
            {
                if (GlobalState.SystemClose)
                {
                    return;
                }
                if (!DMDriver.IsDeviceConnect())
                {
                    // A failed connect retries every 5 seconds. After a reconnect, DCV is shown
                    // again through the Dispatcher because panel binding touches WPF controls.
                    var isSucc = await DMDriver.ConnectDevice();
                    if (!isSucc)
                    {
                        Thread.Sleep(5000);
                        continue;
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        ShowDefaultpanel();
                    });
                }
                // The base interval between reads is 1 s. A panel change adds 1.5 s, so the first
                // read in a new function comes about 2.5 s after the loop passes this point.
                Thread.Sleep(1000);
                if (isPanelChanged)
                {
                    Thread.Sleep(1500);
                    isPanelChanged = false;
                }
				// The loop reads only while the run state is not Stop and single mode is off.
				if (GlobalState.runStopState != RunStopState.Stop)
				{
                    if (!GlobalState.isSingle)
                    {
                        ReadMeasureValueOnce();
                    }
                }
            }
        }
        /// <summary>
        /// Performs one read. It returns without any effect when the device is disconnected or the
        /// read reports an error; otherwise the raw string goes to the current panel data. Invoke
        /// blocks the caller until processing ends, so the loop never queues readings.
        /// </summary>
        public void ReadMeasureValueOnce()
        {
            if (!DMDriver.IsDeviceConnect())
            {
                return;
            }
			var readData = DMDriver.Read();
			if (readData.HasError)
			{
				return;
			}
			var readStr = readData.StringValue;
			Action action = () =>
			{
				curreneMeasurePanelData.ProcessMeasureValue(readStr);
			};
			this.Dispatcher.Invoke(action);
		}
        /// <summary>
        /// Loads menu settings and creates one panel-data object per function, each with its own
        /// menu list and key. A key missing from the loaded menu data throws KeyNotFoundException,
        /// and running this twice would throw on the duplicate Add.
        /// </summary>
        private void InitData()
        {
            MenuSetting menuSetting = new MenuSetting();
            menuSetting.LoadMenuSetting();
            menuDataItemDic = menuSetting.menuDataListDic;
            baseMeasurePanelDataDic.Add("DCV", new DCVItem(menuDataItemDic["DCV"], "DCV"));
            baseMeasurePanelDataDic.Add("DCI", new DCIItem(menuDataItemDic["DCI"], "DCI"));
            baseMeasurePanelDataDic.Add("ACV", new ACVItem(menuDataItemDic["ACV"],"ACV"));
            baseMeasurePanelDataDic.Add("ACI", new ACIItem(menuDataItemDic["ACI"], "ACI"));
            baseMeasurePanelDataDic.Add("OHM2W", new ResItem(menuDataItemDic["OHM2W"], "OHM2W"));
            baseMeasurePanelDataDic.Add("OHM4W", new FResItem(menuDataItemDic["OHM4W"], "OHM4W"));
            baseMeasurePanelDataDic.Add("Freq", new FreqItem(menuDataItemDic["Freq"], "Freq"));
            baseMeasurePanelDataDic.Add("Cap", new CapItem(menuDataItemDic["Cap"], "Cap"));
            baseMeasurePanelDataDic.Add("Cont", new ContItem(menuDataItemDic["Cont"], "Cont"));
            baseMeasurePanelDataDic.Add("Diode", new DiodeItem(menuDataItemDic["Diode"], "Diode"));
            baseMeasurePanelDataDic.Add("Temp", new TempItem(menuDataItemDic["Temp"], "Temp"));
            // CommonCore gets this same dictionary instance, so both see the same objects.
            CommonCore.basePanelItemDic = baseMeasurePanelDataDic;
        }
        /// <summary>
        /// 设置ShowPanel目标数据
        /// </summary>
        /// <param name="panelData"></param>
        private void BindPanelData(BaseMeasurePanelData panelData)
        {
            // curreneMeasurePanelData is set before BindToPanel runs, so the new object is already
            // current while it binds.
            showPanel.Clear();
            curreneMeasurePanelData = panelData;
            curreneMeasurePanelData.BindToPanel();
        }
        /// <summary>
        /// 设置更目标菜单列表显示数据
        /// </summary>
        /// <param name="menuListData"></param>
        public void BindMenuListData(MenuListData menuListData)
        {
            // The old menu list is removed first so that only the new list's entries are shown.
            showPanel.ClearMenuList();
            showPanel.BindMenuListData(menuListData);
        }
        private void But_menu_1_Click(object sender, RoutedEventArgs e)
        {
            // Each of the six menu keys forwards to the matching menu button on the display,
            // whatever list is bound at the time.
            showPanel.menuButton1.OnMenuClick();
        }

        private void But_menu_2_Click(object sender, RoutedEventArgs e)
        {
            showPanel.menuButton2.OnMenuClick();
        }

        private void But_menu_3_Click(object sender, RoutedEventArgs e)
        {
            showPanel.menuButton3.OnMenuClick();
        }

        private void But_menu_4_Click(object sender, RoutedEventArgs e)
        {
            showPanel.menuButton4.OnMenuClick();
        }

        private void But_menu_5_Click(object sender, RoutedEventArgs e)
        {
            showPanel.menuButton5.OnMenuClick();
        }

        private void But_menu_6_Click(object sender, RoutedEventArgs e)
        {
            showPanel.menuButton6.OnMenuClick();
        }

        private void But_dcv_Click(object sender, RoutedEventArgs e)
        {
            string panelName = "DCV";
            // With Shift on, the DCV key selects DCI. The keys below pair ACV/ACI, OHM2W/OHM4W,
            // Freq/Cap and Cont/Diode the same way.
            if (IsShift)
            {
                panelName = "DCI";
            }
            PressMeasurePanelClick(panelName);
        }

        private void But_acv_Click(object sender, RoutedEventArgs e)
        {
            string panelName = "ACV";
            if (IsShift)
            {
                panelName = "ACI";
            }
            PressMeasurePanelClick(panelName);
        }

        private void But_o2w_Click(object sender, RoutedEventArgs e)
        {
            string panelName = "OHM2W";
            if (IsShift)
            {
                panelName = "OHM4W";
            }
            PressMeasurePanelClick(panelName);
        }

        private void But_freq_Click(object sender, RoutedEventArgs e)
        {
            string panelName = "Freq";
            if (IsShift)
            {
                panelName = "Cap";
            }
            PressMeasurePanelClick(panelName);
        }

        private void But_cont_Click(object sender, RoutedEventArgs e)
        {
            string panelName = "Cont";
            if (IsShift)
            {
                panelName = "Diode";
            }
            PressMeasurePanelClick(panelName);
        }

        private void But_temp_Click(object sender, RoutedEventArgs e)
        {
            string panelName = "Temp";
            if (IsShift)
            {
                // With Shift, Temp opens the table and chart windows instead of switching
                // function. Each press closes the earlier windows, creates new ones and replaces
                // the references in CommonCore.
                ShowOtherWindow();
                IsShift = false;
                return;
            }
            PressMeasurePanelClick(panelName);
        }

        private void PressMeasurePanelClick(string panelName)
        {
            // An unknown name leaves the current panel bound, but it still clears Shift, is
            // broadcast, flags the change and locks the window.
            if (baseMeasurePanelDataDic.ContainsKey(panelName))
            {
                var selectMeasurePanelData = baseMeasurePanelDataDic[panelName];
                BindPanelData(selectMeasurePanelData);
            }
            IsShift = false;
            //发送广播消息
            CommonCore.BroadCastMeasurePanelChange(panelName);
            // Makes the read loop wait an extra 1.5 s before its next read.
            isPanelChanged = true;
            // Disables the whole window for the default 3 seconds, so no other key can be pressed
            // during the switch.
            this.EnableWindowAfterTimes();
        }
        private void But_runstop_Click(object sender, RoutedEventArgs e)
        {
            BaseUtilityData data = null;
            // Without Shift this key toggles run/stop; with Shift it resets. Shift is cleared
            // before OnClick runs, so the action sees it off.
            if (!IsShift)
            {
                data = new Unility_runStop();
            }
            else
            {
                data = new Unility_reset();
            }
            IsShift = false;
            data.OnClick();
        }

        private void But_single_Click(object sender, RoutedEventArgs e)
        {
            BaseUtilityData data = null;
            // Without Shift this key starts single mode; with Shift it resets, like run/stop.
            if (!IsShift)
            {
                data = new Unility_single();
            }
            else
            {
                data = new Unility_reset();
            }
            IsShift = false;
            data.OnClick();
        }

        private void But_null_Click(object sender, RoutedEventArgs e)
        {
            // Without Shift this key applies null; with Shift it opens math.
            BaseUtilityData data = null;
            if (!IsShift)
            {
                data = new Unility_null();
            }
            else
            {
                data = new Unility_math();
            }
            IsShift = false;
            data.OnClick();
        }

        private void But_display_Click(object sender, RoutedEventArgs e)
        {
            // Display and Acquire only swap the menu list. The measuring panel and Shift stay as
            // they are.
            BindMenuListData(menuDataItemDic["Display"]);
        }

        private void But_acquire_Click(object sender, RoutedEventArgs e)
        {
            BindMenuListData(menuDataItemDic["Acquire"]);
        }

        private void But_shift_Click(object sender, RoutedEventArgs e)
        {
            IsShift = !IsShift;
        }

        private void But_add_Click(object sender, RoutedEventArgs e)
        {
            // The range keys act on the current function's menu list: add moves to the rear range,
            // subtract to the front, and Range to the default.
            curreneMeasurePanelData.menuListData.SelectRangeRear();
        }

        private void But_range_Click(object sender, RoutedEventArgs e)
        {
            curreneMeasurePanelData.menuListData.SelectRangeDefault();
        }

        private void But_subtract_Click(object sender, RoutedEventArgs e)
        {
            curreneMeasurePanelData.menuListData.SelectRangeFront();
        }

        private void But_up_Click(object sender, RoutedEventArgs e)
        {
            // Up and down change the digit being edited and then write the new value to the
            // device. Left and right only move the selection, so they write nothing. When
            // numberData is null, for example after ShowNumberControl.Clear, these keys do
            // nothing.
            var numberData = showPanel.showNumberControl.numberData;
            if (numberData != null)
            {
                numberData.ClickUp();
                Unility_math.WriteDeviceNullValue(numberData);
            }
        }

        private void But_down_Click(object sender, RoutedEventArgs e)
        {
            var numberData = showPanel.showNumberControl.numberData;
            if (numberData != null)
            {
                numberData.ClickDown();
                Unility_math.WriteDeviceNullValue(numberData);
            }
        }

        private void But_right_Click(object sender, RoutedEventArgs e)
        {
            var numberData = showPanel.showNumberControl.numberData;
            if (numberData != null)
            {
                numberData.ClickRight();
            }
        }

        private void But_left_Click(object sender, RoutedEventArgs e)
        {
            var numberData = showPanel.showNumberControl.numberData;
            if (numberData != null)
            {
                numberData.ClickLeft();
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Keeps the table, chart and trend windows docked at the same offsets used when they
            // were opened.
            if (CommonCore.gridTabelPanel != null)
            {
                CommonCore.gridTabelPanel.Left = this.Left + this.Width;
                CommonCore.gridTabelPanel.Top = this.Top;
            }
            if (CommonCore.chartPanel != null)
            {
                CommonCore.chartPanel.Left = this.Left;
                CommonCore.chartPanel.Top = this.Top + this.Height;
            }
            if (CommonCore.trendPanel != null)
            {
                CommonCore.trendPanel.Left = this.Left + this.Width;
                CommonCore.trendPanel.Top = this.Top + this.Height;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The read loop sees this flag at the top of its next pass. The 1 s sleep gives a pass
            // that is already running time to finish.
            GlobalState.SystemClose = true;
            Thread.Sleep(1000);
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window stays disabled during the first connection attempt. Its result is not
            // checked: DCV is shown and the loop is started either way, and the loop retries the
            // connection itself.
            this.IsEnabled = false;
            await DMDriver.ConnectDevice();
            this.IsEnabled = true;
            ShowDefaultpanel();
            //task read
             _ = Task.Run(async () =>
             {
                 await ReadMeasureValueInThread();
             });
        }
        /// <summary>
        /// 等待几秒后恢复event操作
        /// </summary>
        /// <param name="seconds"></param>
        public void EnableWindowAfterTimes(int seconds=3)
        {
            // Both the disable and the re-enable go through the Dispatcher, and the delay between
            // them runs off the UI thread. With seconds = 3 the delay is 3000 ms.
            Task.Run(async () =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    this.IsEnabled = false;
                });
                await Task.Delay(seconds*1000);
                this.Dispatcher.Invoke(() =>
                {
                    this.IsEnabled = true;
                });
            });
        }
    }
}
