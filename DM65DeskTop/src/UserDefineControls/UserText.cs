/*
 * A TextBlock for one displayed character that records whether it is a digit and switches between
 * normal and highlighted colours. SetPosIndex places it by a left margin from its slot index.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DM65DeskTop.UserDefineControls
{
	/// <summary>
	/// 自定义颜色
	/// </summary>
	public class UserText : TextBlock
	{
		private bool isSelectItem;

		public bool IsNumber
		{
			get;
			set;
		}

		public bool IsSelectItem
		{
			get => isSelectItem;
			set
			{
				isSelectItem = value;
				if (isSelectItem)
				{
					this.Foreground = new SolidColorBrush(Colors.Black);
					this.Background = new SolidColorBrush(Colors.White);
				}
				else
				{
					this.Foreground = new SolidColorBrush(Colors.White);
					this.Background = new SolidColorBrush(Colors.Transparent);
				}
			}
		}
		public void SetPosIndex(int index,double perWidth)
		{
			// Slot index times slot width gives the left offset, so slot 2 at width 20 is 40; the
			// top is fixed at 3.
			Thickness thickness = new Thickness()
			{
				Left = perWidth * index,
				Top = 3
			};
			this.Margin = thickness;
		}
	}
}
