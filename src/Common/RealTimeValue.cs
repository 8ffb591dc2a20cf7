/*
 * Holds mutable static values that the install steps share, so what one step sets (paths, database
 * names, network and PC options) later steps can read; SaPassword is read from appSettings when
 * the class is first used, and is null if the key is missing.
 */
using System.Collections.Generic;
using System.Configuration;

namespace b_Setup.Common
{
    /// <summary>
    /// 各安装步骤共用的值
    /// </summary>
    public static class RealTimeValue
    {
        //安装路径
        public static string installFilePath = "";
        //程序、数据库、原料区数据库的压缩包
        public static string sourceAppFilePath = "";
        public static string sourceDBFilePath = "";
        public static string sourceMaterialDBFilePath = "";
        //要解压的压缩包：App、DB、LineInventory → 压缩包路径
        public static Dictionary<string, string> DecompressionFile = new Dictionary<string, string>();
        //本地数据库、原料区数据库
        public static string LocalDBName = @"127.0.0.1\SQLExpress";
        /// <summary>
        /// Unlike LocalDBName, this starts empty, so a step must set it before use.
        /// </summary>
        public static string LocalMaterialDBName = "";
        //数据库 sa 密码，在 b_Setup.exe.config 的 appSettings 中设定
        public static string SaPassword = ConfigurationManager.AppSettings["SaPassword"];
        //本机IP、PLC IP、站号
        public static string pcIP = "";
        public static string plcIP = "";
        public static string plcStation = "";
        /// <summary>
        /// Defaults to MainScale until a step picks another value.
        /// </summary>
        public static ScaleCodeEnum ScaleCode = ScaleCodeEnum.MainScale;
        //电脑设置
        public static bool IsSettingFireWall = false;
        /// <summary>
        /// Each flag starts false, so an option stays off unless a step sets it.
        /// </summary>
        public static bool IsSettingSleep = false;
        public static bool IsSettingIP = false;
        public static bool IsDBVerify = false;
    }
}
