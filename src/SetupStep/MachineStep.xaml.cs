/*
 * Wizard step page that shows and edits machine settings which ConfigHelper reads and writes for
 * AutoWeighingSystem.exe under the install path. The host fills the database, remote, LED board
 * and machine ID boxes through SetIP, and getconfig fills the remaining boxes from the stored
 * values. Pressing Next runs updateConfig, which gathers all eight fields into a dictionary,
 * passes it to ConfigHelper.UpdateAppConfig and reloads the page, then raises NextClick. Previous
 * only raises PreviousClick. Errors from either file step appear in a message box and are not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using b_Setup.Common;

namespace b_Setup.SetupStep
{
    /// <summary>
    /// MachineStep.xaml 的交互逻辑
    /// </summary>
    public partial class MachineStep : UserControl
    {
        public delegate void NextClickEventArgs(Object obj);
        /// <summary>
        /// Raised after Next has run updateConfig. The step passes itself so the host can tell
        /// which page finished. If nothing is subscribed, the null check in btnNext_Click skips the
        /// call.
        /// </summary>
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        /// <summary>
        /// Raised by Previous without saving the current fields.
        /// </summary>
        public event PreviousClickEventArgs PreviousClick;

        ConfigHelper ch = new ConfigHelper();

        public MachineStep()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Fills the four boxes that getconfig leaves alone, so these values come from the caller
        /// rather than the file. The next updateConfig writes them.
        /// </summary>
        public void SetIP(string DBIP, string RemoteIP, string LEDboardIP, string MachineID)
        {
            txtDBName.Text = DBIP;
            txtRemoteIP.Text = RemoteIP;
            txtledIP.Text = LEDboardIP;
            txtMachineID.Text = MachineID;
        }
        public void getconfig()
        {
            try
            {
                // The path is rebuilt from RealTimeValue.installFilePath on every call, so a
                // change to that value takes effect on the next read or write.
                string strfileNeedMod = RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\AutoWeighingSystem.exe";
                if (File.Exists(strfileNeedMod))
                {
                    Dictionary<string, string> dic = ch.GetAppConfigs(strfileNeedMod);

                    foreach (string key in dic.Keys)
                    {
                        switch (key)
                        {
                            // These four keys are matched but not displayed, so whatever SetIP or
                            // the user put in those boxes is kept.
                            case "DBIP":
                                break;
                            case "RemoteDBIP":
                                break;
                            case "LEDboardIP":
                                break;
                            case "WorkOrderCompletionPath":
                                txtImport.Text = dic[key];
                                break;
                            case "MachineID":
                                break;
                            case "BU_Code":
                                txtFactoy.Text = dic[key];
                                break;
                            case "Language":
                                // Only the three exact codes select a combo item. Any other value
                                // leaves the current selection as it was.
                                switch (dic[key])
                                {
                                    case "zh-CN":
                                        this.cbzhCN.IsSelected = true;
                                        break;
                                    case "zh-TW":
                                        this.cbzhTW.IsSelected = true;
                                        break;
                                    case "en-US":
                                        this.cbenUS.IsSelected = true;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case "LineNo":
                                txtLineNo.Text = dic[key];
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("AutoWeighingSystem.exe 配置文件不存在");
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from ConfigHelper, is shown and not rethrown, so
                // callers get no failure signal.
                MessageBox.Show(ex.Message);
            }
        }
        private void updateConfig()
        {
            try
            {
                string strfileNeedMod = RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\AutoWeighingSystem.exe";
                if (File.Exists(strfileNeedMod))
                {
                    // The keys are fixed and distinct, so Add cannot hit a duplicate. Every value
                    // except Language is trimmed; Language takes the combo's displayed text as is.
                    Dictionary<string, string> TempProcessinfoDic = new Dictionary<string, string>();
                    TempProcessinfoDic.Add("DBIP", txtDBName.Text.Trim());
                    TempProcessinfoDic.Add("RemoteDBIP", txtRemoteIP.Text.Trim());
                    TempProcessinfoDic.Add("LEDboardIP", txtledIP.Text.Trim());
                    TempProcessinfoDic.Add("WorkOrderCompletionPath", txtImport.Text.Trim());
                    TempProcessinfoDic.Add("MachineID", txtMachineID.Text.Trim());
                    TempProcessinfoDic.Add("BU_Code", txtFactoy.Text.Trim());
                    TempProcessinfoDic.Add("Language", cbLanguage.Text);
                    TempProcessinfoDic.Add("LineNo", txtLineNo.Text.Trim());
                    ch.UpdateAppConfig(TempProcessinfoDic, strfileNeedMod);
                    // Reloads from the file so the boxes show what is read back after the write.
                    this.getconfig();
                }
                else
                {
                    MessageBox.Show("AutoWeighingSystem.exe 配置文件不存在");
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // updateConfig catches its own errors, so NextClick is raised even when the file is
            // missing or the write failed.
            updateConfig();

            if (NextClick != null)
                NextClick(this);

        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PreviousClick != null)
                PreviousClick();
        }
    }
}
