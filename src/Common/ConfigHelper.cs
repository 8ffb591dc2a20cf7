using System.Collections.Generic;
using System.Configuration;

namespace b_Setup.Common
{
    /// <summary>
    /// 读写已安装程序的 .exe.config 中的 appSettings
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// 读取 exePath 程序配置文件 (exePath + ".config") 的 appSettings
        /// </summary>
        public Dictionary<string, string> GetAppConfigs(string exePath)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(exePath);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Only the appSettings section is read. Other sections of the file are not returned.
            foreach (KeyValueConfigurationElement item in config.AppSettings.Settings)
            {
                dic[item.Key] = item.Value;
            }
            return dic;
        }

        /// <summary>
        /// 写入 appSettings：已有的键改值，没有的键新增，其余的键不变
        /// </summary>
        public void UpdateAppConfig(Dictionary<string, string> dic, string exePath)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(exePath);
            KeyValueConfigurationCollection settings = config.AppSettings.Settings;
            foreach (KeyValuePair<string, string> item in dic)
            {
                // The indexer gives null for a missing key, and that decides between update and
                // add.
                if (settings[item.Key] != null)
                {
                    settings[item.Key].Value = item.Value;
                }
                else
                {
                    settings.Add(item.Key, item.Value);
                }
            }
            // Modified saves only the changed settings. The rest of the file stays as it was.
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
