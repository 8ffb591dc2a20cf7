using System;
using System.IO;
using System.Text;
using System.Windows;

namespace b_Setup.Common
{
    /// <summary>
    /// 建立桌面快捷方式：写一个 VBS 脚本到 Templates 文件夹，再执行它
    /// </summary>
    public static class ShortCut
    {
        /// <summary>
        /// 在桌面建立 name.lnk，指向 targetPath
        /// </summary>
        public static void CreateDesktopLink(string name, string targetPath)
        {
            string vbs = CreateVBS(name, targetPath);
            WriteToTemp(vbs);
            RunProcess();
        }

        /// <summary>
        /// RunProcess
        /// </summary>
        private static void RunProcess()
        {
            try
            {
                // This is the same path WriteToTemp writes to. The script is opened through its
                // file association.
                string temFile = Environment.GetFolderPath(Environment.SpecialFolder.Templates) + "\\temp.vbs";
                if (File.Exists(temFile))
                {
                    System.Diagnostics.Process.Start(temFile);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The script saves "name.lnk" on the desktop, pointing at targetPath, for example
        /// "AutoScale.lnk" to "D:\Program Files\AWS\Debug\AutoScale.exe". Its working directory is
        /// the wizard's current directory at the time the script is built.
        /// </summary>
        private static string CreateVBS(string name, string targetPath)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine("set WshShell = WScript.CreateObject(\"WScript.Shell\") ");
            strBuilder.AppendLine("strDesktop = WshShell.SpecialFolders(\"Desktop\")");
            strBuilder.AppendLine(string.Format("set oShellLink = WshShell.CreateShortcut(strDesktop & \"\\{0}.lnk\") ", name));
            strBuilder.AppendLine(string.Format("oShellLink.TargetPath = \"{0}\" ", targetPath));
            strBuilder.AppendLine("oShellLink.WindowStyle = 1");
            strBuilder.AppendLine(string.Format("oShellLink.Description = \"OBMEVAN {0}\"", name));
            strBuilder.AppendLine("oShellLink.WorkingDirectory = \"" + Environment.CurrentDirectory + "\"");
            strBuilder.AppendLine("oShellLink.Save");
            return strBuilder.ToString();
        }


        private static void WriteToTemp(string vbs)
        {
            if (!string.IsNullOrEmpty(vbs))
            {
                string temFile = Environment.GetFolderPath(Environment.SpecialFolder.Templates) + "\\temp.vbs";
                // FileMode.Create replaces any earlier temp.vbs. Write errors are dropped, and the
                // finally block still releases the file.
                FileStream fs = new FileStream(temFile, FileMode.Create, FileAccess.Write);
                try
                {
                    UnicodeEncoding uEncoding = new UnicodeEncoding();
                    byte[] bytes = uEncoding.GetBytes(vbs);
                    // Windows Script Host reads a UTF-16 script only after its byte order mark.
                    fs.Write(uEncoding.GetPreamble(), 0, uEncoding.GetPreamble().Length);
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Flush();
                    fs.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    fs.Dispose();
                }
            }
        }
    }
}
