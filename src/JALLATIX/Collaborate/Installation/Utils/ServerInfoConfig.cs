/*
 * A singleton that reads server settings once, on first use, from HWServerInfo.ini in the temp
 * folder. It falls back to defaults when the file or a key is missing.
 */
namespace JALLATIX.Collaborate.Installation.Utils
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows;

    internal class ServerInfoConfig
    {
        public static readonly ServerInfoConfig Instance = new ServerInfoConfig();

        private ServerInfoConfig()
        {
            IEProxyAvailable = false;
            CommonServerDomain = "";
            string iniConfig = Path.Combine(Path.GetTempPath(), "HWServerInfo.ini");
            if (File.Exists(iniConfig))
            {
                CommonServerDomain = this.GetSetting(iniConfig, "ServerInfo", "CommonServerDomain");
                // Only the value yes, in any letter case, turns the proxy flag on.
                IEProxyAvailable = string.Equals(this.GetSetting(iniConfig, "ServerInfo", "IEProxyAvailable"), "yes", StringComparison.CurrentCultureIgnoreCase);
            }

            // The default domain applies both when the file is absent and when the key is blank or
            // whitespace.
            if (string.IsNullOrWhiteSpace(CommonServerDomain))
            {
                CommonServerDomain = "http://common.example";
            }
        }

        public bool IEProxyAvailable { get; private set; }

        public string CommonServerDomain { get; private set; }

        private string GetSetting(string iniConfig, string sectionName, string key)
        {
            // The buffer capacity and the size passed to the read are both 255. The empty default
            // is what comes back for a missing key.
            StringBuilder temp = new StringBuilder(255);
            Win32.GetPrivateProfileString(sectionName, key, "", temp, 255, iniConfig);
            return temp.ToString();
        }
    }
}
