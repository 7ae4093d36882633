/*
 * A menu button that shows one MenuButtonData. Binding stores the data and makes its menuBindData
 * the DataContext. Clear drops both. A click runs the data's Click only while data is bound and
 * visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace DM65DeskTop.UserDefineControls
{
    /// <summary>
    /// MenuButton.xaml 的交互逻辑
    /// </summary>
    public partial class MenuButton : UserControl
    {
        public MenuButtonData buttonData { get; private set; }

        public MenuButton()
        {
            InitializeComponent();
        }

        public void Clear()
        {
            buttonData = null;
            DataContext = null;
        }

        public void BindMenuData(MenuButtonData data)
        {
            buttonData = data;
            DataContext = data.menuBindData;
            // A bound number control is told to show itself through ShowToControl as soon as the
            // button is bound.
            if (buttonData.numberControlData != null)
            {
                buttonData.numberControlData.ShowToControl();
            }
        }

        public void OnMenuClick()
        {
            // After Clear there is no data, so clicks do nothing until the next bind.
            if (buttonData != null && buttonData.IsVisable)
            { 
                buttonData.Click();
            }
        }
    }
}
