/*
 * Reads the OS product name from the registry, falling back to Environment.OSVersion.VersionString
 * when the key or value is missing or is not a string.
 */
using System;
using Microsoft.Win32;

namespace HWRevitServerInstall
{
    public static class HWRevitServerInstaller
    {
        /// <summary>
        /// 操作系统全名，例如 "Windows 10 Pro"
        /// </summary>
        public static string GetOSFullName()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                return key?.GetValue("ProductName") as string ?? Environment.OSVersion.VersionString;
            }
        }
    }
}
