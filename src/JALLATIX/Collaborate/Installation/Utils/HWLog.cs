/*
 * Appends timestamped, level-tagged lines to a log file in the temp folder, with one lock
 * serializing writes within this process; each public method differs only in its tag. EncryptHWLog
 * replaces a file's contents with a DPAPI blob scoped to the current user, so only that user on
 * that machine can decrypt it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace JALLATIX.Collaborate.Installation.Utils
{
    /// <summary>
    /// 安装、更新、卸载日志，写入临时目录下的 HWInstall.log
    /// </summary>
    public static class HWLog
    {
        private static readonly object Lock = new object();

        /// <summary>
        /// Settable so callers can redirect the log; a change applies from the next write.
        /// </summary>
        public static string LogPath { get; set; } = Path.Combine(Path.GetTempPath(), "HWInstall.log");

        public static void Info(string message) => Write("INFO", message);

        public static void Debug(string message) => Write("DEBUG", message);

        public static void Log(string message) => Write("LOG", message);

        public static void InstallLog(string message) => Write("INSTALL", message);

        public static void UpdateLog(string message) => Write("UPDATE", message);

        public static void UnInstall(string message) => Write("UNINSTALL", message);

        /// <summary>
        /// 用当前用户的数据保护加密日志文件
        /// </summary>
        public static void EncryptHWLog(string file)
        {
            byte[] data = File.ReadAllBytes(file);
            // Overwrites the file in place. No extra entropy is passed, so the current user scope
            // alone is enough to decrypt.
            File.WriteAllBytes(file, ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser));
        }

        private static void Write(string level, string message)
        {
            lock (Lock)
            {
                // Each call opens, appends to and closes the file. The lock does not coordinate
                // with other processes.
                File.AppendAllText(LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{level}] {message}{Environment.NewLine}");
            }
        }
    }
}
