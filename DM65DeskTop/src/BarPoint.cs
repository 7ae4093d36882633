/*
 * A two-value point whose X and Y setters raise PropertyChanged with the property's name, so bound
 * views refresh on each assignment, even when the value is unchanged. The constructor sets the
 * fields directly and raises nothing.
 */
using System.ComponentModel;

namespace DM65DeskTop
{
    /// <summary>
    /// 柱状图的点
    /// </summary>
    public class BarPoint<T1, T2> : INotifyPropertyChanged
    {
        T1 _x;
        T2 _y;

        public BarPoint(T1 p_x, T2 p_y)
        {
            _x = p_x;
            _y = p_y;
        }

        public T1 X
        {
            get { return _x; }
            set
            {
                _x = value;
                OnPropertyChange("X");
            }
        }

        public T2 Y
        {
            get { return _y; }
            set
            {
                _y = value;
                OnPropertyChange("Y");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChange(string propertyName)
        {
            // With no handler attached there is nothing to notify.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
