/*
 * A wizard page where the user picks an install folder with a Windows Forms folder dialog. The
 * path is shown in txtFilePath and pushed to the host through FolderBrowserPathChange, and
 * NextClick hands this page to the host.
 */
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

namespace b_Setup.AWSStep
{
    /// <summary>
    /// FilePathStep.xaml 的交互逻辑
    /// </summary>
    public partial class FilePathStep : System.Windows.Controls.UserControl
    {
        // new一个事件处理
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void FolderBrowserPathEventArgs(string Path);
        public event FolderBrowserPathEventArgs FolderBrowserPathChange;

        public FilePathStep()
        {
            InitializeComponent();
        }

        private void btnBrowser_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // Only an OK result updates the text box and raises the event. Cancelling leaves the
            // earlier path in place.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = dialog.SelectedPath;
                this.txtFilePath.Text = path;
                if (FolderBrowserPathChange != null)
                {
                    FolderBrowserPathChange(path);
                }
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (NextClick != null)
            {
                NextClick(this);
            }
        }
    }
}
