/*
 * Drives a six-page setup wizard whose pages are the tabs of menuTabControl. Each page control
 * raises Next or Previous, and the handlers here move the tab selection forward or back in a fixed
 * order. Selecting a tab starts that page's work in TabControl_SelectionChanged. For the copy page
 * this means extracting AWS.zip from the program folder into installPath on a BackgroundWorker;
 * for later pages it means passing installPath and the chosen line to the database, PLC and
 * machine pages. installPath and LineNO are the state shared between steps; the folder page and
 * the copy page set them, so those pages must come first, and leaving the last page creates a
 * desktop shortcut and closes the window.
 */
using System;
using System.Text;

using System.Data;
using System.ComponentModel;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;
using System.Threading;
namespace b_Setup
{
    /// <summary>
    /// AWS.xaml 的交互逻辑
    /// </summary>
    public partial class AWS : StepWindow
    {
        //預計線別
        private LineNoEnum LineNO = LineNoEnum.Line_No_1;
        //輸入的Setup程式路徑
        private string installPath = @"D:\Program Files";  
        /// <summary>
        /// Every page except the copy page shares the same Next and Previous handlers, which choose
        /// where to go from the tab that is currently selected. The copy page has its own Next
        /// handler because it also reports the chosen line. The path page has no Previous handler
        /// because it is the first step.
        /// </summary>
        public AWS()
        {
            InitializeComponent();            
            awsFilePath.NextClick += AWS_NextClick;
            awsFilePath.FolderBrowserPathChange += AWS_FolderBrowserPathChange;
            awsCopy.NextClick += CopyStep_NextClick;
            awsCopy.PreviousClick += AWS_PreviousClick;
            awsdb.NextClick += AWS_NextClick;
            awsdb.PreviousClick += AWS_PreviousClick;
            awsPLCIP.NextClick += AWS_NextClick;
            awsPLCIP.PreviousClick += AWS_PreviousClick;
            awsMachine.NextClick += AWS_NextClick;
            awsMachine.PreviousClick += AWS_PreviousClick;
            awsOtherMachine.NextClick += AWS_NextClick;
            awsOtherMachine.PreviousClick += AWS_PreviousClick;
        }

        #region Unzip Event
        /// <summary>
        /// 解壓縮 
        /// </summary>
        /// <param name="zipFilePath"></param>
        public void UnZipFile(string zipFilePath)
        {
            // Runs on the BackgroundWorker started from the copy tab, so its output goes through
            // awsCopy.CopyAppendText, which marshals to the UI thread. A missing archive returns
            // silently, and any exception stops the remaining entries and is shown in a message
            // box.
            try
            {
                if (!File.Exists(zipFilePath))
                {
                    return;
                }
                using (ZipInputStream zipInstream = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    ZipEntry theEntry;
                    // GetNextEntry positions the stream at the start of each entry's data, so the
                    // reads below return only that entry's bytes; it returns null after the last
                    // entry, which ends the loop.
                    while ((theEntry = zipInstream.GetNextEntry()) != null)
                    {
                        // An entry whose resolved path falls outside installPath is skipped; for
                        // example, an entry named ..\x.dll resolves to the parent of installPath
                        // and is never written.
                        if (!IsInsideFolder(installPath, installPath + @"\" + theEntry.Name))
                        {
                            continue;
                        }
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        string fileName = Path.GetFileName(theEntry.Name);

                        // Entries at the archive root have an empty directory name and need no
                        // folder; for the others, the folder must exist before File.Create, which
                        // fails when it is missing.
                        if (directoryName.Length > 0)
                        {
                            CreateDirectory(installPath + @"\" + directoryName);
                        }

                        // Folder entries end in a separator and so have an empty file name; for
                        // them only the directory above is created.
                        if (fileName != String.Empty)
                        {
                            // File.Create overwrites an existing file, so each visit to the copy
                            // tab extracts everything again over the earlier copy.
                            using (FileStream streamWriter = File.Create(installPath+@"\" + theEntry.Name))
                            {
                                //Copy
                               awsCopy.CopyAppendText(installPath + @"\" + theEntry.Name);
                               // Each file adds a 100 ms pause on the worker thread, so an archive
                               // of 50 files takes at least five seconds longer.
                               Thread.Sleep(100);
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // Read returns up to 2048 bytes of the current entry and 0 at
                                    // its end, which finishes this file and lets GetNextEntry move
                                    // on.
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
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Appending a backslash before GetFullPath makes the prefix end at a folder boundary. With
        /// base D:\Program Files, the path D:\Program Files2\a.exe does not start with the root
        /// D:\Program Files\ and is rejected. The comparison ignores case, and a path that
        /// GetFullPath cannot resolve counts as outside.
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
        /// Returns true only when the folder was created here; an existing folder and a failure
        /// both give false. UnZipFile ignores the result, so a failure surfaces later, when
        /// File.Create throws.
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




        #endregion

        /// <summary>
        /// Keeps the folder chosen on the path page; every later step builds its paths from this
        /// value, including the extraction target and the shortcut target.
        /// </summary>
        private void AWS_FolderBrowserPathChange(string Path)
        {
            installPath = Path;
        }

      /// <summary>
        /// 步驟頁的下一步
      /// </summary>
        /// <param name="obj"></param>
        private void AWS_NextClick(object obj)
        {
            try
            {
                // Forward order is path, copy, database, PLC, machine, other machine; the cases
                // compare the name returned for the selected step with the tab item names.
                switch (SelectedStepName(menuTabControl))
                {
                    case "tabiFilePath":
                        tabiCopy.IsSelected = true;
                        break;
                    // Nothing happens here; the copy page's Next is wired to CopyStep_NextClick,
                    // which moves on to the database page.
                    case "tabiCopy":
                            break;
                    case "tabidb":
                        tabiplcsetting.IsSelected = true;
                        break;
                    case "tabiplcsetting":
                        tabiMachineSetting.IsSelected = true;
                        break;
                    case "tabiMachineSetting":
                        tabiOtherMachineSetting.IsSelected = true;
                        break;
                    // The last page finishes the wizard. The shortcut points at AutoScale.exe
                    // under installPath\AWS\Debug, which the extraction step places there when
                    // AWS.zip contains that folder, and then the window closes.
                    case "tabiOtherMachineSetting":
                        //結束               
                        //建立Link檔       
                        ShortCut.CreateDesktopLink("AutoScale", installPath + @"\AWS\Debug\AutoScale.exe");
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
        /// 步驟頁的下一步
        /// </summary>
        /// <param name="LineNo"></param>
        private void CopyStep_NextClick(LineNoEnum LineNo)
        {
            // The line is stored before the tab switch because selecting tabidb raises
            // TabControl_SelectionChanged, and the later PLC and machine pages read LineNO.
            LineNO = LineNo;
            tabidb.IsSelected = true;            
        }

        /// <summary>
        /// 步驟頁的上一步
        /// </summary>
        private void AWS_PreviousClick()
        {
            try
            {
                // Each page goes back one step, in the reverse of the forward order; the path page
                // is first, so it stays put.
                switch (SelectedStepName(menuTabControl))
                {
                    case "tabiFilePath":
                        break;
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
                    case "tabiOtherMachineSetting":
                        tabiMachineSetting.IsSelected = true;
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
                // SelectionChanged is a routed event that also bubbles up from other Selector
                // controls inside the pages; only changes raised by a TabControl run the page
                // setup below.
                if (e.Source is TabControl)
                {                    
                      switch (SelectedStepName(menuTabControl))
                      {
                          case "tabiFilePath":
                              break;
                          // Entering the copy page disables its buttons until extraction finishes,
                          // so the user cannot leave during a partial install; extraction restarts
                          // every time this tab is selected.
                          case "tabiCopy":
                              awsCopy.btnNext.IsEnabled = false;
                              awsCopy.btnPrevious.IsEnabled = false;
                              //背景執行
                              using (BackgroundWorker bk = new BackgroundWorker())
                              {
                                  // DoWork runs on a thread-pool thread, which keeps the window
                                  // responsive while UnZipFile writes files.
                                  bk.DoWork += (send, args) =>
                                  {
                                      UnZipFile(AppDomain.CurrentDomain.BaseDirectory + "AWS.zip");
                                  };
                                  //解壓縮完成
                                  bk.RunWorkerCompleted += (send, args) =>
                                  {
                                      // RunWorkerCompleted is raised back on the UI thread that
                                      // started the worker, where the buttons may be touched.
                                      awsCopy.btnNext.IsEnabled = true;
                                      awsCopy.btnPrevious.IsEnabled = true;
                                      bk.Dispose();
                                  };

                                  bk.RunWorkerAsync();
                              }
                              break;
                          case "tabidb":
                              // The database page gets a fixed local SQL Express instance name
                              // together with the install folder.
                              awsdb.SetDBIP("127.0.0.1\\SQLExpress",installPath);
                              break;
                          case "tabiplcsetting":
                              awsPLCIP.SetInstallPath(installPath);
                              switch (LineNO)
                              {
                                  case LineNoEnum.Line_No_1:
                                      awsPLCIP.SetLineIP("192.168.99.111", "1");
                                      break;
                                  case LineNoEnum.Line_No_2:
                                      awsPLCIP.SetLineIP("192.168.99.112", "2");
                                      break;
                                  case LineNoEnum.Line_No_3:
                                      awsPLCIP.SetLineIP("192.168.99.113", "3");
                                      break;
                                  case LineNoEnum.Line_No_4:
                                      awsPLCIP.SetLineIP("192.168.99.114", "4");
                                      break;
                                  case LineNoEnum.Line_No_5:
                                      awsPLCIP.SetLineIP("192.168.99.115", "5");
                                      break;
                                  case LineNoEnum.Line_No_6:
                                      awsPLCIP.SetLineIP("192.168.99.116", "6");
                                      break;


                              }
                              break;
                          case "tabiMachineSetting":
                             
                                   // Both machine pages read their settings against
                                   // AutoScale.exe's path under the install folder; only this one
                                   // also receives the line number.
                                   awsMachine.getconfig(installPath + "\\AWS\\Debug\\AutoScale.exe", LineNO);
                              
                              break;
                          case "tabiOtherMachineSetting":
                              awsOtherMachine.getconfig(installPath +"\\AWS\\Debug\\AutoScale.exe");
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
