/*
 * Setup step that works with a local and a raw-material SQL Server host. It tests sa logins to
 * them, restores the AMMWS and LineInventory backups from the install folder's DB subfolder onto
 * them, and registers the raw-material host as two linked servers on the local one. The hosts come
 * from two text boxes, filled by SetDBIP or by hand, and are copied into RealTimeValue on Next.
 * Every connection logs in as sa with RealTimeValue.SaPassword against master, and results reach
 * the user only through message boxes; Next and Previous are raised as events.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace b_Setup.SetupControl
{
    /// <summary>
    /// MainDBStep.xaml 的交互逻辑
    /// </summary>
    public partial class MainDBStep : UserControl
    {
        public delegate void NextClickEventArgs(object obj);
        /// <summary>
        /// Raised by Next after both host boxes are saved to RealTimeValue; the argument is this
        /// control.
        /// </summary>
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        /// <summary>
        /// Raised by Previous with no argument, and nothing is saved first.
        /// </summary>
        public event PreviousClickEventArgs PreviousClick;

        public MainDBStep()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Both fields get the host text as typed, without the Trim the test buttons apply.
            // Nothing checks that a test or restore succeeded before moving on.
            Common.RealTimeValue.LocalDBName = txtLocalHost.Text;
            Common.RealTimeValue.LocalMaterialDBName = txtRemoteHost.Text;
            if (NextClick != null)
            {
                NextClick(this);
            }
        }

        private void btnLoaclHostTest_Click(object sender, RoutedEventArgs e)
        {
            if (SqlConnectionTest(txtLocalHost.Text.Trim()))
            {
                MessageBox.Show("本地数据连库接成功");
            }
            else
            {
                MessageBox.Show("本地数据库连接失败");
            }
        }

        private void btnRemoteHostTest_Click(object sender, RoutedEventArgs e)
        {
            if (SqlConnectionTest(txtRemoteHost.Text.Trim()))
            {
                MessageBox.Show("原料区数据库库连接成功");
            }
            else
            {
                MessageBox.Show("原料区数据库连接失败");
            }
        }

        /// <summary>
        /// Fills both boxes and RealTimeValue together, so the stored hosts match the boxes even if
        /// the user never edits them. A false isMainDB disables the remote restore button, leaving
        /// only the local restore.
        /// </summary>
        public void SetDBIP(string LocalHost, string RemoteHost, bool isMainDB)
        {
            txtLocalHost.Text = LocalHost;
            Common.RealTimeValue.LocalDBName = LocalHost;
            txtRemoteHost.Text = RemoteHost;
            Common.RealTimeValue.LocalMaterialDBName = txtRemoteHost.Text;
            btnRemoteDBRestore.IsEnabled = isMainDB;
        }

        /// <summary>
        /// Returns true only if an sa connection to master on strHost opens; a SqlException gives
        /// false, while exceptions of other types pass to the click handler.
        /// </summary>
        private bool SqlConnectionTest(string strHost)
        {
            bool isConnectValid = false;
            string SqlConStr = string.Format("Data Source={0};Initial Catalog=master;User ID=sa;Pwd={1}", strHost, Common.RealTimeValue.SaPassword);
            using (SqlConnection con = new SqlConnection(SqlConStr))
            {
                try
                {
                    con.Open();
                    isConnectValid = true;
                }
                catch (SqlException)
                {
                    isConnectValid = false;
                }
            }
            return isConnectValid;
        }

        private void btnLocalDBRestore_Click(object sender, RoutedEventArgs e)
        {
            // File.Exists looks on this machine, while RESTORE later reads the same path on the
            // server at txtLocalHost. The check therefore matches only when that server sees the
            // install folder at the same path.
            if (!File.Exists(Common.RealTimeValue.installFilePath + @"\DB\AMMWS.bak"))
            {
                MessageBox.Show("本地主数据库文件不存在");
                return;
            }
            // The name passed here also fixes the .bak, .mdf and _log.ldf file names that
            // RestoreDataBase builds.
            RestoreDataBase("AMMWS", txtLocalHost.Text);
        }

        private void btnRemoteDBRestore_Click(object sender, RoutedEventArgs e)
        {
            // The raw-material server opens the backup on its own disk, so it is looked for there.
            if (!ServerFileExists(Common.RealTimeValue.installFilePath + @"\DB\LineInventory.bak", txtRemoteHost.Text))
            {
                MessageBox.Show("原料区数据库文件不存在");
                return;
            }
            RestoreDataBase("LineInventory", txtRemoteHost.Text);
        }

        /// <summary>
        /// Asks the SQL Server on strHost whether path is on its disk, where RESTORE reads it. A
        /// server that can't be reached shows its error and counts as not having the file.
        /// </summary>
        internal static bool ServerFileExists(string path, string strHost)
        {
            string SqlConStr = string.Format("Data Source={0};Initial Catalog=master;User ID=sa;Pwd={1}", strHost, Common.RealTimeValue.SaPassword);
            using (SqlConnection con = new SqlConnection(SqlConStr))
            {
                try
                {
                    con.Open();
                    // xp_fileexist sets the output int to 1 when the path is an existing file. The
                    // path goes in as a parameter rather than being spliced into the SQL text.
                    SqlCommand cmd = new SqlCommand("exec master.dbo.xp_fileexist @path, @exists output", con);
                    cmd.Parameters.AddWithValue("@path", path);
                    cmd.Parameters.Add("@exists", SqlDbType.Int).Direction = ParameterDirection.Output;
                    cmd.ExecuteNonQuery();
                    return (int)cmd.Parameters["@exists"].Value == 1;
                }
                catch (SqlException exc)
                {
                    MessageBox.Show(exc.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// 恢复数据库
        /// </summary>
        /// <param name="dataBaseName">数据库名称</param>
        /// <param name="strHost">服务器IP</param>
        /// <returns></returns>
        private bool RestoreDataBase(string dataBaseName, string strHost)
        {
            bool isBackDBValid = false;
            StringBuilder backStr = new StringBuilder();
            // Runs as one batch. It first kills every session using the target database so RESTORE
            // WITH REPLACE can take it over, then overwrites any existing database of that name.
            backStr.AppendLine(" use master; ");
            backStr.AppendLine(" declare @dbname sysname  ");
            backStr.AppendLine("  SET @dbname=@dataBaseName ");
            backStr.AppendLine("  declare @s nvarchar(1000)  ");
            backStr.AppendLine("  declare tb cursor local for  ");
            // Each cursor row is a 'kill <spid>' string. If the database does not exist yet, db_id
            // returns NULL and no row matches, so the loop does nothing. This connection is in
            // master and so is never among the killed sessions.
            backStr.AppendLine("  select s='kill '+cast(spid as varchar)  ");
            backStr.AppendLine("  from master..sysprocesses  ");
            backStr.AppendLine("  where dbid=db_id(@dbname)   ");
            backStr.AppendLine("  open tb  ");
            backStr.AppendLine("  fetch next from tb into @s  ");
            backStr.AppendLine("  while @@fetch_status=0  ");
            backStr.AppendLine("  begin  ");
            backStr.AppendLine("  exec(@s)  ");
            backStr.AppendLine("  fetch next from tb into @s  ");
            backStr.AppendLine("  end  ");
            backStr.AppendLine("  close tb  ");
            backStr.AppendLine("  deallocate tb  ");
            backStr.AppendLine(" restore database  @dbname From disk = @bakPath ");
            // MOVE needs the backup's logical file names to equal @dbname and <name>_log, for
            // example AMMWS and AMMWS_log, or the restore fails.
            backStr.AppendLine("  WITH REPLACE, MOVE @dbname TO @mdfPath,  ");
            backStr.AppendLine("  MOVE @logName TO @ldfPath ");

            try
            {
                string SqlConStr = string.Format("Data Source={0};Initial Catalog=master;User ID=sa;Pwd={1}", strHost, Common.RealTimeValue.SaPassword);

                using (SqlConnection con = new SqlConnection(SqlConStr))
                {
                    try
                    {
                        con.Open();
                        SqlCommand cmd = new SqlCommand(backStr.ToString(), con);
                        cmd.Parameters.AddWithValue("@dataBaseName", dataBaseName);
                        // For AMMWS under C:\App this gives C:\App\DB\AMMWS.bak,
                        // C:\App\DB\AMMWS.mdf and C:\App\DB\AMMWS_log.ldf. All of them are
                        // resolved on the target server's disk.
                        cmd.Parameters.AddWithValue("@bakPath", Common.RealTimeValue.installFilePath + string.Format(@"\DB\{0}.bak", dataBaseName));
                        cmd.Parameters.AddWithValue("@mdfPath", Common.RealTimeValue.installFilePath + string.Format(@"\DB\{0}.mdf", dataBaseName));
                        cmd.Parameters.AddWithValue("@logName", dataBaseName + "_log");
                        cmd.Parameters.AddWithValue("@ldfPath", Common.RealTimeValue.installFilePath + string.Format(@"\DB\{0}_log.ldf", dataBaseName));
                        // A restore may take longer than the default 30 seconds, so it is not timed
                        // out.
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();
                        MessageBox.Show(dataBaseName + "配置成功");
                        isBackDBValid = true;
                    }
                    catch (SqlException ex)
                    {
                        // SQL errors, including ones raised by the kill loop, are shown and give
                        // false.
                        MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                        isBackDBValid = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Takes failures that are not SqlException, such as a bad connection string, and
                // reports them the same way.
                MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                isBackDBValid = false;
            }
            return isBackDBValid;
        }

        private void btnRemoteServer_Click(object sender, RoutedEventArgs e)
        {
            // Connects to the trimmed local host and, from there, points linked servers Tanks and
            // Tanks2 at the raw-material host.
            string SqlConStr = string.Format("Data Source={0};Initial Catalog=master;User ID=sa;Pwd={1}", txtLocalHost.Text.Trim(), Common.RealTimeValue.SaPassword);
            using (SqlConnection con = new SqlConnection(SqlConStr))
            {
                try
                {
                    con.Open();
                    StringBuilder backStr = new StringBuilder();
                    // An existing entry is dropped together with its login mappings first, so
                    // pressing the button again replaces it instead of failing on a duplicate
                    // name.
                    backStr.AppendLine(" if((select COUNT(1) from sys.servers where name='Tanks')>0) ");
                    backStr.AppendLine(" begin ");
                    backStr.AppendLine(" exec sp_droplinkedsrvlogin 'Tanks',null ");
                    backStr.AppendLine(" exec sp_dropserver 'Tanks','droplogins' ");
                    backStr.AppendLine(" end ");
                    // An empty product name with the SQLOLEDB provider and @remoteHost as the data
                    // source aims the linked server at that host.
                    backStr.AppendLine(" exec sp_addlinkedserver 'Tanks','','SQLOLEDB',@remoteHost ");
                    // Only the local sa login reaches the remote host as sa; other local logins
                    // keep the default mapping to themselves.
                    backStr.AppendLine(" exec sp_addlinkedsrvlogin 'Tanks','false','sa','sa',@saPassword ");

                    backStr.AppendLine(" if((select COUNT(1) from sys.servers where name='Tanks2')>0) ");
                    backStr.AppendLine(" begin ");
                    backStr.AppendLine(" exec sp_droplinkedsrvlogin 'Tanks2',null ");
                    backStr.AppendLine(" exec sp_dropserver 'Tanks2','droplogins' ");
                    backStr.AppendLine(" end ");
                    // Tanks2 gets the same host and login mapping as Tanks, so both names reach
                    // the same server.
                    backStr.AppendLine(" exec sp_addlinkedserver 'Tanks2','','SQLOLEDB',@remoteHost ");
                    backStr.AppendLine(" exec sp_addlinkedsrvlogin 'Tanks2','false','sa','sa',@saPassword ");

                    SqlCommand cmd = new SqlCommand(backStr.ToString(), con);
                    // The remote host and the sa password are parameters; the connection itself goes
                    // to the host in the local box.
                    cmd.Parameters.AddWithValue("@remoteHost", txtRemoteHost.Text.Trim());
                    cmd.Parameters.AddWithValue("@saPassword", Common.RealTimeValue.SaPassword);
                    cmd.ExecuteNonQuery();
                    // The batch has no transaction. If an error occurs partway, its message is
                    // shown and the steps that already ran are not undone.
                    MessageBox.Show("配置成功");
                }
                catch (SqlException exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PreviousClick != null)
            {
                PreviousClick();
            }
        }
    }
}
