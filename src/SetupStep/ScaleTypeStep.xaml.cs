/*
 * Lets the user pick the weighing machine type, scale types, weighing counts and rubber-check
 * options, loading them from and saving them to the configuration of the installed
 * AutoWeighingSystem executable through ConfigHelper. getconfig reads key/value pairs and maps
 * each known key onto radio buttons, checkboxes, text boxes and the port combo box. updateConfig
 * builds the same keys back from those controls, writes them, then calls getconfig so the controls
 * show what was stored. The Next button saves before raising NextClick, while Previous only raises
 * PreviousClick. The checkbox handlers keep one type per scale and make the liquid scale depend on
 * the deputy, and the deputy on the main.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ServiceProcess;
using b_Setup.Common;

namespace b_Setup.SetupStep
{
    /// <summary>
    /// ScaleTypeStep.xaml 的交互逻辑
    /// </summary>
    public partial class ScaleTypeStep : UserControl
    {
        public delegate void NextClickEventArgs(object obj);
        /// <summary>
        /// Raised after the settings are saved, with this control as the argument; nothing is
        /// raised when no handler is attached.
        /// </summary>
        public event NextClickEventArgs NextClick;      // 下一步事件
        public delegate void PreviousClickEventArgs();
        public event PreviousClickEventArgs PreviousClick;      // 上一步事件
        /// <summary>
        /// One helper instance is shared by loading and saving, and both are handed the same
        /// executable path.
        /// </summary>
        ConfigHelper ch = new ConfigHelper();
        public ScaleTypeStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public and not called by the constructor, so the controls keep their XAML defaults until
        /// a caller runs it. Keys not listed are ignored, and a key absent from the configuration
        /// leaves its control unchanged. Any exception stops the loop, leaving later keys
        /// unapplied, and is shown in a message box, not rethrown.
        /// </summary>
        public void getconfig()
        {
            try
            {
                // ConfigHelper is given the path of the executable itself, not of a separate
                // config file; a missing executable only produces a message.
                string path = RealTimeValue.installFilePath + "\\AutoWeighingSystem\\Debug\\AutoWeighingSystem.exe";
                if (File.Exists(path))
                {
                    Dictionary<string, string> appconfigs = ch.GetAppConfigs(path);
                    foreach (string key in appconfigs.Keys)
                    {
                        ////软件类型
                        switch (key)
                        {
                            case "MachineType":
                                // Values 0 to 3 select one of the four radio buttons; any other
                                // value leaves the current selection as it is.
                                switch (appconfigs[key])
                                {
                                    case "0": rbsingle.IsChecked = true; break;
                                    case "1": rbsingleMoreLine.IsChecked = true; break;
                                    case "2": rbMoreSection.IsChecked = true; break;
                                    case "3": rbtimes.IsChecked = true; break;
                                }
                                break;
                            case "EachWeight":
                                string count = appconfigs[key];
                                // Expected form is "1:main,2:deputy,3:liquid". Empty parts are
                                // dropped before the count check, so in "1:3,2:,3:1" the entry
                                // "2:" splits into one part and is skipped: main becomes 3, deputy
                                // keeps its text and liquid becomes 1.
                                string[] counts = count.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (counts.Count() > 0)
                                {
                                    foreach (string strNum in counts)
                                    {
                                        string[] strNumT = strNum.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                        if (strNumT.Count() == 2)
                                        {
                                            switch (strNumT[0])
                                            {
                                                case "1":
                                                    txtTimesMainWeright.Text = strNumT[1];
                                                    break;
                                                case "2":
                                                    txtTimesDeputyWeright.Text = strNumT[1];
                                                    break;
                                                case "3":
                                                    txtTimesliquidWeright.Text = strNumT[1];
                                                    break;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "liquidMSection":
                                // Only an exact "Y" checks the box; any other value, including
                                // lower case, unchecks it.
                                if (appconfigs[key] == "Y")
                                {
                                    cbliquidIsMiddle.IsChecked = true;
                                }
                                else
                                {
                                    cbliquidIsMiddle.IsChecked = false;
                                }
                                break;
                            case "ScaleType":
                                // Read by position: character 0 is the main scale, 1 the deputy
                                // and 2 the liquid scale. Main and deputy accept P or L, liquid
                                // only L. "PL" checks main P and then deputy L. Main is set before
                                // deputy, so the deputy Checked handler already sees a main type
                                // and keeps the box checked. This branch only checks boxes; a box
                                // already checked stays checked.
                                char[] chars = appconfigs[key].ToCharArray();
                                for (int i = 0; i < chars.Length; i++)
                                {
                                    switch (i)
                                    {
                                        case 0:
                                            switch (chars[i])
                                            {
                                                case 'P': cbMainScaleType_P.IsChecked = true; break;
                                                case 'L': cbMainScaleType_L.IsChecked = true; break;
                                            }
                                            break;
                                        case 1:
                                            switch (chars[i])
                                            {
                                                case 'P': cbDeputyScaleType_P.IsChecked = true; break;
                                                case 'L': cbDeputyScaleType_L.IsChecked = true; break;
                                            }
                                            break;
                                        case 2:
                                            switch (chars[i])
                                            {
                                                case 'L': cbliquidScaleType_L.IsChecked = true; break;
                                            }
                                            break;
                                            
                                    }
                                }
                                break;
                            case "RubberScaleExist":
                                // Same rule as the other Y/N flags: anything but "Y" clears the
                                // box.
                                if (appconfigs[key] == "Y")
                                {
                                    cbIsRuuberScale.IsChecked = true;
                                }
                                else
                                {
                                    cbIsRuuberScale.IsChecked = false;
                                }
                                break;

                            case "RubberScaleWithoutMeter":
                                if (appconfigs[key] == "Y")
                                {
                                    cbIsRuuberScale1LC.IsChecked = true;
                                }
                                else
                                {
                                    cbIsRuuberScale1LC.IsChecked = false;
                                }
                                break;

                            case "RubberSNum":
                                // Shown as stored; updateConfig writes it back trimmed.
                                txtRuuberMainSection.Text = appconfigs[key];
                                break;
                            case "ScanRubberBarcode":
                                if (appconfigs[key] == "Y")
                                {
                                    cbRubberScanBarcode.IsChecked = true;
                                }
                                else
                                {
                                    cbRubberScanBarcode.IsChecked = false;
                                }
                                break;

                            case "ScanBarcodeCOM":
                                // Only the port name, the first field, is shown, empty when no port
                                // was chosen. The remaining serial fields are always rewritten with
                                // fixed values on save.
                                string[] comParts = appconfigs[key].Split(new char[1] { ',' }, StringSplitOptions.None);
                                if (comParts.Count() > 0)
                                {
                                    cbCOM.Text = comParts[0];
                                }
                                
                                break;
                            case "RubberCheck":
                                string rubberCheck = appconfigs[key];
                                // Each entry has the form "id:shelf:rescan:weight" and must have
                                // exactly four non-empty parts. Id 2 sets the Small boxes and id 5
                                // the Rubber boxes. "2:Y:N:Y" checks shelf, clears rescan and
                                // checks weight.
                                string[] rubberChecks = rubberCheck.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (rubberChecks.Count() > 0)
                                {
                                    foreach (string strNum in rubberChecks)
                                    {
                                        string[] strNumT = strNum.Split(new char[1] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                                        if (strNumT.Count() == 4)
                                        {
                                            switch (strNumT[0])
                                            {
                                                case "2": cbSmallShelf.IsChecked = strNumT[1] == "Y"; cbSmallreScan.IsChecked = strNumT[2] == "Y"; cbSmallWeight.IsChecked = strNumT[3] == "Y"; break;
                                                case "5": cbRubberShelf.IsChecked = strNumT[1] == "Y"; cbRubberreScan.IsChecked = strNumT[2] == "Y"; cbRubberWeight.IsChecked = strNumT[3] == "Y"; break;
                                            }
                                        }
                                    }
                                }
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

        #region 更新配置
        /// <summary>
        /// Writes all ten keys each time, whether or not a control changed, so every value shown on
        /// this step replaces the stored one. Reading IsChecked.Value on a checkbox whose state is
        /// null throws, and that exception ends up in the catch below.
        /// </summary>
        private void updateConfig()
        {
            try
            {
                string path = RealTimeValue.installFilePath + "\\AutoWeighingSystem\\Debug\\AutoWeighingSystem.exe";
                if (File.Exists(path))
                {
                    // MachineType falls back to "2" when no radio button is checked. EachWeight is
                    // rebuilt as "1:main,2:deputy,3:liquid" from trimmed text, so an empty box
                    // yields an entry like "2:" that getconfig skips. ScaleType adds one letter
                    // for each scale with a type, in main, deputy, liquid order. Main P, deputy L
                    // and liquid L give "PLL". Positions stay aligned only because the handlers
                    // below never allow a deputy without a main, or a liquid without a deputy.
                    Dictionary<string, string> newconfigs = new Dictionary<string, string>();
                    ////软件类型

                    newconfigs.Add("MachineType",
                        rbsingle.IsChecked.Value ? "0" :
                        rbsingleMoreLine.IsChecked.Value ? "1" :
                        rbMoreSection.IsChecked.Value ? "2" :
                        rbtimes.IsChecked.Value ? "3" : "2");

                    ////次数

                    newconfigs.Add("EachWeight", "1:" + txtTimesMainWeright.Text.Trim() + ","
                                                    + "2:" + txtTimesDeputyWeright.Text.Trim() + ","
                                                    + "3:" + txtTimesliquidWeright.Text.Trim()
                                                   );
                    newconfigs.Add("liquidMSection", cbliquidIsMiddle.IsChecked.Value ? "Y" : "N");


                    //////秤的类型
                    newconfigs.Add("ScaleType",
                        (cbMainScaleType_P.IsChecked.Value ? "P" : cbMainScaleType_L.IsChecked.Value ? "L" : "") +
                        (cbDeputyScaleType_P.IsChecked.Value ? "P" : cbDeputyScaleType_L.IsChecked.Value ? "L" : "") +
                        (cbliquidScaleType_L.IsChecked.Value ? "L" : ""));
                    // 是否有橡胶验秤
                    newconfigs.Add("RubberScaleExist", cbIsRuuberScale.IsChecked.Value ? "Y" : "N");

                    // Round-trips with cbIsRuuberScale1LC in getconfig; the read side treats only
                    // "Y" as checked.
                    newconfigs.Add("RubberScaleWithoutMeter", cbIsRuuberScale1LC.IsChecked.Value ? "Y" : "N");

                    // 橡胶批次
                    newconfigs.Add("RubberSNum", txtRuuberMainSection.Text.Trim());
                    // 橡胶批次扫描器是否存在
                    newconfigs.Add("ScanRubberBarcode", cbRubberScanBarcode.IsChecked.Value ? "Y" : "N");

                    // Stored as the selected port followed by fixed serial settings, e.g.
                    // "COM3,19200,0,8,1". With no port selected the first field is empty, and
                    // getconfig then shows no port.
                    newconfigs.Add("ScanBarcodeCOM", cbCOM.Text
                        + ",19200,0,8,1");
                    //橡胶检验配置信息
                    newconfigs.Add("RubberCheck",
                            "2:" + (cbSmallShelf.IsChecked.Value ? "Y" : "N") + ":" + (cbSmallreScan.IsChecked.Value ? "Y" : "N") + ":" + (cbSmallWeight.IsChecked.Value ? "Y" : "N") + ","
                            + "5:" + (cbRubberShelf.IsChecked.Value ? "Y" : "N") + ":" + (cbRubberreScan.IsChecked.Value ? "Y" : "N") + ":" + (cbRubberWeight.IsChecked.Value ? "Y" : "N"));

                    // If the write throws, control goes straight to the catch, and the controls
                    // are not reloaded.
                    ch.UpdateAppConfig(newconfigs, path);

                    // Reloads the controls from the stored values, which fires the checkbox
                    // handlers again for every scale type it checks.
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
        #endregion
        /// <summary>
        /// updateConfig reports its own failures in a message box and returns normally, so
        /// NextClick is raised even when the executable was missing or the write failed.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            updateConfig();
            if (NextClick != null)
            {
                NextClick(this);
            }
        }

        private void cbMainScaleType_P_Checked(object sender, RoutedEventArgs e)
        {
            // Checking P clears L on the main scale, so at most one main type stays selected.
            cbMainScaleType_L.IsChecked = false;
        }

        private void cbMainScaleType_L_Checked(object sender, RoutedEventArgs e)
        {
            cbMainScaleType_P.IsChecked = false;
        }

        private void cbMainScaleType_P_Unchecked(object sender, RoutedEventArgs e)
        {
            // With no main type left, both deputy types are cleared; their Unchecked handlers then
            // clear the liquid scale, so the whole chain empties.
            if (!cbMainScaleType_P.IsChecked.Value && !cbMainScaleType_L.IsChecked.Value)
            {
                cbDeputyScaleType_L.IsChecked = false;
                cbDeputyScaleType_P.IsChecked = false;
            }
        }

        private void cbMainScaleType_L_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!cbMainScaleType_P.IsChecked.Value && !cbMainScaleType_L.IsChecked.Value)
            {
                cbDeputyScaleType_L.IsChecked = false;
                cbDeputyScaleType_P.IsChecked = false;
            }
        }

        private void cbDeputyScaleType_P_Checked(object sender, RoutedEventArgs e)
        {
            // A deputy type can't stand without a main type, so checking it then is undone at
            // once; otherwise the other deputy type is cleared.
            if (!cbMainScaleType_P.IsChecked.Value && !cbMainScaleType_L.IsChecked.Value)
            {
                cbDeputyScaleType_L.IsChecked = false;
                cbDeputyScaleType_P.IsChecked = false;
            }
            else
            {
                cbDeputyScaleType_L.IsChecked = false;
            }
        }

        private void cbDeputyScaleType_L_Checked(object sender, RoutedEventArgs e)
        {
            // Mirrors the deputy P handler: with no main type both deputy boxes are cleared,
            // otherwise checking L clears P.
            if (!cbMainScaleType_P.IsChecked.Value && !cbMainScaleType_L.IsChecked.Value)
            {
                cbDeputyScaleType_L.IsChecked = false;
                cbDeputyScaleType_P.IsChecked = false;
            }
            else
            {
                cbDeputyScaleType_P.IsChecked = false;
            }
        }

        private void cbDeputyScaleType_P_Unchecked(object sender, RoutedEventArgs e)
        {
            // Clearing the last deputy type also clears the liquid scale, keeping the liquid
            // letter from sliding into the deputy position in ScaleType.
            if (!cbDeputyScaleType_P.IsChecked.Value && !cbDeputyScaleType_L.IsChecked.Value)
            {
                cbliquidScaleType_L.IsChecked = false;
            }
        }

        private void cbDeputyScaleType_L_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!cbDeputyScaleType_P.IsChecked.Value && !cbDeputyScaleType_L.IsChecked.Value)
            {
                cbliquidScaleType_L.IsChecked = false;
            }
        }

        private void cbliquidScaleType_L_Checked(object sender, RoutedEventArgs e)
        {
            // The liquid scale may only be checked once a deputy type exists; without one the box
            // is unchecked again straight away.
            if (!cbDeputyScaleType_P.IsChecked.Value && !cbDeputyScaleType_L.IsChecked.Value)
            {
                cbliquidScaleType_L.IsChecked = false;
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Goes back without saving, so edits on this step are not written.
            if (PreviousClick != null)
            {
                PreviousClick();
            }
        }

    }
}
