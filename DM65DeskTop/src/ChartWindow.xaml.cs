using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DM65DeskTop
{
    /// <summary>
    /// ChartWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChartWindow : Window
    {
        #region 字段
        /// <summary>
        /// Raw readings in standard units. Because trimming happens once Count reaches maxDataNum,
        /// at most 99 readings are kept.
        /// </summary>
        List<float> dataList = new List<float>();
        int maxDataNum = 100;
        string objectName = MainWindow.curreneMeasurePanelData.ItemName;
        MeasureMode measureMode;

        UserDefineControls.ChartType chartType;
        string standUnit;
        UnitLevel unitLevel;
        /// <summary>
        /// The column bins' own level, so the line points and the bins never share one.
        /// </summary>
        UnitLevel columnUnitLevel;


        float rangeMaxValue;
        float rangeMinValue;

        float columnNum = 5;


        BarChartDataHelp barChartDataHelp = new BarChartDataHelp();

        #region 图表样式
        List<string> rangeChangeNeedBroadCastList = new List<string>() { "DCV", "DCI", "ACV", "ACI", "OHM2W", "OHM4W", "Cap" };
        List<UserDefineControls.DataModel> lineChartDataList = new List<UserDefineControls.DataModel>();
        List<UserDefineControls.DataModel> lineChartTitleLisy = new List<UserDefineControls.DataModel>();

        List<UserDefineControls.DataModel> barChartTitleList = new List<UserDefineControls.DataModel>();
        List<UserDefineControls.DataModel> barChartDataList = new List<UserDefineControls.DataModel>();

        #endregion
        #endregion

        #region 生命周期
        public ChartWindow()
        {
            this.InitializeComponent();
            InitChart();
            // These are static events on CommonCore, so every reading and panel change broadcast
            // anywhere in the program reaches this window.
            CommonCore.onReadValue += CommonCore_onReadValue;
            CommonCore.MeasurePanelChanged += CommonCore_MeasurePanelChanged;
        }

        /// <summary>
        /// 显示标题
        /// </summary>
        void ShowTitle()
        {
            // The level of the chart on screen, left out at std: objectName "DCV" with level m and
            // standUnit "V" gives "DCV (mV)", and with std "DCV (V)". The typed max and min share
            // the unit.
            var level = chartType == UserDefineControls.ChartType.LineChart ? unitLevel : columnUnitLevel;
            var unit = string.Format("{0}{1}", level == UnitLevel.std ? "" : level.ToString(), standUnit);
            titleLabel.Text = string.Format("{0} ({1})", objectName, unit);
            manualUnitControl.Content = unit;
        }

        /// <summary>
        /// 测量面板变化了
        /// </summary>
        /// <param name="objectName"></param>
        private void CommonCore_MeasurePanelChanged(string objectName)
        {
            // A new function measures a different quantity, so the kept readings, line points, titles
            // and their range are dropped. The prefixes go back to std and the range to Auto.
            dataList.Clear();
            lineChartDataList.Clear();
            barChartTitleList.Clear();
            barChartDataHelp = new BarChartDataHelp();
            columnUnitLevel = UnitLevel.std;
            myChart.Clear();
            rangeMaxValue = 0;
            rangeMinValue = 0;
            standUnit = "";


            this.objectName = objectName;
            unitLevel = UnitLevel.std;
            measureType_Auto.IsChecked = true;
            ShowTitle();
        }

        /// <summary>
        /// 读到一个值
        /// </summary>
        /// <param name="standardValue">标准单位下的值</param>
        private void CommonCore_onReadValue(float standardValue, string standardUnit)
        {
            standUnit = standardUnit;

            dataList.Add(standardValue);
            // Adding first and then trimming at Count >= 100 keeps the list one short of
            // maxDataNum.
            if (dataList.Count >= maxDataNum)
            {
                dataList.RemoveAt(0);
            }
            // Only the chart type on screen is fed; the other one receives nothing while it is
            // hidden.
            if (chartType == UserDefineControls.ChartType.LineChart)
            {
                DrawLineChart(standardValue);
            }
            else if (chartType == UserDefineControls.ChartType.ColumnChart)
            {
                DrawColumnChart(standardValue);
            }
            ShowTitle();
        }

        /// <summary>
        /// 画折线图
        /// </summary>
        /// <param name="standardValue"></param>
        void DrawLineChart(float standardValue)
        {
            // The prefix comes from the largest kept reading, so one large value sets the scale
            // for the whole line.
            var levelMaxValue = dataList.Max();
            UnitLevel newUnit = unitLevel;
            levelMaxValue.ToHumanizedValue(out levelMaxValue, out newUnit);

            // ToCustomValue expects a standard-unit input. Example: 0.0123 V with level m gives
            // 12.3.
            var levelNewValue = standardValue.ToCustomValue(newUnit);
            // The kept points are in the old level, so they are moved to the new one before the new
            // point is added.
            if (unitLevel != newUnit)
            {
                var oldUnitLevel = unitLevel;
                unitLevel = newUnit;

                for (int i = 0; i < lineChartDataList.Count; i++)
                {
                    lineChartDataList[i].Value = ((float)lineChartDataList[i].Value).ToAssignLevelValue(oldUnitLevel, newUnit);
                }
            }
            if (lineChartDataList.Count >= maxDataNum)
            {
                for (int i = lineChartDataList.Count - 1, j = 0; j < i; j++)
                {
                    lineChartDataList[j].Value = lineChartDataList[j + 1].Value;
                }
                lineChartDataList[lineChartDataList.Count - 1].Value = levelNewValue;
            }
            else
            {
                var laseDataModel = new UserDefineControls.DataModel();
                // The name is the point's index, so x labels are sample positions, not times.
                laseDataModel.Name = lineChartDataList.Count.ToString();
                laseDataModel.Value = levelNewValue;
                lineChartDataList.Add(laseDataModel);
            }

            var newRangeMaxValue = rangeMaxValue;
            var newRangeMinValue = rangeMinValue;
            // In Auto the y range follows the displayed points, or 0 to 1 when there are none, and
            // equal points get 1 above and below them. In Manual the typed values stay.
            if (measureMode == MeasureMode.Auto)
            {
                newRangeMaxValue = lineChartDataList.Any() ? (float)lineChartDataList.Max(o => o.Value) : 1;
                newRangeMinValue = lineChartDataList.Any() ? (float)lineChartDataList.Min(o => o.Value) : 0;
                if (newRangeMaxValue == newRangeMinValue)
                {
                    newRangeMaxValue += 1;
                    newRangeMinValue -= 1;
                }
            }
            // Exact float comparison. Titles are rebuilt only when an end of the range actually
            // moves. An Auto range is never 0 to 0, so the first reading after a function change,
            // which forgets the range, always builds them.
            if (newRangeMaxValue != rangeMaxValue || newRangeMinValue != rangeMinValue)
            {
                rangeMaxValue = newRangeMaxValue;
                rangeMinValue = newRangeMinValue;
                DrawYTitle();
            }
            myChart.AxisX.Datas = this.lineChartDataList;
            myChart.RefreshXData();
        }

        /// <summary>
        /// 画y轴标题
        /// </summary>
        void DrawYTitle()
        {
            if (chartType == UserDefineControls.ChartType.LineChart)
            {
                lineChartTitleLisy.Clear();
                // Eleven titles give ten equal steps. Example: range 0 to 5 gives a step of 0.5
                // and labels "0.00", "0.50" up to "5.00".
                var singleCount = 11;
                var averageHeigh = (rangeMaxValue - rangeMinValue) / (singleCount - 1);
                for (int i = 0; i < singleCount; i++)
                {
                    var dataModel = new UserDefineControls.DataModel();
                    var titleValue = averageHeigh * i + rangeMinValue;
                    dataModel.Name = titleValue.ToString("0.00");
                    dataModel.Value = titleValue;
                    lineChartTitleLisy.Add(dataModel);
                }

                myChart.AxisY.Titles = this.lineChartTitleLisy;
                myChart.RefreshYData();
            }
            else if (chartType == UserDefineControls.ChartType.ColumnChart)
            {
                // The column chart's y axis is a fixed 0% to 100% in 10% steps, matching the
                // percent values from BarChartData.ToDataModel.
                barChartTitleList.Clear();
                var singleCount = 11;
                var singleValue = 10;
                for (int i = 0; i < singleCount; i++)
                {
                    var dataModel = new UserDefineControls.DataModel();
                    var titleValue = singleValue * i;
                    dataModel.Name = string.Format("{0}%", titleValue);
                    dataModel.Value = titleValue;
                    barChartTitleList.Add(dataModel);
                }
                myChart.AxisY.Titles = barChartTitleList;
                myChart.RefreshYData();
            }
        }

        void DrawColumnChart(float standardValue)
        {
            var oldUnitLevel = columnUnitLevel;
            float newValue;
            // The out parameter overwrites oldUnitLevel, which ends up holding this reading's own
            // prefix. newValue holds the reading in that prefix.
            standardValue.ToHumanizedValue(out newValue, out oldUnitLevel);

            // Titles are built lazily, because a panel change clears them.
            if (barChartTitleList.Count == 0)
            {
                DrawYTitle();
            }
            // The first reading into empty bins sets the level. After that this is an enum order
            // comparison: only when the reading's prefix ranks above the current one are the
            // stored bins converted and the level raised. Otherwise the reading is scaled to the
            // current level, so all bins share one unit.
            if (measureMode == MeasureMode.Auto && barChartDataHelp.BarChartDataList.Count == 0)
            {
                columnUnitLevel = oldUnitLevel;
            }
            else if (columnUnitLevel < oldUnitLevel)
            {
                barChartDataHelp.ToNewUnitLevel(columnUnitLevel, oldUnitLevel);
                columnUnitLevel = oldUnitLevel;
            }
            else
            {
                newValue = standardValue.ToCustomValue(columnUnitLevel);
            }

            if (measureMode == MeasureMode.Auto)
            {
                AutoDrawColumnChart(newValue);
            }
            else
            {
                ManualDrawColumnChart(newValue);
            }
        }
        void AutoDrawColumnChart(float newValue)
        {
            barChartDataHelp.AddData(newValue);
            var chartDataModelList = barChartDataHelp.GetDataModelList();

            myChart.AxisX.Datas = chartDataModelList;
            myChart.RefreshXData();
        }
        /// <summary>
        /// Splits the typed range into columnNum equal bars and shows the share of the kept
        /// readings, in the column level, that falls in each; a reading on a shared edge
        /// counts in the lower bar, as in the automatic chart.
        /// </summary>
        void ManualDrawColumnChart(float newValue)
        {
            var barList = new List<BarChartData>();
            var barWidth = (rangeMaxValue - rangeMinValue) / columnNum;
            for (int i = 0; i < columnNum; i++)
            {
                barList.Add(new BarChartData()
                {
                    minRange = rangeMinValue + barWidth * i,
                    maxRange = rangeMinValue + barWidth * (i + 1)
                });
            }
            foreach (var levelValue in dataList.Select(o => o.ToCustomValue(columnUnitLevel)))
            {
                var bar = barList.FirstOrDefault(o => o.ContainsThisValue(levelValue));
                if (bar != null)
                {
                    bar.count++;
                }
            }

            myChart.AxisX.Datas = barList.Select(o => o.ToDataModel(dataList.Count)).ToList();
            myChart.RefreshXData();
        }
        #endregion

        /// <summary>
        /// 初始化图表
        /// </summary>
        void InitChart()
        {
            myChart.Clear();
            // Starts as a line chart in Auto, matching the radio buttons checked in the XAML.
            chartType = UserDefineControls.ChartType.LineChart;

            measureMode = MeasureMode.Auto;
        }


        #region 界面事件
        /// <summary>
        /// Mode 自动
        /// </summary>
        private void MeasureType_Auto_Checked(object sender, RoutedEventArgs e)
        {
            // Reached through the button, which the chart-type handlers and a function change
            // check; nothing is redone when the mode is already Auto.
            if (measureMode == MeasureMode.Auto)
            {
                return;
            }
            measureMode = MeasureMode.Auto;
            chartRangePar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Mode 手动
        /// </summary>
        private void MeasureType_Manual_Checked(object sender, RoutedEventArgs e)
        {
            if (measureMode == MeasureMode.Manual)
            {
                return;
            }

            measureMode = MeasureMode.Manual;
            chartRangePar.Visibility = Visibility.Visible;

            // The manual fields start from the range currently shown.
            this.maxManualControl.Text = this.rangeMaxValue.ToString();
            this.minManualControl.Text = this.rangeMinValue.ToString();

            // The bar count field only applies to the column chart.
            if (chartType == UserDefineControls.ChartType.LineChart)
            {
                columnChartPar.Visibility = Visibility.Hidden;
            }
            else
            {
                columnChartPar.Visibility = Visibility.Visible;
                columnCountCOntrol.Text = this.columnNum.ToString();
            }
        }

        /// <summary>
        /// 折线图
        /// </summary>
        private void Chart_line_Checked(object sender, RoutedEventArgs e)
        {
            if (chartType == UserDefineControls.ChartType.LineChart)
            {
                return;
            }

            chartType = UserDefineControls.ChartType.LineChart;
            myChart.chartType = UserDefineControls.ChartType.LineChart;
            // Switching chart type always returns the range to Auto, through the Auto button so
            // that the buttons follow; the line's titles replace the column chart's at once.
            measureType_Auto.IsChecked = true;
            DrawYTitle();
        }

        /// <summary>
        /// 柱状图
        /// </summary>
        private void Chart_colunm_Checked(object sender, RoutedEventArgs e)
        {
            if (chartType == UserDefineControls.ChartType.ColumnChart)
            {
                return;
            }

            chartType = UserDefineControls.ChartType.ColumnChart;
            myChart.chartType = UserDefineControls.ChartType.ColumnChart;
            measureType_Auto.IsChecked = true;
            // The column chart needs its fixed percent titles right away.
            DrawYTitle();
        }

        /// <summary>
        /// 柱状图柱形个数
        /// </summary>
        private void ColumnCountCOntrol_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits a count, as in the max and min boxes: KeyDown comes before the
            // key reaches the text.
            if (e.Key != Key.Return)
            {
                return;
            }
            var str = this.columnCountCOntrol.Text.Trim();
            if (str.IsNullorEmpty())
            {
                return;
            }
            int number;
            // Text that is not a whole number is reset to the last accepted count. Empty text is
            // left as typed.
            if (!int.TryParse(str, out number))
            {
                this.columnCountCOntrol.Text = columnNum.ToString();
                return;
            }

            this.columnNum = number;
        }

        /// <summary>
        /// 手动设置最小值
        /// </summary>
        private void MinManualControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits a value. Empty text is ignored, and text that does not parse
            // restores the current minimum.
            if (e.Key != Key.Return)
            {
                return;
            }

            string str = this.minManualControl.Text.Trim();
            if (str.IsNullorEmpty())
            {
                return;
            }

            float number;
            if (!float.TryParse(str, out number))
            {
                this.minManualControl.Text = this.rangeMinValue.ToString();
                return;
            }

            // Titles are redrawn at once. In Manual mode DrawLineChart keeps this value as the
            // lower end.
            this.rangeMinValue = number;
            DrawYTitle();
        }

        /// <summary>
        /// 手动设置最大值
        /// </summary>
        private void MaxManualControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits a value. Empty text is ignored, and text that does not parse
            // restores the current maximum.
            if (e.Key != Key.Return)
            {
                return;
            }

            string str = this.maxManualControl.Text.Trim();
            if (str.IsNullorEmpty())
            {
                return;
            }

            float number;
            if (!float.TryParse(str, out number))
            {
                this.maxManualControl.Text = this.rangeMaxValue.ToString();
                return;
            }

            this.rangeMaxValue = number;
            DrawYTitle();
        }


        #endregion

    }
}
