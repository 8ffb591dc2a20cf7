/*
 * Setup step for a single local SQL Server host. It tests an sa login to that host, restores the
 * AWS_V5 backup from the install folder's DB subfolder onto it, and on Next copies the host box
 * into RealTimeValue.LocalDBName before raising NextClick with this control. It follows the same
 * connection and restore steps as MainDBStep, but has no raw-material host, no linked servers and
 * no server-side file check. SetDBIP also overwrites RealTimeValue.installFilePath, which decides
 * where the backup is looked for and restored from.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace b_Setup.SetupControl
{
    /// <summary>
    /// MicroDBStep.xaml 的交互逻辑
    /// </summary>
    public partial class MicroDBStep : UserControl
    {
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        public event PreviousClickEventArgs PreviousClick;

        public MicroDBStep()
        {
            InitializeComponent();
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

        /// <summary>
        /// Replacing installFilePath changes the folder that the restore button later checks and
        /// restores from. It overrides any earlier value, such as the one FilePathStep sets.
        /// </summary>
        public void SetDBIP(string LocalHost, string installFilePath)
        {
            txtLocalHost.Text = LocalHost;
            Common.RealTimeValue.LocalDBName = LocalHost;
            Common.RealTimeValue.installFilePath = installFilePath;
        }

        /// <summary>
        /// True only when an sa connection to master opens; a SqlException gives false, and
        /// exceptions of other types pass to the caller.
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
            // File.Exists checks this machine, while RESTORE reads the same path on the server at
            // txtLocalHost. The check therefore matches only when both see the install folder at
            // that path.
            if (!File.Exists(Common.RealTimeValue.installFilePath + @"\DB\AWS_V5.bak"))
            {
                MessageBox.Show("本地主数据库文件不存在");
                return;
            }
            RestoreDataBase("AWS_V5", txtLocalHost.Text);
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
            // Kills the target database's sessions, then restores with REPLACE, moving the data
            // and log files into the DB subfolder.
            backStr.AppendLine(" use master; ");
            backStr.AppendLine(" declare @dbname sysname  ");
            backStr.AppendLine("  SET @dbname=@dataBaseName ");
            backStr.AppendLine("  declare @s nvarchar(1000)  ");
            backStr.AppendLine("  declare tb cursor local for  ");
            // No session is killed when db_id finds no such database, for example before it has
            // ever been restored.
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
                        // For AWS_V5 under D:\Setup the files are D:\Setup\DB\AWS_V5.bak,
                        // AWS_V5.mdf and AWS_V5_log.ldf. The backup's logical names must be AWS_V5
                        // and AWS_V5_log for the MOVE clauses to match.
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
                        // SQL failures, including ones from the kill loop, are shown with the
                        // server's message and give false.
                        MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                        isBackDBValid = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Other exception types, such as a malformed connection string, are reported the
                // same way.
                MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                isBackDBValid = false;
            }
            return isBackDBValid;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Only the local host is saved, untrimmed. Nothing checks that a test or restore
            // succeeded before moving on.
            Common.RealTimeValue.LocalDBName = txtLocalHost.Text;

            if (NextClick != null)
            {
                NextClick(this);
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
