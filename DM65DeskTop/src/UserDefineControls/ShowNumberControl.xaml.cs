/*
 * Draws a numeric value and its unit as one text block per character on a canvas, highlights one
 * digit as the editable one, and places the text frame and a selection rectangle over six slots.
 * SetCharList rebuilds the blocks through SetValueString and CreateUserText, marks the selected
 * digit, and then re-applies ControlIndex so the resized frame is placed again. Character width
 * comes from the frame's current width, so each call is sized from the last layout. Clear drops
 * numberData, which the main window's arrow keys check before editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DM65DeskTop.UserDefineControls
{
	/// <summary>
	/// ShowNumberControl.xaml 的交互逻辑
	/// </summary>
	public partial class ShowNumberControl
	{
		/// <summary>
		/// Assigned here only to null, by Clear; the main window's arrow keys act only when it is
		/// non-null.
		/// </summary>
		public ShowNumberControlData numberData;
		/// <summary>
		/// Holds one block per character on canvas_control, in display order, so a character index
		/// is also a list index.
		/// </summary>
		private List<UserText> textList = new List<UserText>();

		/// <summary>
		/// 单个数值所在位置(0,1,2,3,4,5)，设置改值自动刷新整个框架位置，在设置值时应先设置索引然后绑定显示值，
		/// 因为绑定显示值时会改变框架整体大小和间距
		/// </summary>
		private int controlIndex;
		/// <summary>
		/// 构造方法
		/// </summary>
		public ShowNumberControl()
		{
			InitializeComponent();
		}
		/// <summary>
		/// 清除绑定的显示值，并且隐藏控件
		/// </summary>
		public void Clear()
		{
			numberData = null;
            this.Visibility = Visibility.Hidden;
		}
		/// <summary>
		/// 设置显示数值
		/// </summary>
		/// <param name="strValue">显示数值</param>
		/// <param name="selectCharIndex">选中字符索引，从后向前</param>
		public void SetCharList(string strValue,int selectCharIndex, string unit)
		{
			// The unit is drawn after the digits but is not counted when the selected digit is
			// located.
			var charList = (strValue + unit).ToList();
			SetValueString(charList);

			// The index counts outward from the dot. For "1.2321", index 0 gives 1-1 = 0, the '1';
			// index -1 gives 1+1 = 2, the first fraction digit. Without a dot, "132" with index 0
			// gives 3-1-0 = 2, the last digit. A negative result is clamped to 0.
			int selectIndex = strValue.Length;
			if (strValue.Contains("."))
			{
				int tdotIndex = strValue.IndexOf('.');
				if (selectCharIndex >= 0)
				{
					selectIndex = tdotIndex - (selectCharIndex + 1);
				}
				else
				{
					selectIndex = tdotIndex - (selectCharIndex);
				}
			}
			else
			{
				selectIndex = (strValue.Length - 1 - selectCharIndex);
			}
			if (selectIndex<0)
			{
				selectIndex = 0;
			}
			textList[selectIndex].IsSelectItem = true;
            //使之更新位置
            ControlIndex = controlIndex;
		}
		/// <summary>
		/// 显示数值
		/// </summary>
		/// <param name="charList">传递格式为 “1.2321V”“132.232V”</param>
		private void SetValueString(List<char> charList)
		{
			if (!charList.Any())
			{
				return;
			}
			// perWidth is read before rec is resized and before textList is cleared, so it uses
			// the previous width and count.
			var perWidth = GetPerWidth();

			//清空数据
			foreach (var userText in textList)
			{
				canvas_control.Children.Remove(userText);
			}
			textList.Clear();
			//计算画布宽度
			int realCharListCount = charList.Count;
			// The frame gets at least 6 slots plus one empty slot at each side: "1.2321V" (7
			// chars) gives 9 slots, and "12V" gives 8.
			if (realCharListCount<6)
			{
				realCharListCount = 6;
			}
			realCharListCount += 2;
			rec.Width = perWidth * realCharListCount;

			if (charList.Count<6)
			{
				// Short values are centred: 3 chars start at slot (6-3)/2+1 = 2 with integer
				// division, filling slots 2 to 4.
				int indexPos = (6 - charList.Count)/2 + 1;
				for (int i = 0; i < charList.Count; i++)
				{
					CreateUserText(charList[i], indexPos, perWidth);
					indexPos++;
				}
			}
			else
			{
				// Longer values start at slot 1, leaving slot 0 as a margin.
				int indexPos = 1;
				for (int i = 0; i < charList.Count; i++)
				{
					CreateUserText(charList[i], indexPos, perWidth);
					indexPos++;
				}
			}
		}

		private void CreateUserText(char value,int index,double perWidth)
		{
			var userText = new UserText();
			userText.Text = value.ToString();
			// Only ASCII digits are flagged; '.', '-' and unit letters are not.
			if (value >= '0' && value <= '9')
			{
				userText.IsNumber = true;
			}
			userText.SetPosIndex(index, perWidth);
			textList.Add(userText);
			canvas_control.Children.Add(userText);
		}

		/// <summary>
		/// 计算每个占据长度
		/// </summary>
		/// <returns></returns>
		private double GetPerWidth()
		{
			double width = 10;
			// Slot width divides rec by 8 when fewer than 6 blocks exist, otherwise by count + 2,
			// matching the slot count SetValueString gives rec. A rec 180 wide with 7 blocks gives
			// 180/9 = 20.
			if (!textList.Any() || textList.Count<6)
			{
				width = rec.Width / 8;
			}
			else
			{
				width = rec.Width / (textList.Count + 2);
			}
			return width;
		}
        /// <summary>
        /// 所控制数值所在位置索引(0,1,2,3,4,5)
        /// </summary>
        public int ControlIndex
        {
            get => controlIndex;
            set
            {
                // Values outside 0..5 are ignored, leaving the index and layout unchanged.
                if (value > 5 || value < 0)
                {
                    return;
                }
                controlIndex = value;
                //改变框架控件位置
                Thickness thickness;

                thickness = new Thickness();
                thickness.Top = 0;

                //计算框架左侧边距
                var perWidth = canvas.Width / 6;
                double left = 0;
                if (controlIndex == 0)
                {
                    left = 0;
                }
                else if (controlIndex == 5)
                {
                    left = canvas.Width - rec.Width;
                }
                else
                {
                    left = perWidth * controlIndex - (rec.Width - perWidth) / 2;
                }
                thickness.Left = left;
                canvas_control.Margin = thickness;

                //改变选中框位置
                var backMargin = rec_1.Margin;
                // rec_1 is centred within its slot regardless of rec: with slots of 50 and rec_1
                // 30 wide, index 2 gives 100 + 10 = 110.
                backMargin.Left = perWidth * controlIndex + (perWidth - rec_1.Width) / 2;
                rec_1.Margin = backMargin;
            }
        }
	}
}
