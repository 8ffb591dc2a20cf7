/*
 * Runs the file-copy page of the setup wizard: the host code calls UnZipFile with a zip path, and
 * each entry is extracted under RealTimeValue.installFilePath, which FilePathStep sets. The full
 * path of each written file is listed in outputTextBox, and entries whose path would resolve
 * outside that folder are skipped. The Next and Previous buttons only raise events. Next reports
 * which of six line radio buttons is checked as a LineNoEnum, and the host decides which page
 * follows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using b_Setup.Common;

namespace b_Setup.SetupStep
{
    /// <summary>
    /// CopyStep.xaml 的交互逻辑
    /// </summary>
    public partial class CopyStep : UserControl
    {
        /// <summary>
        /// Raised by Next with the selected line; the handler receives one of Line_No_1 to
        /// Line_No_6.
        /// </summary>
        public delegate void NextClickEventArgs(LineNoEnum LineNo);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        public event PreviousClickEventArgs PreviousClick;

        public CopyStep()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The radio buttons are tested in order and only the first checked one is reported; if
            // none is checked, or nothing is subscribed, the click does nothing.
            if (this.NextClick != null)
            {
                if (this.rbLine1.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_1);
                }
                else if (this.rbLine2.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_2);
                }
                else if (this.rbLine3.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_3);
                }
                else if (this.rbLine4.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_4);
                }
                else if (this.rbLine5.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_5);
                }
                else if (this.rbLine6.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_6);
                }
            }
        }

        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="zipFilePath"></param>
        public void UnZipFile(string zipFilePath)
        {
            try
            {
                // The log is cleared even when the zip file is missing, in which case the method
                // returns without any message.
                this.outputTextBox.Text = "";
                if (!File.Exists(zipFilePath))
                {
                    return;
                }
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    ZipEntry theEntry;
                    // Entries are read in archive order; GetNextEntry returns null after the last
                    // one.
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // Guards against entry names such as ..\x.dll: with install path C:\Setup
                        // the target resolves to C:\x.dll, which is outside the folder, so the
                        // entry is skipped.
                        if (!this.IsInsideInstallPath(RealTimeValue.installFilePath + @"\" + theEntry.Name))
                        {
                            continue;
                        }

                        // For a top-level entry such as a.txt the directory name is empty, so no
                        // folder is created; an entry naming only a folder, such as bin/, has an
                        // empty file name and only creates the folder.
                        string directoryName = System.IO.Path.GetDirectoryName(theEntry.Name);
                        string fileName = System.IO.Path.GetFileName(theEntry.Name);
                        if (directoryName.Length > 0)
                        {
                            this.CreateDirectory(RealTimeValue.installFilePath + @"\" + directoryName);
                        }

                        if (fileName != String.Empty)
                        {
                            // File.Create overwrites any existing file of the same name.
                            using (FileStream streamWriter = File.Create(RealTimeValue.installFilePath + @"\" + theEntry.Name))
                            {
                                this.outputTextBox.AppendText(RealTimeValue.installFilePath + @"\" + theEntry.Name + Environment.NewLine);

                                int size = 2048;
                                byte[] data = new byte[2048];
                                // Read on ZipInputStream returns data of the current entry only
                                // and 0 at its end, so this loop copies exactly one entry in
                                // chunks of up to 2048 bytes.
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops extraction at that entry and is shown to the user; files
                // already written are left in place.
                MessageBox.Show(ex.Message);
            }
        }

        private bool IsInsideInstallPath(string path)
        {
            // The trailing backslash makes the prefix test match whole folder names: with base
            // C:\Setup\, a path in C:\SetupOld does not pass. The comparison ignores case, as
            // Windows paths do.
            string basePath = System.IO.Path.GetFullPath(RealTimeValue.installFilePath + @"\");
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true only if the folder was created here; returns false if it already existed or
        /// if creation threw.
        /// </summary>
        public bool CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (this.PreviousClick != null)
            {
                this.PreviousClick();
            }
        }
    }
}
