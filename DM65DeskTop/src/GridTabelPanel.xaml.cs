/*
 * Shows incoming readings as a timestamped list, newest first and capped at 50 entries, next to
 * running statistics for all readings since the last clear. Statistics are updated incrementally
 * with Welford's method and pushed as humanized strings into a StatisticsData object that serves
 * as the window's DataContext. Clearing resets the sample count and swaps in a fresh
 * StatisticsData, so the next reading reinitialises every statistic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DM65DeskTop
{
    /// <summary>
    /// GridTabelPanel.xaml 的交互逻辑
    /// </summary>
    public partial class GridTabelPanel : Window
    {
        List<float> dataList = new List<float>();
        StatisticsData contentData = new StatisticsData();
        /// <summary>
        /// Running values in the standard unit; they cover every reading since the last clear, not
        /// only the 50 kept in dataList.
        /// </summary>
        float maxValue, minValue, avgValue, spanValue, stdDevd;
        /// <summary>
        /// Running sum of squared deviations from the running mean, for the sample standard
        /// deviation.
        /// </summary>
        double sumSquaredDeviation;
        /// <summary>
        /// Number of readings folded into the statistics; a value of 0 makes the next reading
        /// restart them.
        /// </summary>
        long samples;
        int maxCount = 50;
        public GridTabelPanel()
        {
            InitializeComponent();
            this.DataContext = contentData;
            CommonCore.onReadValue += CommonCore_onReadValue;
            CommonCore.MeasurePanelChanged += CommonCore_MeasurePanelChanged;
        }
        private void CommonCore_MeasurePanelChanged(string objStr)
        {
            Clear();
            dataList = new List<float>();
            this.DataContext = contentData;
        }
        private void CommonCore_onReadValue(float valueNum, string standUnit)
        {
            dataList.Add(valueNum);
            if (dataList.Count > maxCount)
            {
                dataList.RemoveAt(0);
            }
            // Both the list entry and the statistics are formatted with the unit sent alongside
            // this reading.
            string str = ToolServer.ToHumanizedValue(valueNum, standUnit);
            //标题，右侧数据流
            AddItem(str);
            //左侧统计结果
            StatisticsDatas(valueNum, standUnit);
        }
        private void StatisticsDatas(float valueNum, string standUnit)
        {
            // The mean is updated incrementally, and the squared-deviation sum grows by the
            // product of the deviations from the old and new means. Dividing by samples, which is
            // n - 1 at this point, gives the sample standard deviation. For readings 2 then 4:
            // mean 3, sum (4-2)*(4-3) = 2, deviation sqrt(2/1) ≈ 1.41.
            if (samples > 0)
            {
                maxValue = maxValue > valueNum ? maxValue : valueNum;
                minValue = minValue < valueNum ? minValue : valueNum;
                float oldAvgValue = avgValue;
                avgValue = avgValue + (valueNum - avgValue) / (samples + 1);
                sumSquaredDeviation += (double)(valueNum - oldAvgValue) * (valueNum - avgValue);
                stdDevd = (float)Math.Sqrt(sumSquaredDeviation / samples);
                spanValue = maxValue - minValue;
            }
            else
            {
                maxValue = valueNum;
                minValue = valueNum;
                avgValue = valueNum;
                spanValue = 0;
                stdDevd = 0;
                sumSquaredDeviation = 0;
            }
            samples++;
            contentData.Min = ToolServer.ToHumanizedValue(minValue, standUnit);
            contentData.Max = ToolServer.ToHumanizedValue(maxValue, standUnit);
            contentData.Span = ToolServer.ToHumanizedValue(spanValue, standUnit);
            contentData.Avg = ToolServer.ToHumanizedValue(avgValue, standUnit);
            contentData.StdDev = ToolServer.ToHumanizedValue(stdDevd, standUnit);
            contentData.Samples = samples;
        }
        private void AddItem(string str)
        {
            ListBoxItem item = new ListBoxItem();
            item.Content = string.Format($"{DateTime.Now.ToString("HH:mm:ss fff")}   {str}");
            // The newest entry goes on top; once the count exceeds 50, the bottom (oldest) entry
            // is removed.
            listBox.Items.Insert(0, item);
            if (listBox.Items.Count > maxCount)
            {
                listBox.Items.RemoveAt(listBox.Items.Count - 1);
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Clear();
        }
        private void Clear()
        {
            listBox.Items.Clear();
            dataList.Clear();
            samples = 0;
            // A new instance is rebound as DataContext, so the bindings show its default strings.
            contentData = new StatisticsData();
            this.DataContext = contentData;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Appends the list panel's current rendered height as a list entry.
            string str = string.Format($"{listPanel.ActualHeight}");
            AddItem(str);
        }
    }
    /// <summary>
    /// Bindable holder for the formatted statistics; each setter stores its value and raises
    /// PropertyChanged with its property name so bound controls refresh.
    /// </summary>
    public class StatisticsData : INotifyPropertyChanged
    {
        static string defaultValue = "000.0000";
        /// <summary>
        /// Min, Max, Avg and Span start as 000.0000, while StdDev starts null.
        /// </summary>
        string min = defaultValue, max = defaultValue, avg = defaultValue, span = defaultValue, stdDev;
        long samples;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        public string Min
        {
            set
            {
                min = value;
                OnPropertyChanged("Min");
            }
            get { return min; }
        }
        public string Max
        {
            set { max = value; OnPropertyChanged("Max"); }
            get { return max; }
        }
        public string Avg
        {
            set { avg = value; OnPropertyChanged("Avg"); }
            get { return avg; }
        }
        public string Span
        {
            set { span = value; OnPropertyChanged("Span"); }
            get { return span; }
        }
        public string StdDev
        {
            set { stdDev = value; OnPropertyChanged("StdDev"); }
            get { return stdDev; }
        }
        public long Samples
        {
            set { samples = value; OnPropertyChanged("Samples"); }
            get { return samples; }
        }
    }
}
