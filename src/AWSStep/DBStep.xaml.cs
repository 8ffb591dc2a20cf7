/*
 * A wizard page that tests a connection to a SQL Server instance and restores the AWS_V5 database
 * from a backup under the install folder. The host must call SetDBIP first so that the host box
 * and installFilePath are filled. Both the test and the restore log in to master as sa with the
 * password from RealTimeValue. Results are shown in message boxes, and NextClick and PreviousClick
 * hand control back to the host.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.IO;

namespace b_Setup.AWSStep
{
    /// <summary>
    /// DBStep.xaml 的交互逻辑
    /// </summary>
    public partial class DBStep : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Root of the install folder, empty until SetDBIP sets it. The backup, data and log paths
        /// are built by appending \AWS\DB\ file names to it.
        /// </summary>
        private string installFilePath = "";

        // new一个事件处理
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();

        public event PreviousClickEventArgs PreviousClick;

        public DBStep()
        {
            InitializeComponent();
        }

        private void btnLoaclHostTest_Click(object sender, RoutedEventArgs e)
        {
               // The host name is trimmed before the connection test.
               if (SqlConnectionTest(txtLocalHost.Text.Trim()))
               {
                  MessageBox.Show("本地数据连库接成功");
               }
               else
               {
                MessageBox.Show("本地数据库连接失败");
               }
        }

        public void SetDBIP(string LocalHost,string installFilePath)
        {
            txtLocalHost.Text = LocalHost;
            this.installFilePath = installFilePath;
        }
        
        /// <summary>
        /// 数据库连接测试
        /// </summary>
        /// <param name="strHost"></param>
        /// <returns></returns>
        private bool SqlConnectionTest(string strHost)
        {
            // Returns true only if Open succeeds. A SqlException, such as one from a bad host or
            // login, gives false; other exception types are not caught here and reach the caller.
            bool resultflag = false;
            //判断数据库连接
            string strSqlConn = new SqlConnectionStringBuilder { DataSource = strHost, InitialCatalog = "master", UserID = "sa", Password = Common.RealTimeValue.SaPassword }.ConnectionString;
            using (SqlConnection conn = new SqlConnection(strSqlConn))
            {
                try
                {
                    conn.Open();
                    resultflag = true;
                }
                catch (SqlException)
                {
                    resultflag = false;
                }
            }
            return resultflag;
        }

        private void btnLocalDBRestore_Click(object sender, RoutedEventArgs e)
        {
            //判断文件名是否存在
            if (File.Exists(installFilePath + @"\AWS\DB\AWS_V5.bak"))
            {
                RestoreDataBase("AWS_V5", txtLocalHost.Text);
            }
            else
            {
                MessageBox.Show("本地主数据库文件不存在");
            }
        }

        /// <summary>
        /// 初始化恢复数据库
        /// </summary>
        /// <param name="dataBaseName"></param>
        /// <returns></returns>      
        private bool RestoreDataBase(string dataBaseName, string strHost)
        {
            bool resultflag = false;
            //断开进程，恢复数据库
            StringBuilder restoreBuilder = new StringBuilder();
            // The script first kills every session attached to the target database, because
            // RESTORE needs exclusive use of the database and fails while other connections are
            // open.
            restoreBuilder.AppendLine(" use master; ");
            restoreBuilder.AppendLine(" declare @dbname sysname  ");
            restoreBuilder.AppendLine("  SET @dbname=@dataBaseName ");
            restoreBuilder.AppendLine("  declare @s nvarchar(1000)  ");
            restoreBuilder.AppendLine("  declare tb cursor local for  ");
            restoreBuilder.AppendLine("  select s='kill '+cast(spid as varchar)  ");
            restoreBuilder.AppendLine("  from master..sysprocesses  ");
            restoreBuilder.AppendLine("  where dbid=db_id(@dbname)   ");
            restoreBuilder.AppendLine("  open tb  ");
            restoreBuilder.AppendLine("  fetch next from tb into @s  ");
            restoreBuilder.AppendLine("  while @@fetch_status=0  ");
            restoreBuilder.AppendLine("  begin  ");
            restoreBuilder.AppendLine("  exec(@s)  ");
            restoreBuilder.AppendLine("  fetch next from tb into @s  ");
            restoreBuilder.AppendLine("  end  ");
            restoreBuilder.AppendLine("  close tb  ");
            restoreBuilder.AppendLine("  deallocate tb  ");

            // The backup's logical data and log files must be named dataBaseName and
            // dataBaseName_log, or SQL Server rejects the MOVE clauses. MOVE places the files next
            // to the backup, so AWS_V5 restores to AWS_V5.mdf and AWS_V5_log.ldf in \AWS\DB\.
            restoreBuilder.AppendLine(" restore database  @dbname From disk = @bakFile ");
            restoreBuilder.AppendLine("  WITH MOVE @dbname TO @mdfFile,  ");
            restoreBuilder.AppendLine("  MOVE @logName TO @ldfFile ");
            try
            {
                string strSqlConn = new SqlConnectionStringBuilder { DataSource = strHost, InitialCatalog = "master", UserID = "sa", Password = Common.RealTimeValue.SaPassword }.ConnectionString;
                using (SqlConnection conn = new SqlConnection(strSqlConn))
                {
                    try
                    {
                        conn.Open();
                        SqlCommand restoreSqlCmd = new SqlCommand(restoreBuilder.ToString(), conn);
                        // Names and paths go in as parameters rather than as script text. The
                        // script copies @dataBaseName into @dbname before using it in db_id and
                        // RESTORE.
                        restoreSqlCmd.Parameters.AddWithValue("@dataBaseName", dataBaseName);
                        restoreSqlCmd.Parameters.AddWithValue("@logName", dataBaseName + "_log");
                        restoreSqlCmd.Parameters.AddWithValue("@bakFile", installFilePath + string.Format(@"\AWS\DB\{0}.bak", dataBaseName));
                        restoreSqlCmd.Parameters.AddWithValue("@mdfFile", installFilePath + string.Format(@"\AWS\DB\{0}.mdf", dataBaseName));
                        restoreSqlCmd.Parameters.AddWithValue("@ldfFile", installFilePath + string.Format(@"\AWS\DB\{0}_log.ldf", dataBaseName));
                        // The outcome is shown to the user here. True is returned only when the
                        // whole script ran without an exception. A restore may take longer than the
                        // default 30 seconds, so it is not timed out.
                        restoreSqlCmd.CommandTimeout = 0;
                        restoreSqlCmd.ExecuteNonQuery();
                        MessageBox.Show(dataBaseName + "配置成功");
                        resultflag = true;
                    }
                    catch (SqlException ex)
                    {
                        MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                        resultflag = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                resultflag = false;
            }
            return resultflag;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (NextClick != null)
            {
                // Passes this page itself to the host.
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
