/*
 * Serves as the extraction page of the setup wizard. UnZipFile unpacks an archive into
 * RealTimeValue.installFilePath on a BackgroundWorker and writes each extracted path to
 * outputTextBox through CopyAppendText, keeping Next and Previous disabled meanwhile. Next reports
 * which of six line radio buttons is selected as a LineNoEnum through NextClick, and Previous
 * raises PreviousClick; the host decides where to go. Entries that would land outside the install
 * folder are skipped.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

using Microsoft.Win32;
using ICSharpCode.SharpZipLib.Zip;
namespace b_Setup.SetupControl
{
    /// <summary>
    /// CopyStep.xaml 的互動邏輯
    /// </summary>
    public partial class CopyStep : UserControl
    {
        /// <summary>
        /// Next carries the chosen line, so the host can store it before moving on.
        /// </summary>
        public delegate void NextClickEventArgs(LineNoEnum LineNo);
        public delegate void PreviousClickEventArgs();

        public event NextClickEventArgs NextClick;
        public event PreviousClickEventArgs PreviousClick;

        public CopyStep()
        {
            InitializeComponent();
        }

        #region Button Event

        /// <summary>
        /// 下一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Radio buttons are tested in order 1 to 6, and only the first checked one is
            // reported; if none is checked, NextClick is not raised and the page stays.
            if (this.NextClick != null)
            {
                if (rbLine1.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_1);
                }
                else if (rbLine2.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_2);
                }
                else if (rbLine3.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_3);
                }
                else if (rbLine4.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_4);
                }
                else if (rbLine5.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_5);
                }
                else if (rbLine6.IsChecked.Value)
                {
                    this.NextClick(LineNoEnum.Line_No_6);
                }
            }
        }

        /// <summary>
        /// InstallType decides the layout. DB and LineInventory flatten every file into
        /// installFilePath\DB, while any other value keeps the folder each entry has in the
        /// archive.
        /// </summary>
        public void UnZipFile(string InstallType, string zipFilePath)
        {

            //解壓縮目錄
          
            try
            {
                // The buttons are disabled here on the UI thread and enabled again in
                // RunWorkerCompleted, also when the archive is missing. An exception inside DoWork
                // does not reach the catch below, because BackgroundWorker passes it to
                // RunWorkerCompleted, which shows it.
                btnNext.IsEnabled = false;
                btnPrevious.IsEnabled = false;
                //背景執行
                using (BackgroundWorker bk = new BackgroundWorker())
                {
                    bk.DoWork += (send, args) =>
                    {
                        if (!File.Exists(zipFilePath))
                        {
                            return;
                        }
                        using (ZipInputStream zipInstream = new ZipInputStream(File.OpenRead(zipFilePath)))
                        {
                            ZipEntry theEntry;
                            while ((theEntry = zipInstream.GetNextEntry()) != null)
                            {
                                string directoryName = Path.GetDirectoryName(theEntry.Name);
                                string fileName = Path.GetFileName(theEntry.Name);

                                // Folder entries have no file name and are skipped, so folders are
                                // created only for the files placed in them.
                                if (fileName != String.Empty)
                                {
                                    // For an entry Scripts/init.sql, type DB gives
                                    // installFilePath\DB\init.sql, and any other type gives
                                    // installFilePath\Scripts\init.sql.
                                    string zipDir = RealTimeValue.installFilePath + ((InstallType == "DB" ||  InstallType == "LineInventory"  ) ? @"\DB" : @"\" + directoryName);
              

                                    string zipfilefullpath = zipDir + @"\" + fileName;
                                    // The check runs on the final target, so an entry name that
                                    // climbs out with .. is dropped before any folder or file is
                                    // created.
                                    if (!IsInsideFolder(RealTimeValue.installFilePath, zipfilefullpath))
                                    {
                                        continue;
                                    }

                                    //開啟解壓縮目錄，如果沒有，則建立
                                    CreateDirectory(zipDir);
                                    // File.Create replaces an existing file of the same name. In
                                    // the flattened DB layout, two entries with the same file name
                                    // in different archive folders end as one file, holding the
                                    // later entry.
                                    using (FileStream streamWriter = File.Create(zipfilefullpath))
                                    {
                                        CopyAppendText(zipfilefullpath);
                                        int size = 2048;
                                        byte[] data = new byte[2048];
                                        while (true)
                                        {
                                            // Read returns 0 at the end of the current entry, so
                                            // each file receives only its own bytes.
                                            size = zipInstream.Read(data, 0, data.Length);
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
                    };
                    //解壓縮完成
                    bk.RunWorkerCompleted += (send, args) =>
                    {
                        if (args.Error != null)
                        {
                            MessageBox.Show(args.Error.Message);
                        }
                        btnNext.IsEnabled = true;
                        btnPrevious.IsEnabled = true;
                        bk.Dispose();
                    };

                    // UnZipFile returns as soon as the worker starts; the end of extraction is
                    // marked only by the buttons being enabled again.
                    bk.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Uses the same containment rule as the wizard window's IsInsideFolder. The trailing
        /// backslash keeps a sibling such as D:\App2 from matching base D:\App, and a path that
        /// cannot be resolved counts as outside.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string targetPath)
        {
            try
            {
                string root = Path.GetFullPath(baseFolder + @"\");
                string full = Path.GetFullPath(targetPath);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the append on the UI thread and blocks the caller until it
        /// finishes. That makes this method callable from the extraction worker here and from
        /// AWS.UnZipFile.
        /// </summary>
        public void CopyAppendText(string strMsg)
        {
            try
            {
                outputTextBox.Dispatcher.Invoke(new Action(() =>
                {
                    outputTextBox.AppendText(strMsg + Environment.NewLine);

                    outputTextBox.ScrollToEnd();
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns true only when it created the folder; existing folders and failures both give
        /// false, and the callers here ignore the result.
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
                return false; // 忽略建立錯誤
            }
        }       

        /// <summary>
        /// 上一步
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (this.PreviousClick != null)
            {
                this.PreviousClick();
            }
        }
        #endregion
    }
}
