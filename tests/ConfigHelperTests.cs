using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using b_Setup.Common;
using Xunit;

namespace b_Setup.Tests
{
    /// <summary>
    /// The wizard pages read and write an installed program's settings through ConfigHelper,
    /// given the program's .exe path; the settings live in the .exe.config beside it.
    /// </summary>
    public class ConfigHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder and its own copy
        /// of the config.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string exe;
        private readonly ConfigHelper ch = new ConfigHelper();

        public ConfigHelperTests()
        {
            Directory.CreateDirectory(dir);
            exe = Path.Combine(dir, "AutoScale.exe");
            File.WriteAllText(exe, "");
            // ConfigHelper is handed the .exe path; the settings sit beside it under that name
            // plus ".config".
            File.WriteAllText(exe + ".config",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<configuration><appSettings>" +
                "<add key=\"DBIP\" value=\"127.0.0.1\" />" +
                "<add key=\"MachineID\" value=\"M01\" />" +
                "</appSettings></configuration>");
        }

        public void Dispose()
        {
            // Recursive, because the folder still holds both files.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GetAppConfigs_ReadsTheProgramsAppSettings()
        {
            Dictionary<string, string> dic = ch.GetAppConfigs(exe);

            Assert.Equal(2, dic.Count);
            Assert.Equal("127.0.0.1", dic["DBIP"]);
            Assert.Equal("M01", dic["MachineID"]);
        }

        [Fact]
        public void UpdateAppConfig_ChangesExistingKeyAddsMissingKeyAndKeepsTheRest()
        {
            ch.UpdateAppConfig(new Dictionary<string, string> { { "DBIP", "10.0.0.5" }, { "LineNo", "3" } }, exe);

            // Reads the file directly instead of through ConfigHelper, so this checks what reached
            // disk. ToDictionary throws on a repeated key, so writing a second DBIP entry fails
            // the test.
            Dictionary<string, string> saved = XDocument.Load(exe + ".config")
                .Descendants("appSettings").Elements("add")
                .ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            Assert.Equal(new Dictionary<string, string> { { "DBIP", "10.0.0.5" }, { "MachineID", "M01" }, { "LineNo", "3" } }, saved);
        }
    }
}
