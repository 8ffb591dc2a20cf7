using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

namespace b_Setup
{
    /// <summary>
    /// MainSetup.xaml 的交互逻辑：主秤、微量秤的安装向导
    /// </summary>
    public partial class MainSetup : StepWindow
    {
        public MainSetup()
        {
            InitializeComponent();
            uFilePathStep.NextClick += FilePathStep_NextClick;
            uSourcePathStep.NextClick += MainSetup_NextClick;
            uSourcePathStep.PreviousClick += MainSetup_PreviousClick;
            // Copy's Next passes the selected line, which this wizard does not use.
            uCopyStep.NextClick += LineNo => MainSetup_NextClick();
            uCopyStep.PreviousClick += MainSetup_PreviousClick;
            uComputerSettingStep.NextClick += MainSetup_NextClick;
            uComputerSettingStep.PreviousClick += MainSetup_PreviousClick;
            uMainDBStep.NextClick += obj => MainSetup_NextClick();
            uMainDBStep.PreviousClick += MainSetup_PreviousClick;
            uMicroDBStep.NextClick += obj => MainSetup_NextClick();
            uMicroDBStep.PreviousClick += MainSetup_PreviousClick;
            uPLCSettingStep.NextClick += obj => MainSetup_NextClick();
            uPLCSettingStep.PreviousClick += MainSetup_PreviousClick;
        }

        /// <summary>
        /// 秤的种类对应的数据库页；另一个数据库页不显示
        /// </summary>
        private TabItem DBTab()
        {
            // MicroScale gives the micro page. Every other scale type falls back to the main page.
            return RealTimeValue.ScaleCode == ScaleCodeEnum.MicroScale ? tabiMicroDB : tabiMainDB;
        }

        /// <summary>
        /// 记录秤的种类，再到下一步
        /// </summary>
        private void FilePathStep_NextClick(ScaleCodeEnum ScaleCode)
        {
            // Stored first, because DBTab and the later pages read it.
            RealTimeValue.ScaleCode = ScaleCode;
            // Only the page for the chosen scale stays visible, and the other one collapses.
            tabiMainDB.Visibility = DBTab() == tabiMainDB ? Visibility.Visible : Visibility.Collapsed;
            tabiMicroDB.Visibility = DBTab() == tabiMicroDB ? Visibility.Visible : Visibility.Collapsed;
            MainSetup_NextClick();
        }

        /// <summary>
        /// 步驟頁的下一步
        /// </summary>
        private void MainSetup_NextClick()
        {
            try
            {
                // Cases must match the TabItem names in the XAML. A null or unknown name does
                // nothing.
                switch (SelectedStepName(menuTabControl))
                {
                    case "tabiFilePath":
                        tabiSourcePath.IsSelected = true;
                        break;
                    case "tabiSourcePath":
                        tabiCopy.IsSelected = true;
                        break;
                    case "tabiCopy":
                        tabiComputerSetting.IsSelected = true;
                        break;
                    case "tabiComputerSetting":
                        // Both database pages lead on to the PLC page, but only one of them is
                        // ever reachable.
                        DBTab().IsSelected = true;
                        break;
                    case "tabiMainDB":
                    case "tabiMicroDB":
                        tabiplcsetting.IsSelected = true;
                        break;
                    case "tabiplcsetting":
                        //結束
                        this.Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 步驟頁的上一步
        /// </summary>
        private void MainSetup_PreviousClick()
        {
            try
            {
                switch (SelectedStepName(menuTabControl))
                {
                    case "tabiSourcePath":
                        tabiFilePath.IsSelected = true;
                        break;
                    case "tabiCopy":
                        tabiSourcePath.IsSelected = true;
                        break;
                    case "tabiComputerSetting":
                        tabiCopy.IsSelected = true;
                        break;
                    case "tabiMainDB":
                    case "tabiMicroDB":
                        tabiComputerSetting.IsSelected = true;
                        break;
                    case "tabiplcsetting":
                        DBTab().IsSelected = true;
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
                    // Each page does its work every time it is selected, including when the user
                    // comes back with Previous.
                    switch (SelectedStepName(menuTabControl))
                    {
                        case "tabiSourcePath":
                            uSourcePathStep.Initialize();
                            break;
                        case "tabiCopy":
                            // The key is the install type: App, DB or LineInventory.
                            foreach (KeyValuePair<string, string> file in RealTimeValue.DecompressionFile)
                            {
                                // Every archive is unzipped again on each visit to the Copy page.
                                uCopyStep.UnZipFile(file.Key, file.Value);
                            }
                            break;
                        case "tabiMainDB":
                            // The main page gets the material database name. The micro page gets
                            // the install path.
                            uMainDBStep.SetDBIP(RealTimeValue.LocalDBName, RealTimeValue.LocalMaterialDBName, true);
                            break;
                        case "tabiMicroDB":
                            uMicroDBStep.SetDBIP(RealTimeValue.LocalDBName, RealTimeValue.installFilePath);
                            break;
                        case "tabiplcsetting":
                            uPLCSettingStep.Initialize();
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
