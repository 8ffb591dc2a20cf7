/*
 * Configures the SQL Server databases for the installation. The user can test sa connections to a
 * local host and a raw-material host, restore databases from backups in the DB folder under
 * RealTimeValue.installFilePath, and define a linked server named Tanks on the raw-material host.
 * Every server call opens its own connection to master with sa and RealTimeValue.SaPassword, so
 * these shared values must be set before any button is used. The host code fills both host boxes
 * through SetDBIP, which also decides whether the raw-material restore is allowed. Next and
 * Previous only raise events for the host to move between pages.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

namespace b_Setup.SetupStep
{
    /// <summary>
    /// DBStep.xaml 的交互逻辑
    /// </summary>
    public partial class DBStep : UserControl
    {
        /// <summary>
        /// Raised by Next with this page itself as the argument, without checking any connection or
        /// restore first.
        /// </summary>
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();
        public event PreviousClickEventArgs PreviousClick;

        public DBStep()
        {
            InitializeComponent();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (this.NextClick != null)
            {
                this.NextClick(this);
            }
        }

        private void btnLoaclHostTest_Click(object sender, RoutedEventArgs e)
        {
            if (this.SqlConnectionTest(this.txtLocalHost.Text.Trim()))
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
            if (this.SqlConnectionTest(this.txtRemoteHost.Text.Trim()))
            {
                MessageBox.Show("原料区数据库库连接成功");
            }
            else
            {
                MessageBox.Show("原料区数据库连接失败");
            }
        }

        /// <summary>
        /// isMainDB enables or disables only the raw-material restore button; the linked-server
        /// button and both test buttons are not touched here.
        /// </summary>
        public void SetDBIP(string LocalHost, string RemoteHost, bool isMainDB)
        {
            this.txtLocalHost.Text = LocalHost;
            this.txtRemoteHost.Text = RemoteHost;

            this.btnRemoteDBRestore.IsEnabled = isMainDB;
        }

        /// <summary>
        /// 数据库连接测试
        /// </summary>
        /// <param name="strHost">服务器IP地址</param>
        /// <returns></returns>
        private bool SqlConnectionTest(string strHost)
        {
            bool blnFlag = false;
            // Success means the server answered and accepted the sa password. Any SqlException,
            // such as from an unreachable host or a failed login, gives false, and the using block
            // disposes the connection either way.
            string connetionString = string.Format("Data Source={0};Initial Catalog=master;User ID=sa;Pwd={1}", strHost, RealTimeValue.SaPassword);

            using (SqlConnection conn = new SqlConnection(connetionString))
            {
                try
                {
                    conn.Open();
                    blnFlag = true;
                }
                catch (SqlException)
                {
                    blnFlag = false;
                }
            }
            return blnFlag;
        }

        private void btnLocalDBRestore_Click(object sender, RoutedEventArgs e)
        {
            // The backup is looked for on this machine's disk, while the restore is run by the SQL
            // Server named in the local host box, which opens the same path on its own side.
            if (File.Exists(RealTimeValue.installFilePath + @"\AutoWeighingSystem\DB\AMMWS.bak"))
            {
                // The two restores run independently, so a missing main backup does not stop the
                // language database. A failed restore shows its own message.
                this.RestoreDataBase("AMMWS", this.txtLocalHost.Text);
            }
            else
            {
                MessageBox.Show("本地主数据库文件不存在");
            }

            if (File.Exists(RealTimeValue.installFilePath + @"\AutoWeighingSystem\DB\AMMWS_Language.bak"))
            {
                this.RestoreDataBase("AMMWS_Language", this.txtLocalHost.Text);
            }
            else
            {
                MessageBox.Show("本地语言包数据库文件不存在");
            }
        }

        private void btnRemoteDBRestore_Click(object sender, RoutedEventArgs e)
        {
            // The raw-material server opens the backup on its own disk, so it is looked for there.
            if (SetupControl.MainDBStep.ServerFileExists(RealTimeValue.installFilePath + @"\AutoWeighingSystem\DB\LineInventory.bak", this.txtRemoteHost.Text))
            {
                this.RestoreDataBase("LineInventory", this.txtRemoteHost.Text);
            }
            else
            {
                MessageBox.Show("原料区数据库文件不存在");
            }
        }

        /// <summary>
        /// Restores dataBaseName on strHost and places the data and log files next to the backup.
        /// With install path C:\Setup and "AMMWS" that is C:\Setup\AutoWeighingSystem\DB\AMMWS.bak,
        /// AMMWS.mdf and AMMWS_log.ldf. These paths are resolved by the SQL Server on strHost, not
        /// by this machine. Returns false on any failure, after showing it to the user.
        /// </summary>
        private bool RestoreDataBase(string dataBaseName, string strHost)
        {
            bool blnFlag = false;
            StringBuilder sbSQL = new StringBuilder();

            // Before restoring, a cursor over master..sysprocesses builds one kill command per
            // session using the target database and runs each, so no open connection blocks the
            // restore; use master keeps this connection itself out of that database.
            sbSQL.AppendLine(" use master; ");
            sbSQL.AppendLine(" declare @dbname sysname  ");
            sbSQL.AppendLine(string.Format("  SET @dbname='{0}' ", dataBaseName));
            sbSQL.AppendLine("  declare @s nvarchar(1000)  ");
            sbSQL.AppendLine("  declare tb cursor local for  ");
            sbSQL.AppendLine("  select s='kill '+cast(spid as varchar)  ");
            sbSQL.AppendLine("  from master..sysprocesses  ");
            sbSQL.AppendLine("  where dbid=db_id(@dbname)   ");
            sbSQL.AppendLine("  open tb  ");
            sbSQL.AppendLine("  fetch next from tb into @s  ");
            sbSQL.AppendLine("  while @@fetch_status=0  ");
            sbSQL.AppendLine("  begin  ");
            sbSQL.AppendLine("  exec(@s)  ");
            sbSQL.AppendLine("  fetch next from tb into @s  ");
            sbSQL.AppendLine("  end  ");
            sbSQL.AppendLine("  close tb  ");
            sbSQL.AppendLine("  deallocate tb  ");
            // MOVE refers to logical file names, so the backup must contain files named
            // dataBaseName and dataBaseName_log; for AMMWS these are AMMWS and AMMWS_log.
            sbSQL.AppendLine(string.Format(" restore database  {0} From disk = @bakPath ", dataBaseName));

            sbSQL.AppendLine(
                string.Format("  WITH MOVE '{0}' TO @mdfPath,  ",
                    dataBaseName
                    ));

            sbSQL.AppendLine(
                string.Format("  MOVE '{0}_log' TO @logPath ",
                    dataBaseName
                    ));

            try
            {
                string connetionString = string.Format("Data Source={0};Initial Catalog=master;User ID=sa;Pwd={1}", strHost, RealTimeValue.SaPassword);

                using (SqlConnection conn = new SqlConnection(connetionString))
                {
                    try
                    {
                        conn.Open();     //打开连接
                        SqlCommand cmd = new SqlCommand(sbSQL.ToString(), conn);
                        // These three parameters are the ones the RESTORE text refers to, and all
                        // of them point into the same DB folder under the install path.
                        cmd.Parameters.AddWithValue("@bakPath", RealTimeValue.installFilePath + string.Format(@"\AutoWeighingSystem\DB\{0}.bak", dataBaseName));
                        cmd.Parameters.AddWithValue("@mdfPath", RealTimeValue.installFilePath + string.Format(@"\AutoWeighingSystem\DB\{0}.mdf", dataBaseName));
                        cmd.Parameters.AddWithValue("@logPath", RealTimeValue.installFilePath + string.Format(@"\AutoWeighingSystem\DB\{0}_log.ldf", dataBaseName));
                        // A restore may take longer than the default 30 seconds, so it is not timed
                        // out.
                        cmd.CommandTimeout = 0;
                        cmd.ExecuteNonQuery();

                        // Success is reported per database, so the local restore button can show
                        // two messages, one for each backup.
                        MessageBox.Show(dataBaseName + "配置成功");

                        blnFlag = true;
                    }
                    catch (SqlException ex)
                    {
                        MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                        blnFlag = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(dataBaseName + "配置失败" + ex.Message);
                blnFlag = false;
            }

            return blnFlag;
        }

        private void btnRemoteServer_Click(object sender, RoutedEventArgs e)
        {
            // The host is first checked with a separate test connection; on failure only a message
            // is shown and no SQL runs.
            if (this.SqlConnectionTest(this.txtRemoteHost.Text.Trim()))
            {
                string connetionString = string.Format("Data Source={0};Initial Catalog=master;User ID=sa;Pwd={1}", this.txtRemoteHost.Text.Trim(), RealTimeValue.SaPassword);

                using (SqlConnection conn = new SqlConnection(connetionString))
                {
                    try
                    {
                        conn.Open();     //打开连接

                        StringBuilder sbSQL = new StringBuilder();
                        // Drops any existing 'Tanks' so the button can be pressed again. Its default
                        // login mapping is removed first, the others with the server itself.
                        sbSQL.AppendLine(" if((select COUNT(1) from sys.servers where name='Tanks')>0) ");
                        sbSQL.AppendLine(" begin ");
                        sbSQL.AppendLine(" exec sp_droplinkedsrvlogin 'Tanks',null ");
                        sbSQL.AppendLine(" exec sp_dropserver 'Tanks','droplogins' ");
                        sbSQL.AppendLine(" end ");
                        // Tanks uses the SQLOLEDB provider with the raw-material host box's own
                        // text as its data source, so on that server Tanks refers to the same host
                        // it is defined on.
                        sbSQL.AppendLine(" exec sp_addlinkedserver 'Tanks','','SQLOLEDB',@dataSource ");
                        // Only the local sa login is mapped to sa on the linked server; other local
                        // logins keep the default mapping to themselves.
                        sbSQL.AppendLine(" exec sp_addlinkedsrvlogin 'Tanks','false','sa','sa',@saPassword ");

                        SqlCommand cmd = new SqlCommand(sbSQL.ToString(), conn);
                        cmd.Parameters.AddWithValue("@dataSource", this.txtRemoteHost.Text.Trim());
                        cmd.Parameters.AddWithValue("@saPassword", RealTimeValue.SaPassword);
                        // The drop and the re-create run as one batch; if it fails, only the
                        // SqlException's message is shown.
                        cmd.ExecuteNonQuery();

                        MessageBox.Show("配置成功");
                    }
                    catch (SqlException ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            else
            {
                MessageBox.Show("原料区连接失败");
            }
        }

        /// <summary>
        /// Only raises PreviousClick; the host names typed here and any restore already done are
        /// kept.
        /// </summary>
        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (this.PreviousClick != null)
            {
                this.PreviousClick();
            }
        }
    }
}
