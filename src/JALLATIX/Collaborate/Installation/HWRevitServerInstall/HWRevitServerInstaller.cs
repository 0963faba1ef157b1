using System;
using Microsoft.Win32;

namespace HWRevitServerInstall
{
    public static class HWRevitServerInstaller
    {
        /// <summary>
        /// 操作系统全名，例如 "Windows 10 Pro 64-bit"
        /// </summary>
        public static string GetOSFullName()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                string name = key?.GetValue("ProductName") as string ?? Environment.OSVersion.VersionString;
                return name + (Environment.Is64BitOperatingSystem ? " 64-bit" : " 32-bit");
            }
        }
    }
}
