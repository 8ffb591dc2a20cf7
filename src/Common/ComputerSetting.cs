using System;
using System.Diagnostics;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;

namespace b_Setup.Common
{
    /// <summary>
    /// 本机设置
    /// </summary>
    public static class ComputerSetting
    {
        /// <summary>
        /// 关闭所有配置文件的 Windows 防火墙
        /// </summary>
        public static void CloseFireWall()
        {
            // Turns the firewall off for the domain, private and public profiles in one command.
            RunCommand("netsh", "advfirewall set allprofiles state off");
        }

        /// <summary>
        /// 关闭睡眠：接通电源和使用电池时的待机时间都设为 0（从不）
        /// </summary>
        public static void CloseSleep()
        {
            RunCommand("powercfg", "/change standby-timeout-ac 0");
            RunCommand("powercfg", "/change standby-timeout-dc 0");
        }

        /// <summary>
        /// 本地 SQL Server Express 实例改为 SQL Server 和 Windows 身份验证 (LoginMode 2)，
        /// 再重启它的服务，数据库页才能用 sa 登录
        /// </summary>
        public static void SetDBVerify()
        {
            // The 64-bit registry view lets a 32-bit process still read the native SQL Server
            // keys.
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                string instance;
                using (RegistryKey names = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                {
                    // Maps the SQLEXPRESS instance to its folder name under Microsoft SQL Server.
                    // The next key path is built from that name.
                    instance = (string)names.GetValue("SQLEXPRESS");
                }
                using (RegistryKey key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\" + instance + @"\MSSQLServer", true))
                {
                    // A value of 2 means mixed authentication. It takes effect only after the
                    // service restarts below.
                    key.SetValue("LoginMode", 2, RegistryValueKind.DWord);
                }
            }
            using (ServiceController service = new ServiceController("MSSQL$SQLEXPRESS"))
            {
                // A running service is stopped first, because Start throws on a service that is
                // already running.
                if (service.Status != ServiceControllerStatus.Stopped)
                {
                    service.Stop();
                    // If the service does not reach this state within 60 seconds, WaitForStatus
                    // throws.
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                }
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
            }
        }

        /// <summary>
        /// 通过 WMI 给网卡设置静态 IP，只在电脑设置页勾选了 IP 时执行。adapterName 为网卡描述，
        /// 空则取第一个启用 IP 的网卡；gateway、dns 为 null 时不设置。
        /// </summary>
        public static void SetComputerIP(string adapterName, string[] ip, string[] submask, string[] gateway, string[] dns)
        {
            // Returns at once unless the IP option was chosen, so callers need not check the flag.
            if (!RealTimeValue.IsSettingIP)
                return;
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            foreach (ManagementObject mo in mc.GetInstances())
            {
                if (!(bool)mo["IPEnabled"])
                    continue;
                // An empty adapterName matches every enabled adapter, so the first enabled one is
                // used.
                if (adapterName != "" && (string)mo["Description"] != adapterName)
                    continue;

                ManagementBaseObject inPar = mo.GetMethodParameters("EnableStatic");
                // WMI takes arrays here. The subnet mask at each index belongs to the IP address
                // at the same index.
                inPar["IPAddress"] = ip;
                inPar["SubnetMask"] = submask;
                mo.InvokeMethod("EnableStatic", inPar, null);

                if (gateway != null)
                {
                    inPar = mo.GetMethodParameters("SetGateways");
                    inPar["DefaultIPGateway"] = gateway;
                    mo.InvokeMethod("SetGateways", inPar, null);
                }
                if (dns != null)
                {
                    inPar = mo.GetMethodParameters("SetDNSServerSearchOrder");
                    inPar["DNSServerSearchOrder"] = dns;
                    mo.InvokeMethod("SetDNSServerSearchOrder", inPar, null);
                }
                // Only the first matching adapter is changed.
                break;
            }
        }

        private static void RunCommand(string fileName, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.CreateNoWindow = true;
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                // Blocks until the command exits. The exit code is not read.
                process.WaitForExit();
            }
        }
    }
}
