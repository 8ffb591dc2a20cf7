using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using b_Setup.Common;

namespace b_Setup.AWSStep
{
    /// <summary>
    /// MachineStep.xaml 的交互逻辑
    /// </summary>
    public partial class MachineStep : System.Windows.Controls.UserControl
    {
        // new一个事件处理
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();

        public event PreviousClickEventArgs PreviousClick;

        /// <summary>
        /// The same helper both reads the config in getconfig and writes it back in updateConfig.
        /// </summary>
        ConfigHelper ch = new ConfigHelper();
        /// <summary>
        /// Set by getconfig. updateConfig writes back to whichever file was last read here.
        /// </summary>
        string file = "";

        public MachineStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 读取 AutoScale.exe 配置的 DBIP、MachineID、BU_Code，线别显示选择的线号
        /// </summary>
        public void getconfig(string file, LineNoEnum LineNo)
        {
            this.file = file;
            // The line shows as its enum number; for example, Line_No_3 shows as "3".
            txtLineNo.Text = ((int)LineNo).ToString();
            try
            {
                if (File.Exists(file))
                {
                    Dictionary<string, string> dic = ch.GetAppConfigs(file);
                    // A key missing from the file leaves its text box as it was.
                    if (dic.ContainsKey("DBIP"))
                        txtDBName.Text = dic["DBIP"];
                    if (dic.ContainsKey("MachineID"))
                        txtMachineID.Text = dic["MachineID"];
                    if (dic.ContainsKey("BU_Code"))
                        txtFactoy.Text = dic["BU_Code"];
                }
                else
                {
                    MessageBox.Show("AutoScale.exe 配置文件不存在");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void updateConfig()
        {
            try
            {
                if (File.Exists(file))
                {
                    // LineNo is written as well. getconfig does not read it; its box is filled
                    // from the selected line instead.
                    Dictionary<string, string> TempProcessinfoDic = new Dictionary<string, string>();
                    TempProcessinfoDic.Add("DBIP", txtDBName.Text.Trim());
                    TempProcessinfoDic.Add("MachineID", txtMachineID.Text.Trim());
                    TempProcessinfoDic.Add("BU_Code", txtFactoy.Text.Trim());
                    TempProcessinfoDic.Add("LineNo", txtLineNo.Text.Trim());
                    ch.UpdateAppConfig(TempProcessinfoDic, file);
                }
                else
                {
                    MessageBox.Show("AutoScale.exe 配置文件不存在");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // A save error is shown in a message box, but Next still goes on to the next page.
            updateConfig();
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
