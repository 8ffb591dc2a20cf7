/*
 * Runs a setup-wizard step where the user picks up to three zip archives: the application, the
 * database and the LineInventory database. Each archive has a checkbox, a text box and a browse
 * button, and its choice is kept in a RealTimeValue path field and in the shared DecompressionFile
 * dictionary under the key "App", "DB" or "LineInventory". Checking a box registers the text box's
 * path, browsing replaces it, and unchecking clears the path and removes the key. Next refuses to
 * go on while a checked App or DB path does not name an existing file, then blanks any App or DB
 * path that does not exist and raises NextClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;
using System.IO;
using System.Windows.Forms;

namespace b_Setup.SetupControl
{
    /// <summary>
    /// SourcePathStep.xaml 的交互逻辑
    /// </summary>
    public partial class SourcePathStep : System.Windows.Controls.UserControl
    {
        public SourcePathStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The LineInventory checkbox is enabled only when the scale code is not MicroScale.
        /// Checkbox states and DecompressionFile are not touched here, only the boxes are filled.
        /// </summary>
        public void Initialize()
        {
            cbDB2.IsEnabled = RealTimeValue.ScaleCode != ScaleCodeEnum.MicroScale;

            txtFilePathApp.Text = RealTimeValue.sourceAppFilePath;
            txtFilePathDB.Text = RealTimeValue.sourceDBFilePath;
            txtFilePathDB2.Text = RealTimeValue.sourceMaterialDBFilePath;
        }

        public event Action PreviousClick;
        public event Action NextClick;

        /// <summary>
        /// Going back performs no validation and keeps every selection.
        /// </summary>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PreviousClick != null)
            {
                PreviousClick();
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {

            // The shared path is tested rather than the text box; for example, checking cbApp
            // while its box is empty sets the path to "", File.Exists fails and the step stays
            // open.
            if (cbApp.IsChecked.Value && !File.Exists(RealTimeValue.sourceAppFilePath))
            {
                System.Windows.MessageBox.Show("安装程序文件选择无效");
                return;
            }
            if (cbDB.IsChecked.Value && !File.Exists(RealTimeValue.sourceDBFilePath))
            {
                System.Windows.MessageBox.Show("数据库文件选择无效");
                return;
            }

            // Unchecked or invalid App and DB paths become empty here; DecompressionFile is not
            // changed, and the LineInventory path is left as it is.
            if (!File.Exists(RealTimeValue.sourceAppFilePath)) RealTimeValue.sourceAppFilePath = "";
            if (!File.Exists(RealTimeValue.sourceDBFilePath)) RealTimeValue.sourceDBFilePath = "";

            if (NextClick != null)
            {
                NextClick();
            }
        }

        private void btnBrowserApp_Click(object sender, RoutedEventArgs e)
        {
            // OpenFileDialog comes from Windows Forms, and the filter offers only .Zip files;
            // cancelling leaves the box, path and dictionary unchanged.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Zip文件(*.Zip)|*.Zip";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = fileDialog.FileName;
                txtFilePathApp.Text = filePath;
                RealTimeValue.sourceAppFilePath = txtFilePathApp.Text;

                // Add-or-replace keeps a single "App" entry, since calling Dictionary.Add a second
                // time with the same key would throw.
                if (!RealTimeValue.DecompressionFile.ContainsKey("App")) RealTimeValue.DecompressionFile.Add("App", RealTimeValue.sourceAppFilePath);
                else RealTimeValue.DecompressionFile["App"] = RealTimeValue.sourceAppFilePath;
            }
        }

        /// <summary>
        /// Same as the App browse, but for the database archive under the "DB" key.
        /// </summary>
        private void btnBrowserDB_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Zip文件(*.Zip)|*.Zip";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = fileDialog.FileName;
                txtFilePathDB.Text = filePath;
                RealTimeValue.sourceDBFilePath = txtFilePathDB.Text;

                if (!RealTimeValue.DecompressionFile.ContainsKey("DB")) RealTimeValue.DecompressionFile.Add("DB", RealTimeValue.sourceDBFilePath);
                else RealTimeValue.DecompressionFile["DB"] = RealTimeValue.sourceDBFilePath;
            }
        }

        /// <summary>
        /// Same pattern for the LineInventory archive, stored in sourceMaterialDBFilePath.
        /// </summary>
        private void btnBrowserDB2_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Zip文件(*.Zip)|*.Zip";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                string filePath = fileDialog.FileName;
                txtFilePathDB2.Text = filePath;
                RealTimeValue.sourceMaterialDBFilePath = txtFilePathDB2.Text;

                if (!RealTimeValue.DecompressionFile.ContainsKey("LineInventory")) RealTimeValue.DecompressionFile.Add("LineInventory", RealTimeValue.sourceMaterialDBFilePath);
                else RealTimeValue.DecompressionFile["LineInventory"] = RealTimeValue.sourceMaterialDBFilePath;
            }
        }
        /// <summary>
        /// Takes the path from the text box, so an empty box registers "" until a file is browsed;
        /// the browse button is enabled only while checked.
        /// </summary>
        private void cbApp_Checked(object sender, RoutedEventArgs e)
        {
            RealTimeValue.sourceAppFilePath = txtFilePathApp.Text;
            btnBrowserApp.IsEnabled = cbApp.IsChecked.Value;

            if (!RealTimeValue.DecompressionFile.ContainsKey("App")) RealTimeValue.DecompressionFile.Add("App", RealTimeValue.sourceAppFilePath);
            else RealTimeValue.DecompressionFile["App"] = RealTimeValue.sourceAppFilePath;
        }

        /// <summary>
        /// The text box keeps its text, so checking the box again restores the same path and entry.
        /// </summary>
        private void cbApp_Unchecked(object sender, RoutedEventArgs e)
        {
            RealTimeValue.sourceAppFilePath = "";
            btnBrowserApp.IsEnabled = cbApp.IsChecked.Value;
            if (RealTimeValue.DecompressionFile.ContainsKey("App")) RealTimeValue.DecompressionFile.Remove("App");
        }

        /// <summary>
        /// Same as cbApp_Checked for the database archive and the "DB" key.
        /// </summary>
        private void cbDB_Checked(object sender, RoutedEventArgs e)
        {
            RealTimeValue.sourceDBFilePath = txtFilePathDB.Text;
            btnBrowserDB.IsEnabled = cbDB.IsChecked.Value;

            if (!RealTimeValue.DecompressionFile.ContainsKey("DB")) RealTimeValue.DecompressionFile.Add("DB", RealTimeValue.sourceDBFilePath);
            else RealTimeValue.DecompressionFile["DB"] = RealTimeValue.sourceDBFilePath;
        }

        /// <summary>
        /// Clears the database path and removes the "DB" entry so that archive is no longer listed
        /// in DecompressionFile.
        /// </summary>
        private void cbDB_Unchecked(object sender, RoutedEventArgs e)
        {
            RealTimeValue.sourceDBFilePath = "";
            btnBrowserDB.IsEnabled = cbDB.IsChecked.Value;

            if (RealTimeValue.DecompressionFile.ContainsKey("DB")) RealTimeValue.DecompressionFile.Remove("DB");
        }

        /// <summary>
        /// Same pattern for LineInventory, reachable only when Initialize enabled this checkbox.
        /// </summary>
        private void cbDB2_Checked(object sender, RoutedEventArgs e)
        {
            RealTimeValue.sourceMaterialDBFilePath = txtFilePathDB2.Text;
            btnBrowserDB2.IsEnabled = cbDB2.IsChecked.Value;

            if (!RealTimeValue.DecompressionFile.ContainsKey("LineInventory")) RealTimeValue.DecompressionFile.Add("LineInventory", RealTimeValue.sourceMaterialDBFilePath);
            else RealTimeValue.DecompressionFile["LineInventory"] = RealTimeValue.sourceMaterialDBFilePath;
        }

        /// <summary>
        /// Clears the LineInventory path and drops its dictionary entry, leaving the text box as it
        /// was.
        /// </summary>
        private void cbDB2_Unchecked(object sender, RoutedEventArgs e)
        {
            RealTimeValue.sourceMaterialDBFilePath = "";
            btnBrowserDB2.IsEnabled = cbDB2.IsChecked.Value;

            if (RealTimeValue.DecompressionFile.ContainsKey("LineInventory")) RealTimeValue.DecompressionFile.Remove("LineInventory");
        }

    }
}
