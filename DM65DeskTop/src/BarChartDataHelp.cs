/*
 * Builds a histogram of readings whose range adapts to the data. The first value sets a narrow
 * range of 400 equal fine bins around it. A value past either end doubles the span, as many times
 * as needed, and merges neighbouring fine bins in pairs so earlier counts are kept. CombineBar
 * then groups consecutive fine bins into display bars, whose number grows with the reading count,
 * and AddData counts each value in its fine bin and display bar. GetDataModelList turns the
 * display bars into percentages of all readings, and ToNewUnitLevel rescales the edges when the
 * prefix changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace DM65DeskTop
{
    /// <summary>
    /// 柱状图数据处理
    /// </summary>
    public class BarChartDataHelp
    {
        /// <summary>
        /// Holds 400 fine bins covering rangeMin to rangeMax, grouped into BigBarCount display
        /// bars. The range only ever grows, by doubling its span.
        /// </summary>
        UnitLevel unitLevel;
        /// <summary>
        /// Number of values added so far; it picks the display bar count and is the denominator of
        /// every percentage.
        /// </summary>
        int dataCount;

        /// <summary>
        /// Edges of the fine bins, set by the first value, widened by doubling and rescaled by
        /// ToNewUnitLevel.
        /// </summary>
        public float rangeMax { get; private set; }
        public float rangeMin { get; private set; }

        /// <summary>
        /// 400 divides evenly by every BigBarCount value (10, 20, 40, 80, 100, 200, 400), so
        /// CombineBar's groups cover all fine bins exactly.
        /// </summary>
        int barCount = 400;
        /// <summary>
        /// Display bar count used by the last CombineBar, compared with BigBarCount to tell when
        /// regrouping is due.
        /// </summary>
        int bigBarCount = 10;

        /// <summary>
        /// The 400 fine bins in ascending order; display bars hold these same objects as children,
        /// so a count added through a child shows here too.
        /// </summary>
        List<BarChartData> barDataList = new List<BarChartData>();
        public List<BarChartData> BarChartDataList = new List<BarChartData>();

        public List<UserDefineControls.DataModel> GetDataModelList()
        {
            // Each display bar becomes its share of all readings, e.g. a bar holding 3 of 60
            // readings gives 5.
            return BarChartDataList.Select(o => o.ToDataModel(dataCount)).ToList();
        }

        /// <summary>
        /// 添加一个值
        /// </summary>
        public void AddData(float value)
        {
            // The count is raised before BigBarCount is read, so the threshold sees the new total.
            dataCount++;
            var newBigBarCount = BigBarCount;
            // Only one branch runs; each range change ends in CombineBar, which also applies a new
            // bar count, so the last branch is needed only when the value is already in range.
            if (dataCount == 1)
            {
                OnFirstValue(value);
            }
            else if (value > rangeMax)
            {
                OnValueGreateMaxRange(value);
            }
            else if (value < rangeMin)
            {
                OnValueLessMinRange(value);
            }
            else if (newBigBarCount != bigBarCount)
            {
                CombineBar();
            }

            // Bars include both edges, so a value on a shared edge goes to the lower bar, which is
            // searched first.
            for (int i = 0; i < BarChartDataList.Count; i++)
            {
                var bigBar = BarChartDataList[i];
                if (bigBar.ContainsThisValue(value))
                {
                    for (int j = 0; j < bigBar.childrenBarData.Count; j++)
                    {
                        var childBar = bigBar.childrenBarData[j];
                        if (childBar.ContainsThisValue(value))
                        {
                            childBar.count++;
                            break;
                        }
                    }
                    // The search stops at the first bar holding the value, so each value is
                    // counted once.
                    bigBar.count++;
                    return;
                }
            }
        }

        void OnFirstValue(float value)
        {
            // The range starts 0.1% of the value either side: 5 gives 4.995 to 5.005, with bins
            // 0.000025 wide. Zero would give an empty range, so it gets 0.001 either side instead.
            var halfSpan = Math.Abs(value) * 0.001f;
            if (halfSpan == 0)
            {
                halfSpan = 0.001f;
            }
            rangeMax = value + halfSpan;
            rangeMin = value - halfSpan;
            barDataList = CreateBarChartData_400(rangeMin, rangeMax);
            CombineBar();
        }

        /// <summary>
        /// 值小于最小范围,向下扩展
        /// </summary>
        void OnValueLessMinRange(float value)
        {
            // Each pass doubles the span downward until the value fits: range 4 to 8 and value -5
            // gives 0 to 8, then -8 to 8.
            while (value < rangeMin)
            {
                var span = rangeMax - rangeMin;
                var newRangeMin = rangeMin - span;
                // 800 bins in order: 400 empty ones for the new lower half, then the old ones.
                var doubleList = new List<BarChartData>(CreateBarChartData_400(newRangeMin, rangeMin));
                doubleList.AddRange(barDataList);
                var newBarDataList = CreateBarChartData_400(newRangeMin, rangeMax);
                // New bin i merges bins 2i and 2i+1 and takes the pair's outer edges, so old bins
                // 0 and 1 become bin 200 and the new lower half fills bins 0 to 199.
                for (int i = 0; i < barCount; i++)
                {
                    var newBar = newBarDataList[i];
                    var firstBar = doubleList[i * 2];
                    var secondBar = doubleList[i * 2 + 1];
                    newBar.maxRange = firstBar.maxRange > secondBar.maxRange ? firstBar.maxRange : secondBar.maxRange;
                    newBar.minRange = firstBar.minRange < secondBar.minRange ? firstBar.minRange : secondBar.minRange;
                    newBar.count = firstBar.count + secondBar.count;
                    newBar.frontCount = firstBar.frontCount + secondBar.frontCount;
                }
                barDataList = newBarDataList;
                // The range moves only after the bins, and the loop test then sees the new lower
                // end.
                rangeMin = newRangeMin;
            }
            CombineBar();
        }

        /// <summary>
        /// 值大于最大范围,向上扩展
        /// </summary>
        void OnValueGreateMaxRange(float value)
        {
            // The same doubling upward: range 0 to 4 and value 9 gives 0 to 8, then 0 to 16.
            while (value > rangeMax)
            {
                var span = rangeMax - rangeMin;
                var newRangeMax = rangeMax + span;
                var upperList = CreateBarChartData_400(rangeMax, newRangeMax);
                // Old bins first, then 400 empty ones for the new upper half, so old bins 0 and 1
                // merge into new bin 0.
                var doubleList = new List<BarChartData>(barDataList);
                doubleList.AddRange(upperList);
                var newBarDataList = CreateBarChartData_400(rangeMin, newRangeMax);
                for (int i = 0; i < barCount; i++)
                {
                    var newBar = newBarDataList[i];
                    var firstBar = doubleList[i * 2];
                    var secondBar = doubleList[i * 2 + 1];
                    newBar.maxRange = firstBar.maxRange > secondBar.maxRange ? firstBar.maxRange : secondBar.maxRange;
                    newBar.minRange = firstBar.minRange < secondBar.minRange ? firstBar.minRange : secondBar.minRange;
                    newBar.count = firstBar.count + secondBar.count;
                    newBar.frontCount = firstBar.frontCount + secondBar.frontCount;
                }
                barDataList = newBarDataList;
                rangeMax = newRangeMax;
            }
            CombineBar();
        }

        /// <summary>
        /// 把小柱合并成显示的大柱
        /// </summary>
        void CombineBar()
        {
            // The display bars are rebuilt from scratch; their counts are summed from the fine
            // bins, so clearing loses nothing.
            BarChartDataList.Clear();
            var newBigBarCount = BigBarCount;
            // Fine bins per display bar: 60 readings give 20 bars of 20 fine bins each.
            var childCount = barCount / newBigBarCount;
            var index = 0;
            while (index < barCount)
            {
                var bigBar = new BarChartData();
                bigBar.minRange = barDataList[index].minRange;
                bigBar.maxRange = barDataList[index + childCount - 1].maxRange;
                for (int i = index; i < index + childCount; i++)
                {
                    bigBar.count += barDataList[i].count;
                    bigBar.childrenBarData.Add(barDataList[i]);
                }
                BarChartDataList.Add(bigBar);
                index += childCount;
            }
            // Recorded so AddData can detect the next change of bar count.
            bigBarCount = newBigBarCount;
        }

        List<BarChartData> CreateBarChartData_400(float minValue, float maxValue)
        {
            // Equal widths; the last bin's edge is pinned below, so rounding cannot shrink the
            // range.
            var singleWidth = (maxValue - minValue) / barCount;
            var list = new List<BarChartData>(barCount);
            for (int i = 0; i < barCount; i++)
            {
                var barData = new BarChartData();
                barData.minRange = singleWidth * i + minValue;
                // The upper edge is worked out as the next bin's lower edge is, and the last bin
                // ends on maxValue, so float error leaves no reading in range outside every bin.
                barData.maxRange = i == barCount - 1 ? maxValue : singleWidth * (i + 1) + minValue;
                list.Add(barData);
            }
            return list;
        }

        /// <summary>
        /// 单位变化
        /// </summary>
        public void ToNewUnitLevel(UnitLevel oldUnitLevel, UnitLevel newUnitLevel)
        {
            // Rescales the range, the fine bins and the display bars' own edges; the children are
            // the fine bin objects, so each edge is converted once.
            rangeMax = rangeMax.ToAssignLevelValue(oldUnitLevel, newUnitLevel);
            rangeMin = rangeMin.ToAssignLevelValue(oldUnitLevel, newUnitLevel);
            barDataList.ForEach(o => o.ToAssignLevelValue(oldUnitLevel, newUnitLevel));
            BarChartDataList.ForEach(o => o.ToAssignLevelValue(oldUnitLevel, newUnitLevel));
            unitLevel = newUnitLevel;
        }

        /// <summary>
        /// 根据数据量决定显示的柱数
        /// </summary>
        int BigBarCount
        {
            get
            {
                // Thresholds are strict: 50 readings give 10 bars, 51 give 20, and more than 10000
                // give 400, one fine bin per bar.
                if (dataCount > 10000)
                {
                    return 400;
                }
                if (dataCount > 5000)
                {
                    return 200;
                }
                if (dataCount > 1000)
                {
                    return 100;
                }
                if (dataCount > 500)
                {
                    return 80;
                }
                if (dataCount > 100)
                {
                    return 40;
                }
                if (dataCount > 50)
                {
                    return 20;
                }
                return 10;
            }
        }
    }

    /// <summary>
    /// 柱状图单个柱的数据
    /// </summary>
    public class BarChartData
    {
        public float maxRange;
        public float minRange;
        public int count;
        public int frontCount;

        /// <summary>
        /// Both edges count as inside.
        /// </summary>
        public bool ContainsThisValue(float value)
        {
            if (value > maxRange)
            {
                return false;
            }
            if (value < minRange)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The name is the bar's upper edge with four decimals; the value is its percentage of
        /// sumDataCount.
        /// </summary>
        public UserDefineControls.DataModel ToDataModel(int sumDataCount)
        {
            return new UserDefineControls.DataModel()
            {
                Name = maxRange.ToString("0.0000"),
                Value = count * 100f / sumDataCount,
                FillBrush = Colors.Yellow,
                FillEndBrush = Colors.White
            };
        }

        /// <summary>
        /// Only the edges change; counts and children are left as they are.
        /// </summary>
        public void ToAssignLevelValue(UnitLevel oldUnitLevel, UnitLevel newUnitLevel)
        {
            maxRange = maxRange.ToAssignLevelValue(oldUnitLevel, newUnitLevel);
            minRange = minRange.ToAssignLevelValue(oldUnitLevel, newUnitLevel);
        }

        public List<BarChartData> childrenBarData = new List<BarChartData>();
    }
}
