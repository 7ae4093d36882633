/*
 * A static hub that passes readings, function changes and range changes from whoever calls a
 * BroadCast method to every subscribed handler. Each broadcast runs the handlers synchronously on
 * the caller's thread and does nothing when none is subscribed. The class also holds static
 * references to data and windows shared across the program.
 */
using System.Collections.Generic;

namespace DM65DeskTop
{
    /// <summary>
    /// 广播处理
    /// 使用方法,在你想要接收广播的时候在构造函数里面加上一句话
    /// CommonCore.onReadValue += CommonCore_onReadValue;
    /// 在你的处理函数里面接收  标准单位读到的值和当前的电压,电流...
    /// private void CommonCore_onReadValue(float arg1, string std)
    /// {
    ///点击测量面板中的某一项,会触发 MeasurePanelChanged(string objectName),你可以在这个事件中可以获取到功能名字
    /// 如果需要广播,可以使用 BroadCastMeasureRangeChange(string rangeValue) 方法广播量程变化事件,目前会改变的是电压,电流,电阻,电容的量程.
    /// }
    /// </summary>
    public class CommonCore
    {
        #region 公共方法
        /// 读到一个数值后,广播
        public static event System.Action<float, string> onReadValue;
        /// <summary>
        /// 广播被读到的值
        /// </summary>
        public static void BroadCastReadValue(float value, string standUnit)
        {
            // An event with no subscribers is null, and invoking it would throw, hence the check.
            if (onReadValue!=null)
            {
                onReadValue(value, standUnit);
            }
        }
        /// <summary>
        /// 选择测量功能面板后的广播
        /// </summary>
        public static event System.Action<string> MeasurePanelChanged;
        /// <summary>
        /// 广播测量面板变化了
        /// </summary>
        /// <param name="objStr"></param>
        public static void BroadCastMeasurePanelChange(string objStr)
        {
            if (MeasurePanelChanged != null)
            {
                MeasurePanelChanged(objStr);
            }
        }

        /// <summary>
        /// 量程变化了
        /// </summary>
        public static event System.Action<string> MeasureRangeChanged;
        /// <summary>
        /// 广播量程变化
        /// </summary>
        /// <param name="rangeValue"></param>
        public static void BroadCastMeasureRangeChange(string rangeValue)
        {
            if (MeasureRangeChanged != null)
            {
                MeasureRangeChanged(rangeValue);
            }
        }
        #endregion
        /// <summary>
        /// Static fields live for the whole process, so any window reaches these through the class
        /// without a reference being passed in.
        /// </summary>
        public static Dictionary<string, BaseMeasurePanelData> basePanelItemDic = new Dictionary<string, BaseMeasurePanelData>();
        public static GlobalState globalStateData = new GlobalState();
        public static MainWindow mainWindow = null;
        public static GridTabelPanel gridTabelPanel = null;
        public static System.Windows.Window chartPanel = null;
        public static ChartPanel trendPanel = null;
    }
}
