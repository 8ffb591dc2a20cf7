using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

namespace b_Setup
{
    /// <summary>
    /// Setup.xaml 的交互逻辑：AutoWeighingSystem 安装向导
    /// </summary>
    public partial class Setup : StepWindow
    {
        //預計線別
        private LineNoEnum LineNO = LineNoEnum.Line_No_1;

        public Setup()
        {
            InitializeComponent();
            uFilePathStep.NextClick += Setup_NextClick;
            uCopyStep.NextClick += CopyStep_NextClick;
            uCopyStep.PreviousClick += Setup_PreviousClick;
            uDBStep.NextClick += Setup_NextClick;
            uDBStep.PreviousClick += Setup_PreviousClick;
            uPLCSettingStep.NextClick += Setup_NextClick;
            uPLCSettingStep.PreviousClick += Setup_PreviousClick;
            uMachineStep.NextClick += Setup_NextClick;
            uMachineStep.PreviousClick += Setup_PreviousClick;
            uScaleTypeStep.NextClick += Setup_NextClick;
            uScaleTypeStep.PreviousClick += Setup_PreviousClick;
            uMesDataCollectionStep.NextClick += Setup_NextClick;
            uMesDataCollectionStep.PreviousClick += Setup_PreviousClick;
            uProcessStep.PreviousClick += Setup_PreviousClick;
            uProcessStep.InstallComplate += uProcessStep_InstallComplate;
        }

        /// <summary>
        /// 安装完成：建立桌面快捷方式，关闭向导
        /// </summary>
        private void uProcessStep_InstallComplate()
        {
            // This is the same exe path that the machine page reads its config from.
            ShortCut.CreateDesktopLink("AutoWeighingSystem", RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\AutoWeighingSystem.exe");
            // The shortcut script runs in the background, so the window may close before the
            // shortcut exists.
            this.Close();
        }

        /// <summary>
        /// 步驟頁的下一步
        /// </summary>
        private void Setup_NextClick(object obj)
        {
            try
            {
                // Leaving the Copy page is done by CopyStep_NextClick, which also records the
                // line, and the process page ends the wizard through InstallComplate.
                switch (SelectedStepName(menuTabControl))
                {
                    case "tabiFilePath":
                        tabiCopy.IsSelected = true;
                        break;
                    // Case names must match the TabItem names exactly; tabidb is all lower case.
                    case "tabidb":
                        tabiplcsetting.IsSelected = true;
                        break;
                    case "tabiplcsetting":
                        tabiMachineSetting.IsSelected = true;
                        break;
                    case "tabiMachineSetting":
                        tabiScaleType.IsSelected = true;
                        break;
                    case "tabiScaleType":
                        tabiMesDataCollection.IsSelected = true;
                        break;
                    case "tabiMesDataCollection":
                        tabiProcess.IsSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 步驟頁的下一步
        /// </summary>
        private void CopyStep_NextClick(LineNoEnum LineNo)
        {
            // Stored before the tab changes, because the machine page reads it on SelectionChanged.
            LineNO = LineNo;
            tabidb.IsSelected = true;
        }

        /// <summary>
        /// 步驟頁的上一步
        /// </summary>
        private void Setup_PreviousClick()
        {
            try
            {
                switch (SelectedStepName(menuTabControl))
                {
                    case "tabiCopy":
                        tabiFilePath.IsSelected = true;
                        break;
                    case "tabidb":
                        tabiCopy.IsSelected = true;
                        break;
                    case "tabiplcsetting":
                        tabidb.IsSelected = true;
                        break;
                    case "tabiMachineSetting":
                        tabiplcsetting.IsSelected = true;
                        break;
                    case "tabiScaleType":
                        tabiMachineSetting.IsSelected = true;
                        break;
                    case "tabiMesDataCollection":
                        tabiScaleType.IsSelected = true;
                        break;
                    case "tabiProcess":
                        tabiMesDataCollection.IsSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // SelectionChanged also bubbles up from lists and combo boxes inside the step
                // pages. Only a change coming from a tab control drives the steps.
                if (e.Source is TabControl)
                {
                    switch (SelectedStepName(menuTabControl))
                    {
                        case "tabiCopy":
                            // The archive is read from the wizard's own folder. BaseDirectory
                            // already ends with a separator, so none is added here.
                            uCopyStep.UnZipFile(AppDomain.CurrentDomain.BaseDirectory + "AutoWeighingSystem.zip");
                            break;
                        case "tabidb":
                            // The database names come from the shared values, not from what the
                            // copy page showed.
                            uDBStep.SetDBIP(RealTimeValue.LocalDBName, RealTimeValue.LocalMaterialDBName, true);
                            break;
                        case "tabiplcsetting":
                            uPLCSettingStep.GetPLCIP();
                            break;
                        case "tabiMachineSetting":
                            // The LED board IP and machine ID come from the installed config, so
                            // that Next does not write them back blank.
                            string exe = RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\AutoWeighingSystem.exe";
                            // If the exe is missing, the dictionary is empty, so both values fall
                            // back to empty text.
                            Dictionary<string, string> dic = File.Exists(exe) ? new ConfigHelper().GetAppConfigs(exe) : new Dictionary<string, string>();
                            // The hosts are taken from the DB page's text boxes as they stand, so
                            // edits made there carry over.
                            uMachineStep.SetIP(uDBStep.txtLocalHost.Text, uDBStep.txtRemoteHost.Text,
                                dic.ContainsKey("LEDboardIP") ? dic["LEDboardIP"] : "",
                                dic.ContainsKey("MachineID") ? dic["MachineID"] : "");
                            uMachineStep.getconfig();
                            // The line text is set last, after SetIP and getconfig, so the chosen
                            // line is what shows.
                            uMachineStep.txtLineNo.Text = ((int)LineNO).ToString();
                            break;
                        case "tabiScaleType":
                            uScaleTypeStep.getconfig();
                            break;
                        case "tabiMesDataCollection":
                            uMesDataCollectionStep.getconfig();
                            break;
                        case "tabiProcess":
                            uProcessStep.getconfig();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
