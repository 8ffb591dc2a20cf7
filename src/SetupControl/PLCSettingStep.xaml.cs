/*
 * Runs a setup-wizard step for the PC IP, the PLC IP and the PLC station number, all shared with
 * other steps through the static RealTimeValue fields. Initialize copies those fields into the
 * text boxes. The Next and Save buttons both call SaveIP, which writes the boxes back and then
 * updates the DeviceService entries in DeviceSettings.xml and DeviceSource.xml under
 * installFilePath\Debug, using device names chosen by ScaleCode. SaveIP then applies the PC
 * address through ComputerSetting. Only Next raises NextClick afterwards, while Previous raises
 * PreviousClick without saving anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;
using b_Setup.Common;
using System.Xml;

namespace b_Setup.SetupControl
{
    /// <summary>
    /// PLCSettingStep.xaml 的交互逻辑
    /// </summary>
    public partial class PLCSettingStep : UserControl
    {
        ConfigHelper ch = new ConfigHelper();
        public PLCSettingStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the boxes from the shared fields, so values saved earlier reappear when the step
        /// is shown again.
        /// </summary>
        public void Initialize()
        {
            txtPCIP.Text = RealTimeValue.pcIP;
            txtPLCIP.Text = RealTimeValue.plcIP;
            txtStationNo.Text = RealTimeValue.plcStation;
        }

        /// <summary>
        /// 下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Saving comes before NextClick so the next step already sees the new RealTimeValue
            // values; SaveIP shows and swallows its own errors, so the event is raised even when
            // saving failed.
            SaveIP();
            if (NextClick != null)
            {
                NextClick(this);
            }
        }

        /// <summary>
        /// NextClick hands this control to its handler, unlike PreviousClick, which passes nothing.
        /// </summary>
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        /// <summary>
        /// 上一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Going back does not save, so edits in the boxes are not copied to RealTimeValue.
            if (PreviousClick != null)
            {
                PreviousClick();
            }
        }

        public delegate void PreviousClickEventArgs();
        public event PreviousClickEventArgs PreviousClick;

        /// <summary>
        /// The shared fields are assigned before any file work, so they hold the new text even if a
        /// later step throws.
        /// </summary>
        private void SaveIP()
        {
            try
            {
                RealTimeValue.pcIP = txtPCIP.Text;
                RealTimeValue.plcIP = txtPLCIP.Text;
                RealTimeValue.plcStation = txtStationNo.Text;

                // For MicroScale, only the device named MMicroScale01 is updated in both files;
                // otherwise DeviceSettings.xml gets MasterScale01, Scale01 and MixerScale01, and
                // DeviceSource.xml gets the entry named "0".
                if (RealTimeValue.ScaleCode == ScaleCodeEnum.MicroScale)
                {
                    List<string> name = new List<string> { "MMicroScale01" };
                    SavePLCIP(RealTimeValue.installFilePath + @"\Debug\DeviceSettings.xml", name, RealTimeValue.plcIP, RealTimeValue.plcStation);
                    name = new List<string> { "MMicroScale01" };
                    SavePLCIP(RealTimeValue.installFilePath + @"\Debug\DeviceSource.xml", name, RealTimeValue.plcIP, RealTimeValue.plcStation);

                    ComputerSetting.SetComputerIP("", new string[] { RealTimeValue.pcIP }, new string[] { "255.255.255.0" }, null, null);
                }
                else
                {
                    List<string> name = new List<string> { "MasterScale01", "Scale01", "MixerScale01" };
                    SavePLCIP(RealTimeValue.installFilePath + @"\Debug\DeviceSettings.xml", name, RealTimeValue.plcIP, RealTimeValue.plcStation);
                    name = new List<string> { "0" };
                    SavePLCIP(RealTimeValue.installFilePath + @"\Debug\DeviceSource.xml", name, RealTimeValue.plcIP, RealTimeValue.plcStation);

                    ComputerSetting.SetComputerIP("", new string[] { RealTimeValue.pcIP }, new string[] { "255.255.255.0" }, null, null);
                }
            }
            catch (Exception err)
            {
                // Catches what escapes from the field assignments or SetComputerIP and only shows
                // the message, without rethrowing.
                MessageBox.Show(err.Message);
            }
        }

        /// <summary>
        /// Sets IP and StationNo on every DeviceService whose Name is in the list, using an exact,
        /// case-sensitive match. Other elements are left unchanged. A missing attribute only shows
        /// a message, and the file is saved even when nothing matched. Returns false only when an
        /// exception is thrown, after showing it.
        /// </summary>
        internal static bool SavePLCIP(string path, List<string> name, string ip, string stationNo)
        {
            bool returnValue = false;
            try
            {
                if (File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    XmlElement root = doc.DocumentElement;
                    // GetElementsByTagName returns DeviceService elements at any depth below the
                    // root, not only direct children.
                    XmlNodeList lNodes = root.GetElementsByTagName("DeviceService");
                    foreach (XmlNode lNode in lNodes)
                    {
                        if (lNode.Attributes["Name"] != null)
                        {
                            // List.Contains compares whole strings exactly, so "scale01" does not
                            // match "Scale01".
                            if (name.Contains(lNode.Attributes["Name"].Value))
                            {
                                if (lNode.Attributes["IP"] != null)
                                {
                                    lNode.Attributes["IP"].Value = ip;
                                }
                                else
                                {
                                    MessageBox.Show("DeviceService 的 IP不存在");
                                }

                                if (lNode.Attributes["StationNo"] != null)
                                {
                                    lNode.Attributes["StationNo"].Value = stationNo;
                                }
                                else
                                {
                                    MessageBox.Show("DeviceService 的 StationNo不存在");
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("DeviceService 的 Name 不存在");
                        }
                    }
                    doc.Save(path);
                }
                else
                {
                    System.Windows.MessageBox.Show("DeviceSettings.xml文件不存在");
                }

                // Also reached when the file is missing, so a true result does not mean anything
                // was written.
                returnValue = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                returnValue = false;
            }
            return returnValue;
        }
        
        /// <summary>
        /// Saves exactly as Next does but raises no event, so the wizard stays on this step.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            SaveIP();
        }
    }
}
