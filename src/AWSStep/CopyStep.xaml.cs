/*
 * A wizard page where the user picks one of six lines and reports the choice through NextClick,
 * with PreviousClick to step back. It also shows progress text in outputTextBox. The host
 * subscribes to both events. CopyAppendText can be called from any thread because it hands the
 * append to the text box's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

namespace b_Setup.AWSStep
{
    /// <summary>
    /// CopyStep.xaml 的交互逻辑
    /// </summary>
    public partial class CopyStep : System.Windows.Controls.UserControl
    {
     
        // new一个事件处理
        public delegate void NextClickEventArgs(LineNoEnum LineNo);
        /// <summary>
        /// Raised with the chosen line number. Clicking Next does nothing when no handler is
        /// attached.
        /// </summary>
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();

        public event PreviousClickEventArgs PreviousClick;

        public CopyStep()
        {
            InitializeComponent();
        }
        

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (NextClick != null)
            {
                // The radio buttons are tested in order 1 to 6 and the first checked one wins. If
                // none is checked, NextClick is not raised.
                if (rbLine1.IsChecked.Value)
                {
                    NextClick(LineNoEnum.Line_No_1);
                }
                else if (rbLine2.IsChecked.Value)
                {
                    NextClick(LineNoEnum.Line_No_2);
                }
                else if (rbLine3.IsChecked.Value)
                {
                    NextClick(LineNoEnum.Line_No_3);
                }
                else if (rbLine4.IsChecked.Value)
                {
                    NextClick(LineNoEnum.Line_No_4);
                }
                else if (rbLine5.IsChecked.Value)
                {
                    NextClick(LineNoEnum.Line_No_5);
                }
                else if (rbLine6.IsChecked.Value)
                {
                    NextClick(LineNoEnum.Line_No_6);
                }
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PreviousClick != null)
            {
                PreviousClick();
            }
        }

        public void CopyAppendText(string strMsg)
        {
            try
            {
                // Invoke runs the append synchronously on the UI thread, so a worker thread that
                // calls this waits until the text is shown.
                this.outputTextBox.Dispatcher.Invoke(
                    new Action(delegate
                    {
                        this.outputTextBox.AppendText(strMsg + Environment.NewLine);
                        // Keeps the newest line in view.
                        this.outputTextBox.ScrollToEnd();
                    }));
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
