/*
 * Lets the user choose the installation folder and stores it in the static
 * RealTimeValue.installFilePath, which CopyStep and DBStep build their paths from. The constructor
 * copies the text box's initial text there, so a path exists even if the user never browses. A
 * folder chosen in the dialog replaces both the box text and the stored value.
 */
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

namespace b_Setup.SetupStep
{
    /// <summary>
    /// FilePathStep.xaml 的交互逻辑
    /// </summary>
    public partial class FilePathStep : UserControl
    {
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public FilePathStep()
        {
            InitializeComponent();

            RealTimeValue.installFilePath = this.txtFilePath.Text;
        }

        private void btnBrowser_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string installFilePath = folderBrowserDialog.SelectedPath;

                this.txtFilePath.Text = installFilePath;

                RealTimeValue.installFilePath = this.txtFilePath.Text;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (this.NextClick != null)
            {
                this.NextClick(this);
            }
        }
    }
}
