/*
 * Wizard step page for the PLC address and station number kept in DeviceSettings.xml under the
 * install path, edited directly with XmlDocument. GetPLCIP fills the two boxes from the
 * DeviceService element named Scale01. SavePLCIP writes the same two values into every
 * DeviceService element named MasterScale01, Scale01 or MixerScale01 and saves the whole document
 * back. SetLineIP lets the host fill the boxes without touching the file. Save only writes; Next
 * writes and then raises NextClick; Previous raises PreviousClick without writing. Missing files,
 * missing attributes and exceptions are reported in message boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using b_Setup.Common;
using System.IO;

namespace b_Setup.SetupStep
{
    /// <summary>
    /// PLCSettingStep.xaml 的交互逻辑
    /// </summary>
    public partial class PLCSettingStep : UserControl
    {
        public delegate void NextClickEventArgs(Object obj);
        /// <summary>
        /// Passes this step to subscribers. It is raised after SavePLCIP even if the save reported
        /// a problem.
        /// </summary>
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        public event PreviousClickEventArgs PreviousClick;

        public PLCSettingStep()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            SavePLCIP();

            if (NextClick != null)
                NextClick(this);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Writes the file but stays on this page.
            SavePLCIP();
        }

        /// <summary>
        /// Values set here stay until GetPLCIP or the user replaces them, and are written to the
        /// file only by SavePLCIP.
        /// </summary>
        public void SetLineIP(string PLCIP, string StationNO)
        {
            txtPLCIP.Text = PLCIP;
            txtStationNo.Text = StationNO;
        }
        public void GetPLCIP()
        {
            try
            {
                if (File.Exists(RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\DeviceSettings.xml"))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\DeviceSettings.xml");
                    XmlElement xmlel = xmlDoc.DocumentElement;
                    // GetElementsByTagName finds DeviceService elements at any depth under the
                    // root, in document order.
                    XmlNodeList nodelist = xmlel.GetElementsByTagName("DeviceService");
                    foreach (XmlNode xmlnodechild in nodelist)
                    {

                        // An element with no Name attribute gets its own message box, and the loop
                        // continues with the next element.
                        if (xmlnodechild.Attributes["Name"] != null)
                        {
                            // Only Scale01 is read. If several elements carry that name, the
                            // values from the last one end up in the boxes.
                            if (xmlnodechild.Attributes["Name"].Value == "Scale01")
                            {
                                if (xmlnodechild.Attributes["IP"] != null)
                                {
                                    txtPLCIP.Text = xmlnodechild.Attributes["IP"].Value;
                                }
                                else
                                {
                                    // A missing IP leaves the IP box unchanged, but StationNo is
                                    // still read below.
                                    MessageBox.Show("DeviceService 的 IP不存在");
                                }
                                if (xmlnodechild.Attributes["StationNo"] != null)
                                {
                                    txtStationNo.Text = xmlnodechild.Attributes["StationNo"].Value;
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
                }
                else
                {
                    MessageBox.Show("DeviceSettings.xml文件不存在");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void SavePLCIP()
        {
            try
            {
                if (File.Exists(RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\DeviceSettings.xml"))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\DeviceSettings.xml");
                    XmlElement xmlel = xmlDoc.DocumentElement;
                    XmlNodeList nodelist = xmlel.GetElementsByTagName("DeviceService");
                    foreach (XmlNode xmlnodechild in nodelist)
                    {
                        if (xmlnodechild.Attributes["Name"] != null)
                        {
                            // All three scale entries share one IP and station number, so reading
                            // Scale01 back in GetPLCIP shows what was written to the others.
                            if (xmlnodechild.Attributes["Name"].Value == "MasterScale01" ||
                                xmlnodechild.Attributes["Name"].Value == "Scale01" ||
                                xmlnodechild.Attributes["Name"].Value == "MixerScale01"
                                )
                            {
                                if (xmlnodechild.Attributes["IP"] != null)
                                {
                                    // No format check is made; the trimmed text, even when empty,
                                    // replaces the attribute value.
                                    xmlnodechild.Attributes["IP"].Value = txtPLCIP.Text.Trim();
                                }
                                else
                                {
                                    // A missing attribute is reported but not added, so that
                                    // element stays without an IP and the loop goes on.
                                    MessageBox.Show("DeviceService 的 IP不存在");
                                }
                                if (xmlnodechild.Attributes["StationNo"] != null)
                                {
                                    xmlnodechild.Attributes["StationNo"].Value = txtStationNo.Text.Trim();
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
                    // The save runs after the loop regardless of any messages shown, so elements
                    // that did have the attributes are still updated.
                    xmlDoc.Save(RealTimeValue.installFilePath + @"\AutoWeighingSystem\Debug\DeviceSettings.xml");
                }
                else
                {
                    MessageBox.Show("DeviceSettings.xml文件不存在");
                }
            }
            catch (Exception ex)
            {
                // A load or save error is shown and swallowed, so btnNext_Click still raises
                // NextClick.
                MessageBox.Show(ex.Message);
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PreviousClick != null)
                PreviousClick();
        }

    }
}
