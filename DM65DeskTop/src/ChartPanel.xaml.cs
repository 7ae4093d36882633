/*
 * Plots a rolling series of readings as a polyline with eleven Y and eleven X axis labels,
 * redrawing on each reading raised by CommonCore. In Auto mode the Y axis is fitted to the
 * buffered minimum and maximum. In Manual mode it comes from a range parsed from a range string,
 * with overrides chosen by objectName. Switching measurement panel clears the buffer and rereads
 * the range, and range broadcasts are honoured only for panels in rangeChangeNeedBroadCastList.
 * Both drawing paths map points onto an area 260 high that reaches 880 wide when the readings fill
 * the X axis, then rebuild the title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DM65DeskTop
{
    /// <summary>
    /// ChartPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ChartPanel : Window
    {
        /// <summary>
        /// Readings in arrival order, in the standard unit; each redraw is computed from this whole
        /// list.
        /// </summary>
        List<float> dataList = new List<float>();
        string standUnit;
        UnitLevel autoUnitLevel;
        MeasureMode measureMode;
        List<Label> yLabelList = new List<Label>();
        List<Label> xLabelList = new List<Label>();
        int maxDataNum = 500;
        float manual_maxRange;//手动的最大值
        UnitLevel manual_unitLevel;//手动的单位
        /// <summary>
        /// Taken from the panel current at construction, then replaced by each MeasurePanelChanged
        /// event.
        /// </summary>
        string objectName = MainWindow.curreneMeasurePanelData.ItemName;//当前面板名称
        /// <summary>
        /// Panels whose range string is parsed into the manual range; for any other panel, range
        /// broadcasts and GetCurrentRangeValue do nothing.
        /// </summary>
        List<string> rangeChangeNeedBroadCastList = new List<string>()
        {
            "DCV","DCI","ACV","ACI","OHM2W","OHM4W","Cap",
        };
        /// <summary>
        /// Last X-axis step written to the labels; because it starts at 10, the X labels are first
        /// rewritten when the step changes, at 100 readings.
        /// </summary>
        float PerX = 10f;
        public ChartPanel()
        {
            InitializeComponent();
            yLabelList.Add(y_0);
            yLabelList.Add(y_1);
            yLabelList.Add(y_2);
            yLabelList.Add(y_3);
            yLabelList.Add(y_4);
            yLabelList.Add(y_5);
            yLabelList.Add(y_6);
            yLabelList.Add(y_7);
            yLabelList.Add(y_8);
            yLabelList.Add(y_9);
            yLabelList.Add(y_10);
            xLabelList.Add(x_0);
            xLabelList.Add(x_1);
            xLabelList.Add(x_2);
            xLabelList.Add(x_3);
            xLabelList.Add(x_4);
            xLabelList.Add(x_5);
            xLabelList.Add(x_6);
            xLabelList.Add(x_7);
            xLabelList.Add(x_8);
            xLabelList.Add(x_9);
            xLabelList.Add(x_10);
            // Readings, panel switches and range broadcasts from CommonCore drive every redraw or
            // reset of this window.
            CommonCore.onReadValue += CommonCore_onReadValue;
            CommonCore.MeasurePanelChanged += CommonCore_MeasurePanelChanged;
            CommonCore.MeasureRangeChanged += CommonCore_MeasureRangeChanged;
        }
        //测量量程被改变
        private void CommonCore_MeasureRangeChanged(string rangeValue)
        {
            if (!rangeChangeNeedBroadCastList.Contains(objectName))
            {
                return;
            }
            MeasureRangeChanged(rangeValue);
        }
        /// <summary>
        /// 当量程发生改变的时候
        /// </summary>
        /// <param name="rangeValue"></param>
        private void MeasureRangeChanged(string rangeValue)
        {
            // Single-letter prefixes accepted from the range string; each must match a UnitLevel
            // member name for Enum.Parse to succeed.
            List<char> unitList = new List<char>() { 'M', 'K', 'm', 'u', 'n' };
            if (ToolServer.IsNullorEmpty(rangeValue))
            {
                return;
            }
            List<char> numList = new List<char>();
            // Collects the leading digits and stops at the first other character, which selects
            // the unit level: "200mV" gives 200 with m, and "10V" gives 10 with std. A string made
            // only of digits leaves manual_unitLevel as it was.
            for (int i = 0; i < rangeValue.Length; i++)
            {
                char item = rangeValue[i];
                if (item <= '9' && item >= '0')
                {
                    numList.Add(item);
                }
                else
                {
                    if (unitList.Contains(item))
                    {
                        manual_unitLevel = (UnitLevel)Enum.Parse(typeof(UnitLevel), item.ToString());
                    }
                    else
                    {
                        manual_unitLevel = UnitLevel.std;
                    }
                    break;
                }
            }
            manual_maxRange = ToolServer.ToFloat(string.Join("", numList));
            // Redraws only when the manual range is the one in use and there are readings to plot.
            if (measureMode == MeasureMode.Manual && dataList.Any())
            {
                ManualShowPoint();
            }
        }
        //测量面板被改变，清空显示数据，重置样式
        private void CommonCore_MeasurePanelChanged(string objstr)
        {
            dataList.Clear();
            polyLine.Points.Clear();
            standUnit = "";
            // objectName must be updated before GetCurrentRangeValue, which uses it to decide
            // whether to read a range.
            objectName = objstr;
            autoUnitLevel = UnitLevel.std;
            manual_unitLevel = UnitLevel.std;
            manual_maxRange = 0f;
            //刷新量程值
            GetCurrentRangeValue();
            DrawTitle();
            // Y labels return to placeholders; the X labels and PerX keep their last values.
            ClearYLabelList();
        }
        //接收到测量值，在图表渲染点位和线条
        private void CommonCore_onReadValue(float standardValue, string standardUnit)
        {
            standUnit = standardUnit;
            //显示点位
            dataList.Add(standardValue);
            // When an append brings the count to 500, the oldest reading is dropped, so at most
            // 499 remain after each update.
            if (dataList.Count >= maxDataNum)
            {
                dataList.RemoveAt(0);
            }
            if (measureMode == MeasureMode.Auto)
            {
                AutoShowPoint();
            }
            else
            {
                ManualShowPoint();
            }
        }
        //手动模式
        private void ManualShowPoint()
        {
            // The default axis is symmetric around zero in ten steps: a range of 10 gives labels
            // -10, -8, ..., 10.
            float minY = manual_maxRange * -1f;
            float perY = manual_maxRange * 2 / 10;
            //针对 DCVRatio 的特殊处理，按1,10,100,1000...倍展示
            if (objectName == "DCVRatio")
            {
                float maxAbsValue = Math.Abs(dataList.Max());
                float minAbsValue = Math.Abs(dataList.Min());
                float maxAbs = maxAbsValue > minAbsValue ? maxAbsValue : minAbsValue;
                // Finds the highest power of ten, from 10^5 down to 10^-9, that the largest
                // absolute reading reaches, and uses the next power as the range: 3.2 gives 10,
                // and 0.05 gives 0.1. Below 10^-9 the previous range stays. The result is written
                // to manual_maxRange, so it persists into later draws.
                for (int i = 5; i >= -9; i--)
                {
                    if (maxAbs >= Math.Pow(10, i))
                    {
                        manual_maxRange = (float)Math.Pow(10, (i + 1));
                        break;
                    }
                }
                minY = manual_maxRange * -1f; perY = manual_maxRange * 2 / 10;
            }
            // Frequency uses the same decade search from 10^6 down to 1 on the largest reading,
            // with the axis starting at zero.
            if (objectName == "Freq")
            {
                float maxAbs = dataList.Max();
                for (int i = 6; i >= 0; i--)
                {
                    if (maxAbs >= Math.Pow(10, i))
                    {
                        manual_maxRange = (float)Math.Pow(10, (i + 1));
                        break;
                    }
                }
                minY = 0f; perY = manual_maxRange / 10;
            }
            // Period uses the decade search from 10^5 down to 10^-9, and this if heads the else-if
            // chain for the remaining panel names.
            if (objectName == "Period")
            {
                float maxAbs = dataList.Max();
                for (int i = 5; i >= -9; i--)
                {
                    if (maxAbs >= Math.Pow(10, i))
                    {
                        manual_maxRange = (float)Math.Pow(10, (i + 1));
                        break;
                    }
                }
                minY = 0f; perY = manual_maxRange / 10;
            }
            else if (objectName == "OHM2W" || objectName == "OHM4W")
            {
                minY = 0f; perY = manual_maxRange / 10;
            }
            else if (objectName == "Cont")
            {
                // Continuity switches between a 0–10 and a 0–1200 axis depending on whether any
                // reading exceeds 10.
                float max = dataList.Max();
                if (max > 10)
                {
                    manual_maxRange = 1200f;
                }
                else
                {
                    manual_maxRange = 10f;
                }
                minY = 0f; perY = manual_maxRange / 10;
            }
            else if (objectName == "Diode")
            {
                manual_maxRange = 12f;
                minY = 0f; perY = manual_maxRange / 10;
            }
            else if (objectName == "Temp")
            {
                // Temperature uses a fixed axis from -100 to 100 in steps of 20.
                manual_maxRange = 100f;
                minY = -100f; perY = 200f / 10;
            }
            // Integer arithmetic: the X axis spans the next multiple of 100 above the reading
            // count, split into ten steps, so 0–99 readings give a step of 10 and 150 readings
            // give 20.
            float perX = ((dataList.Count / 100 + 1) * 100) / 10;
            //填充Y轴
            for (int i = 0; i < yLabelList.Count; i++)
            {
                // Frequency and resistance labels use humanized values with the true flag, Period
                // labels use false, and other panels show one decimal.
                if (objectName == "Freq")
                {
                    yLabelList[i].Content = ToolServer.ToPositiveHumanizedValue(minY + perY * i, true);
                }
                else if (objectName.Contains("Period"))
                {
                    yLabelList[i].Content = ToolServer.ToPositiveHumanizedValue(minY + perY * i, false);
                }
                else if (objectName.Contains("OHM"))
                {
                    yLabelList[i].Content = ToolServer.ToPositiveHumanizedValue(minY + perY * i, true);
                }
                else
                {
                    yLabelList[i].Content = (minY + perY * i).ToString("0.0");
                }
            }
            //填充x轴
            if (PerX != perX)
            {
                // X labels are rewritten only when the step changes.
                PerX = perX;
                for (int i = 0; i < xLabelList.Count; i++)
                {
                    xLabelList[i].Content = perX * i;
                }
            }
            //显示点
            List<float> dataSource = dataList.Select(o => NumTool.ToCustomValue(o, manual_unitLevel)).ToList();
            List<Point> pointList = new List<Point>();
            // Each X step is 88 units wide and each Y step 26 high, with Y flipped so minY lands
            // at 260. With a range of 10 (minY -10, perY 2, perH 13), a converted reading of 4
            // maps to 260 - 14 * 13 = 78.
            float perW = 88 / perX, perH = 26 / perY;
            for (int i = 0; i < dataSource.Count; i++)
            {
                Point point = new Point();
                point.X = perW * i;
                point.Y = 260 - (dataSource[i] - minY) * perH;
                // Points below the axis are pinned to the bottom edge, and points above it are
                // drawn at -10, just past the top edge.
                if (point.Y > 260)
                {
                    point.Y = 260;
                }
                if (point.Y < 0)
                {
                    point.Y = -10;
                }
                pointList.Add(point);
            }
            polyLine.Points = new PointCollection(pointList);
            DrawTitle();
        }
        private void ClearYLabelList()
        {
            for (int i = 0; i < yLabelList.Count; i++)
            {
                // Placeholder labels 0.0 to 10.0, shown when there is no data to scale.
                yLabelList[i].Content = i.ToString("0.0");
            }
        }
        /// <summary>
        /// 自动模式
        /// </summary>
        private void AutoShowPoint()
        {
            //显示Y标签
            float maxValue = dataList.Max();
            float minValue = dataList.Min();
            // The maximum is rescaled and picks autoUnitLevel; the minimum is then expressed in
            // that same level so both share one scale.
            ToolServer.ToHumanizedValue(maxValue, out maxValue, out autoUnitLevel);
            minValue = NumTool.ToCustomValue(minValue, autoUnitLevel);
            // Values under 1 in that level get a fixed -1..1 axis, and equal readings 1 above and
            // below them.
            if (Math.Abs(maxValue) < 1)
            {
                maxValue = 1;
                minValue = -1;
            }
            else if (dataList.Max() == dataList.Min())
            {
                maxValue += 1;
                minValue -= 1;
            }
            float maxRateY = (maxValue - minValue) / 10;
            float absRangeY = maxValue - minValue;
            for (int i = 0; i < yLabelList.Count; i++)
            {
                yLabelList[i].Content = (minValue + maxRateY * i).ToString("0.00");
            }
            //显示x标签
            float perX = ((dataList.Count / 100 + 1) * 100) / 10;
            float perY = absRangeY / 10f;
            if (PerX != perX)
            {
                PerX = perX;
                for (int i = 0; i < xLabelList.Count; i++)
                {
                    xLabelList[i].Content = perX * i;
                }
            }
            //显示点
            List<float> dataSource = dataList.Select(o => NumTool.ToCustomValue(o, autoUnitLevel)).ToList();
            List<Point> pointList = new List<Point>();
            // Uses the same 88 by 26 step mapping as manual mode, but applies no clamping.
            // Readings from 2 to 12 give perH 26, and a reading of 7 lands at 260 - 5 * 26 = 130.
            float perW = 88 / perX, perH = 26 / perY;
            for (int i = 0; i < dataSource.Count; i++)
            {
                Point point = new Point();
                point.X = perW * i;
                point.Y = 260 - (dataSource[i] - minValue) * perH;
                pointList.Add(point);
            }
            polyLine.Points = new PointCollection(pointList);
            DrawTitle();
        }
        private void DrawTitle()
        {
            string title = "测量值趋势图";
            // The unit prefix comes from whichever mode is active; std adds no prefix before
            // standUnit.
            var curreneTyle = measureMode == MeasureMode.Auto ? autoUnitLevel : manual_unitLevel;
            if (curreneTyle == UnitLevel.std)
            {
                title = string.Format("{0}测量值趋势图({1})", objectName, standUnit);
            }
            else
            {
                title= string.Format("{0}测量值趋势图({1}{2})", objectName, curreneTyle.ToString(), standUnit);
            }
            chartTitle.Content = title;
        }
        //自动量程
        private void Auto_Click(object sender, RoutedEventArgs e)
        {
            measureMode = MeasureMode.Auto;
            // The active mode button is drawn white and the other one greyed.
            manual.Foreground = new SolidColorBrush(Color.FromRgb(176, 160, 160));
            auto.Foreground = new SolidColorBrush(Colors.White);
            if (dataList.Any())
            {
                AutoShowPoint();
            }
            else
            {
                ClearYLabelList();
            }
        }
        //手动量程
        private void Manual_Click(object sender, RoutedEventArgs e)
        {
            // The manual range is reset and reread from the current panel before the mode
            // switches. Panels outside the broadcast list keep a range of 0 unless ManualShowPoint
            // assigns one for their name.
            manual_unitLevel = UnitLevel.std;
            manual_maxRange = 0;
            GetCurrentRangeValue();
            measureMode = MeasureMode.Manual;
            auto.Foreground = new SolidColorBrush(Color.FromRgb(176, 160, 160));
            manual.Foreground = new SolidColorBrush(Colors.White);
            if (dataList.Any())
            {
                ManualShowPoint();
            }
            else
            {
                ClearYLabelList();
            }
        }
        // 兼容手动模式时，读取量程,部分测量面板会广播量程改变命令
        private void GetCurrentRangeValue()
        {
            if (!rangeChangeNeedBroadCastList.Contains(objectName))
            {
                return;
            }
            // Only a RangeValue with exactly two space-separated tokens is used, and its second
            // token goes to MeasureRangeChanged. Any other token count leaves the manual range
            // unchanged.
            var tempRangeArray = MainWindow.curreneMeasurePanelData.showPanelData.RangeValue.Split(new char[] { ' ' });
            if (tempRangeArray.Count() == 2)
            {
                var tempRange = tempRangeArray[1];
                MeasureRangeChanged(tempRange);
            }
        }
    }
}
