using System.Collections.Generic;
using System.Windows;

namespace b_Setup.AWSStep
{
    /// <summary>
    /// PLCSettingStep.xaml 的交互逻辑
    /// </summary>
    public partial class PLCSettingStep : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Stays as set here until SetInstallPath is called. Both save paths are built from it.
        /// </summary>
        private string installFilePath = "";

        // new一个事件处理
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();

        public event PreviousClickEventArgs PreviousClick;

        public PLCSettingStep()
        {
            InitializeComponent();
        }

        public void SetLineIP(string PLCIP, string StationNO)
        {
            txtPLCIP.Text = PLCIP;
            txtStationNo.Text = StationNO;
        }

        public void SetInstallPath(string installFilePath)
        {
            this.installFilePath = installFilePath;
        }

        /// <summary>
        /// AutoScale 的 PLC 写在 installFilePath\AWS\Debug 下两个文件的 MMicroScale01 上
        /// </summary>
        private void SavePLCIP()
        {
            // Only the MMicroScale01 device entry is changed in each file.
            List<string> name = new List<string> { "MMicroScale01" };
            // Both files get the same IP and station number so they stay in step.
            SetupControl.PLCSettingStep.SavePLCIP(installFilePath + @"\AWS\Debug\DeviceSettings.xml", name, txtPLCIP.Text.Trim(), txtStationNo.Text.Trim());
            SetupControl.PLCSettingStep.SavePLCIP(installFilePath + @"\AWS\Debug\DeviceSource.xml", name, txtPLCIP.Text.Trim(), txtStationNo.Text.Trim());
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SavePLCIP();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next saves on its own, so the user does not have to press Save first.
            SavePLCIP();
            if (NextClick != null)
            {
                NextClick(this);
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PreviousClick != null)
            {
                PreviousClick();
            }
        }
    }
}
