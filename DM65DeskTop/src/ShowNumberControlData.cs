using DM65DeskTop.UserDefineControls;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace DM65DeskTop
{
    /// <summary>
    /// Holds a number the user edits one digit at a time. CurrentCursorIndex is the power of ten
    /// that Up and Down add or take away: 0 is the units digit, positive values move left of the
    /// point and negative values move right of it.
    /// </summary>
    public class ShowNumberControlData
    {
        public bool IsShow;
        double maxValue;
        double minValue;
        string unit;

        public double currentValue;
        //当前分辨率,也是对于的小数点位数
        int CurrentCursorIndex;
        int DotCount_h;
        int DotCount_f;
        //初始设定的值
        public string DefaultValue { get; set; }
        int ControlPosIndex = -1;

        public ShowNumberControlData(string defaultValue, double maxValue, double minValue, string unit, int posIndex)
        {           
            this.DefaultValue = defaultValue;
            this.maxValue = maxValue;
            this.minValue = minValue;
            this.unit = unit;
            // The unit is cut out of the text before parsing, so "1.500V" with unit "V" is parsed
            // from "1.500".
            var value = ToolServer.IsNullorEmpty(unit) ? defaultValue : defaultValue.Replace(unit, "");
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out this.currentValue);

            var valueDivide = value.Split(new char[] { '.' });
            // DotCount_f counts the characters before the point, including any minus sign, and
            // DotCount_h counts the digits after it. For example, "12.345" gives 2 and 3.
            DotCount_f = valueDivide[0].Length;
            if (valueDivide.Count() > 1)
                DotCount_h = valueDivide[1].Length;
            this.ControlPosIndex = posIndex;
        }               

        public void ClickLeft()
        {
            // The cursor stops at the leftmost integer character. For a negative value that
            // character is '-', so the cursor stops one place earlier.
            if (DotCount_f - 1 == CurrentCursorIndex)
                return;
            if (currentValue < 0 && (DotCount_f - 2) == CurrentCursorIndex)
                return;
            CurrentCursorIndex++;
            UpdataToControl();
        }

        public void ClickRight()
        {
            // The cursor can move right only as far as the shown decimal digits, e.g. cursor -3
            // when DotCount_h is 3.
            if (DotCount_h == CurrentCursorIndex * -1)
                return;
            
            CurrentCursorIndex--;
            UpdataToControl();
        }

        public void ClickUp()
        {
            // The step is 10 to the power of the cursor position, so cursor -2 steps by 0.01 and
            // cursor 1 steps by 10.
            var num= Math.Pow(10, CurrentCursorIndex);
            var value = currentValue + num;
            // A maxValue of 0 means there is no upper limit. minValue works the same way in
            // ClickDown.
            if (maxValue != 0 && value > maxValue)
                return;
            currentValue = value;

            // An increment can shorten a negative integer part (-10 + 10 = 0), so the cursor is
            // pulled back to the new leftmost digit, which for a negative value follows the '-'.
            bool isNegative = ToStringValue().StartsWith("-");
            int leftmostIndex = DotCount_f - (isNegative ? 2 : 1);
            if (CurrentCursorIndex > leftmostIndex)
                CurrentCursorIndex = leftmostIndex;
            UpdataToControl();
        }

        public void ClickDown()
        {
            var num = Math.Pow(10, CurrentCursorIndex);
            var value = currentValue - num;
            if (minValue != 0 && value < minValue)
                return;
            currentValue = value;
            ToStringValue();//要及时的计算小数点位数，否则删除后调节位会出现问题

            // A decrement can shorten the integer part (10 - 1 = 9 drops to one character), so the
            // cursor is pulled back to the new leftmost digit.
            if (CurrentCursorIndex + 1 > DotCount_f)
                CurrentCursorIndex = DotCount_f - 1;
            UpdataToControl();
        }

        /// <summary>
        /// The value with DotCount_h decimals and a '.' point, so a whole number keeps its shown
        /// decimals ("2.0") and float error never reaches the text.
        /// </summary>
        public string ToStringValue()
        {
            var result = currentValue.ToString("F" + DotCount_h, CultureInfo.InvariantCulture);
            var valueDivide = result.Split(new char[] { '.' });
            DotCount_f = valueDivide[0].Length;
            return result;
        }

        /// <summary>
        /// Takes a value read from the device. The decimals of its shortest text (up to 15) become
        /// the digits shown and stepped; a whole value keeps the previous decimals. The cursor goes
        /// back to the units digit.
        /// </summary>
        public void SetDeviceValue(double value)
        {
            currentValue = value;
            var valueDivide = value.ToString("0.###############", CultureInfo.InvariantCulture).Split(new char[] { '.' });
            if (valueDivide.Count() > 1)
                DotCount_h = valueDivide[1].Length;
            CurrentCursorIndex = 0;
            UpdataToControl();
        }

        /// <summary>
        /// 用于在第一次显示的时候根据当前的值去适配当前数字
        /// </summary>
        public void ShowToControl()
        {
            // The single shared control is pointed at this data. It is made visible only when
            // IsShow is set; otherwise its visibility is left as it was.
            var control = MainWindow.showPanel.showNumberControl;
            control.ControlIndex = ControlPosIndex;
            var value = ToStringValue();
            control.SetCharList(value, this.CurrentCursorIndex, this.unit);
            control.numberData = this;
            if (IsShow)
                control.Visibility = Visibility.Visible;
        }

        public void Clear()
        {
            MainWindow.showPanel.showNumberControl.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 将值或者小数位发生变化后，通知到控件数据有变化
        /// </summary>
        public void UpdataToControl()
        {
            var control = MainWindow.showPanel.showNumberControl;
            var value = ToStringValue();
            control.SetCharList(value, this.CurrentCursorIndex, this.unit);
        }
    }
}
