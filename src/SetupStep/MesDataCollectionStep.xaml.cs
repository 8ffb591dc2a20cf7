/*
 * Wizard step page for the MES, ERP transfer, packing scale, label printing and data collection
 * settings of AutoWeighingSystem.exe, read and written as string key/value pairs through
 * ConfigHelper. getconfig maps each known key onto a checkbox or text box, and a stored "Y" checks
 * the matching box. updateConfig reverses this: it writes "Y" or "N" for each checkbox and the
 * trimmed text for each other box, then reloads the page. Next saves and then raises NextClick
 * with the step itself; Previous raises PreviousClick without saving. File and helper errors
 * appear in a message box and are not rethrown.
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
    /// MesDataCollectionStep.xaml 的交互逻辑
    /// </summary>
    public partial class MesDataCollectionStep : UserControl
    {
        public delegate void NextClickEventArgs(Object obj);
        /// <summary>
        /// Subscribers receive this step. With none attached, the click only saves.
        /// </summary>
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        /// <summary>
        /// Raised without saving the page.
        /// </summary>
        public event PreviousClickEventArgs PreviousClick;

        ConfigHelper ch = new ConfigHelper();

        public MesDataCollectionStep()
        {
            InitializeComponent();
        }

        public void getconfig()
        {
            try
            {
                string strfileNeedMod = RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\AutoWeighingSystem.exe";
                if (File.Exists(strfileNeedMod))
                {
                    // Keys not listed below are ignored. Keys absent from the file leave their
                    // controls unchanged.
                    Dictionary<string, string> dic = ch.GetAppConfigs(strfileNeedMod);
                    foreach (string key in dic.Keys)
                    {
                        switch (key)
                        {
                            case "MESExist":
                                // The comparison is exact and case-sensitive: only "Y" checks the
                                // box, while "N", "y", an empty string or any other value clears
                                // it.
                                if (dic[key] == "Y")
                                    cbIsMES.IsChecked = true;
                                else
                                    cbIsMES.IsChecked = false;
                                break;
                            case "TransferDataToERP":
                                if (dic[key] == "Y")
                                    cbIsERP.IsChecked = true;
                                else
                                    cbIsERP.IsChecked = false;
                                break;
                            case "PackingScaleExist":
                                if (dic[key] == "Y")
                                    cbIsPackageScale.IsChecked = true;
                                else
                                    cbIsPackageScale.IsChecked = false;
                                break;
                            case "PrintPackingLabel":
                                if (dic[key] == "Y")
                                    cbIsPrintPackage.IsChecked = true;
                                else
                                    cbIsPrintPackage.IsChecked = false;
                                break;
                            case "PrintName":
                                // Free text, shown exactly as stored, with no trimming on load.
                                txtPrintName.Text = dic[key];
                                break;
                            case "DataCollection":
                                if (dic[key] == "Y")
                                    cbIsDataCollection.IsChecked = true;
                                else
                                    cbIsDataCollection.IsChecked = false;
                                break;
                            case "MixingCollectionTime":
                                // The six timing values are copied as text with no numeric check,
                                // so a non-numeric value round-trips unchanged.
                                txtmixingTimes.Text = dic[key];
                                break;
                            case "MixingSliceTime":
                                txtMixingsliceTimes.Text = dic[key];
                                break;
                            case "ColdCollectionTime":
                                txtCoolingTimes.Text = dic[key];
                                break;
                            case "DataCollectionIntervalTime":
                                txtCollectionInterval.Text = dic[key];
                                break;
                            case "TemperatureTime":
                                txtMixerCollectionTime.Text = dic[key];
                                break;
                            case "TemperatureIntervalTime":
                                txtMixerCollectionInterval.Text = dic[key];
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
                    // The twelve keys are fixed and distinct, so Add never throws for a duplicate.
                    Dictionary<string, string> TempProcessinfoDic = new Dictionary<string, string>();
                    // IsChecked is a nullable bool. If a checkbox is in the indeterminate state,
                    // Value throws and the catch below shows the message. Nothing reaches
                    // UpdateAppConfig in that case, because that call comes after all the Adds.
                    TempProcessinfoDic.Add("MESExist", (cbIsMES.IsChecked.Value ? "Y" : "N"));
                    TempProcessinfoDic.Add("TransferDataToERP", (cbIsERP.IsChecked.Value ? "Y" : "N"));
                    TempProcessinfoDic.Add("PackingScaleExist", (cbIsPackageScale.IsChecked.Value ? "Y" : "N"));
                    TempProcessinfoDic.Add("PrintPackingLabel", (cbIsPrintPackage.IsChecked.Value ? "Y" : "N"));
                    TempProcessinfoDic.Add("PrintName", txtPrintName.Text.Trim());
                    TempProcessinfoDic.Add("DataCollection", (cbIsDataCollection.IsChecked.Value ? "Y" : "N"));
                    // Timing boxes are trimmed, so " 30 " is saved as "30".
                    TempProcessinfoDic.Add("MixingCollectionTime", txtmixingTimes.Text.Trim());
                    TempProcessinfoDic.Add("MixingSliceTime", txtMixingsliceTimes.Text.Trim());
                    TempProcessinfoDic.Add("ColdCollectionTime", txtCoolingTimes.Text.Trim());
                    TempProcessinfoDic.Add("DataCollectionIntervalTime", txtCollectionInterval.Text.Trim());
                    TempProcessinfoDic.Add("TemperatureTime", txtMixerCollectionTime.Text.Trim());
                    TempProcessinfoDic.Add("TemperatureIntervalTime", txtMixerCollectionInterval.Text.Trim());
                    ch.UpdateAppConfig(TempProcessinfoDic, strfileNeedMod);
                    // Reloads the page from the file after the write so the controls match what
                    // getconfig reads back.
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
            // Errors stay inside updateConfig, so the wizard moves on even if saving failed.
            updateConfig();

            if (NextClick != null)
                NextClick(this);

        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Does not save. Edits are written only when Next is pressed.
            if (PreviousClick != null)
                PreviousClick();
        }
    }
}
