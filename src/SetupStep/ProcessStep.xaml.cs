/*
 * Lets the user switch three options of the installed AutoWeighingSystem program and stores them
 * in that program's app config before moving on. getconfig reads the settings through ConfigHelper
 * and sets the checkboxes. updateConfig writes the checkbox states back as Y or N, then calls
 * getconfig again. Next saves and then raises NextClick and InstallComplate, while Previous only
 * raises PreviousClick. The constructor loads nothing, so the host must call getconfig to fill the
 * boxes.
 */
using b_Setup.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace b_Setup.SetupStep
{
    /// <summary>
    /// ProcessStep.xaml 的交互逻辑
    /// </summary>
    public partial class ProcessStep : UserControl
    {
        /// <summary>
        /// One helper instance serves both the read and the write path.
        /// </summary>
        ConfigHelper ch = new ConfigHelper();
        public ProcessStep()
        {
            InitializeComponent();
        }

        public void getconfig()
        {
            try
            {
                // The config is found through the exe path under the chosen install folder;
                // updateConfig builds the same path.
                string path = RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\AutoWeighingSystem.exe";
                if (File.Exists(path))
                {
                    Dictionary<string, string> dic = ch.GetAppConfigs(path);
                    // Only the three known keys are applied; a key absent from the config leaves
                    // its checkbox in its current state.
                    foreach (var key in dic.Keys)
                    {
                        switch (key)
                        {
                            case "FormulaNeedVerify":
                                {
                                    // Only the exact string "Y" checks the box; "y", "N" or an
                                    // empty value unchecks it.
                                    if (dic[key] == "Y")
                                        cbFormulaNeedVerify.IsChecked = true;
                                    else
                                        cbFormulaNeedVerify.IsChecked = false;
                                    break;
                                }
                            case "UseAutomaticControl":
                                {
                                    if (dic[key] == "Y")
                                        cbUseAutomaticControl.IsChecked = true;
                                    else
                                        cbUseAutomaticControl.IsChecked = false;
                                    break;
                                }
                            case "DataCollectionUseMysql":
                                {
                                    if (dic[key] == "Y")
                                        cbDataCollectionUseMysql.IsChecked = true;
                                    else
                                        cbDataCollectionUseMysql.IsChecked = false;
                                    break;
                                }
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
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        public event PreviousClickEventArgs PreviousClick;

        public delegate void InstallComplateClickEventArgs();
        public event InstallComplateClickEventArgs InstallComplate;

        private void updateConfig()
        {
            try
            {
                string path = RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\AutoWeighingSystem.exe";
                if (File.Exists(path))
                {
                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    // A checked box is stored as "Y" and an unchecked one as "N", matching what
                    // getconfig reads.
                    dic.Add("FormulaNeedVerify", cbFormulaNeedVerify.IsChecked.Value ? "Y" : "N");
                    dic.Add("UseAutomaticControl", cbUseAutomaticControl.IsChecked.Value ? "Y" : "N");
                    dic.Add("DataCollectionUseMysql", cbDataCollectionUseMysql.IsChecked.Value ? "Y" : "N");
                    ch.UpdateAppConfig(dic, path);
                    // Reading back straight after writing makes the boxes show what the config now
                    // holds.
                    getconfig();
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
            updateConfig();
            // Each event is raised only when it has subscribers; NextClick passes this step as its
            // argument.
            if (this.NextClick != null)
            {
                NextClick(this);
            }
            // InstallComplate fires after NextClick, and both fire even when saving failed,
            // because updateConfig only shows its errors.
            if (this.InstallComplate != null)
            {
                InstallComplate();
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Going back skips updateConfig, so changes made on this step are not saved.
            if (this.PreviousClick != null)
            {
                PreviousClick();
            }
        }

    }
}
