using System.Management;

namespace b_Setup.Common
{
    /// <summary>
    /// 本机设置
    /// </summary>
    public static class ComputerSetting
    {
        /// <summary>
        /// 通过 WMI 给网卡设置静态 IP。adapterName 为网卡描述，空则取第一个启用 IP 的网卡；
        /// gateway、dns 为 null 时不设置。
        /// </summary>
        public static void SetComputerIP(string adapterName, string[] ip, string[] submask, string[] gateway, string[] dns)
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            foreach (ManagementObject mo in mc.GetInstances())
            {
                if (!(bool)mo["IPEnabled"])
                    continue;
                if (adapterName != "" && (string)mo["Description"] != adapterName)
                    continue;

                ManagementBaseObject inPar = mo.GetMethodParameters("EnableStatic");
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
                break;
            }
        }
    }
}
