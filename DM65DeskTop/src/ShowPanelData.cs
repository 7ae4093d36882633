/*
 * Holds the text and indicator states shown on the main measurement panel, and raises
 * PropertyChanged for each bound property so the view updates. Each measurement item creates its
 * own instance. Its InitShowPanelData fills the title, units and reading placeholder, and
 * BindToPanel hands the instance to the main panel. ProcessMeasureValue then rewrites the reading
 * and unit as values arrive. BaseUnit is a plain field, so changing it raises no notification;
 * ProcessMeasureValue reads it to build UnitStr.
 */
using System.ComponentModel;
using System.Windows;

namespace DM65DeskTop
{
    //主界面实时数据类，单例
    //之前的做法是除了需要改变的属性,其余的全部在传递过去的地方显示指定，有时候容易出问题。。
    public class ShowPanelData : INotifyPropertyChanged
    {
        #region  辅助参数显示

        //[R] 远程模式，该实例不受影响
        Visibility mState_rear = Visibility.Hidden;
        public Visibility State_rear
        {
            get { return mState_rear; }
            set
            {
                mState_rear = value;
                OnPropertyChanged("State_rear");
            }
        }
        //[Null?]
        Visibility mState_null = Visibility.Hidden;
        public Visibility State_null
        {
            get { return mState_null; }
            set
            {
                mState_null = value;
                OnPropertyChanged("State_null");
            }
        }
        //[Hz?]
        Visibility mState_hz = Visibility.Hidden;
        public Visibility State_hz
        {
            get { return mState_hz; }
            set
            {
                mState_hz = value;
                OnPropertyChanged("State_hz");
            }
        }
        //[shift]
        Visibility mState_shift = Visibility.Hidden;
        public Visibility State_shift
        {
            get { return mState_shift; }
            set
            {
                mState_shift = value;
                OnPropertyChanged("State_shift");
            }
        }

        #endregion

        #region 中间六个位置属性

        //标题名字
        string mTitleName;
        public string TitleName
        {
            get { return mTitleName; }
            set
            {
                mTitleName = value;
                OnPropertyChanged("TitleName");
            }
        }


        string mRangeValue;
        /// <summary>
        /// Range code splits this on spaces and takes the second word, e.g. "Fixed 10A" gives 10A.
        /// The value must therefore keep a prefix word followed by a space.
        /// </summary>
        public string RangeValue//一定要带默认前缀
        {
            get { return mRangeValue; }
            set
            {
                mRangeValue = value;
                OnPropertyChanged("RangeValue");
            }
        }

        //显示的单位
        string mUnitStr;
        public string UnitStr
        {
            get { return mUnitStr; }
            set
            {
                mUnitStr = value;
                OnPropertyChanged("UnitStr");
            }
        }
        //基础单位，比如VDC,或者是ohm
        public string BaseUnit;
        //标准单位
        public string StandUnit { get; set; }

        //测量出来的数字
        string mMeasureStr;
        public string MeasureStr
        {
            get { return mMeasureStr; }
            set
            {
                mMeasureStr = value;
                OnPropertyChanged("MeasureStr");
            }
        }

        #endregion 

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with the given name, which must equal the property's name for a binding
        /// on that property to refresh.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Hides only the null and Hz indicators. The rear and shift states and all texts are left
        /// as they are.
        /// </summary>
        public void Clear()
        {
            State_null = Visibility.Hidden;
            State_hz = Visibility.Hidden;
        }
    }
}
