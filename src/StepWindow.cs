using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace b_Setup
{
    /// <summary>
    /// 安装向导窗口的共用部分：最小化、关闭、拖动窗口，以及选中的步驟頁
    /// </summary>
    public class StepWindow : Window
    {
        public StepWindow()
        {
            // A left-button press anywhere on the window body starts a drag.
            MouseLeftButtonDown += Window_MouseLeftButtonDown;
        }

        #region Window Event
        protected void minButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        protected void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the button state is checked
            // first.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        #endregion

        /// <summary>
        /// 选中的步驟頁的名称，没有选中时为 null
        /// </summary>
        protected static string SelectedStepName(TabControl menuTabControl)
        {
            int idStep = menuTabControl.SelectedIndex;
            if (idStep < 0)
                return null;
            // Assumes every item is a TabItem. The wizards' switches compare against the Name
            // returned here.
            TabItem item = (TabItem)menuTabControl.Items[idStep];
            return item.Name;
        }
    }
}
