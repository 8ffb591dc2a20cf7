/*
 * First setup step: it keeps RealTimeValue.installFilePath equal to the path text box, seeded from
 * the box's initial text and updated when a folder is picked in the browse dialog. On Next it
 * raises NextClick with MicroScale when the micro radio button is checked and MainScale otherwise.
 */
using b_Setup.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using WinForm = System.Windows.Forms;

namespace b_Setup.SetupControl
{
    /// <summary>
    /// FilePathStep.xaml 的交互逻辑
    /// </summary>
    public partial class FilePathStep : UserControl
    {
        /// <summary>
        /// 下一个步骤的控制句柄
        /// </summary>
        public event Action<ScaleCodeEnum> NextClick;

        public FilePathStep()
        {
            InitializeComponent();
            RealTimeValue.installFilePath = txtFilePath.Text;
        }

        private void btnBrowser_Click(object sender, RoutedEventArgs e)
        {
            WinForm.FolderBrowserDialog folderBrowserDialog = new WinForm.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == WinForm.DialogResult.OK)
            {
                string strResult = folderBrowserDialog.SelectedPath;
                txtFilePath.Text = strResult;
                RealTimeValue.installFilePath = txtFilePath.Text;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (NextClick != null)
            {
                // IsChecked is a nullable bool, so an unset button (null) counts as unchecked and
                // gives MainScale.
                NextClick(rbtnMicro.IsChecked == true ? ScaleCodeEnum.MicroScale : ScaleCodeEnum.MainScale);
            }
        }
    }
}
