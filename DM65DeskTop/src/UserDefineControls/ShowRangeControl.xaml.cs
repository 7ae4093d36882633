/*
 * Draws a range marker whose length is set in sixths of the control's Width, with a text label
 * centred over it. Setting RangeCount moves the end of line2 and line3. Setting RangeStr changes
 * the text. Both setters recentre the label on line3's end point.
 */
using System.Windows;
using System.Windows.Controls;

namespace DM65DeskTop.UserDefineControls
{
    /// <summary>
    /// ShowRangeControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowRangeControl : UserControl
    {
        public ShowRangeControl()
        {
            InitializeComponent();
        }

        private int rangeCount = 6;
        public int RangeCount
        {
            set
            {
                rangeCount = value;
                // Example: with Width 300 and a count of 4 the end sits at x = 200; a count of 6
                // spans the whole width. The count is not range-checked.
                double x1Location = ((this.Width / 6) * rangeCount);
                line2.X1 = x1Location;
                line2.X2 = x1Location;
                line3.X2 = x1Location;
                rangeText.Margin = new Thickness()
                {
                    Left = (line3.X2 - rangeText.ActualWidth) / 2,
                    Top = rangeText.Margin.Top
                };
            }
            get { return rangeCount; }
        }

        private string rangeStr;
        public string RangeStr
        {
            set
            {
                rangeStr = value;
                rangeText.Text = value;

                // The centring uses rangeText.ActualWidth as measured in the last layout pass.
                rangeText.Margin = new Thickness()
                {
                    Left = (line3.X2 - rangeText.ActualWidth) / 2,
                    Top = rangeText.Margin.Top
                };
            }
            get { return rangeStr; }
        }
    }
}
