/*
 * File-system helpers for the installer. They create folders and files on demand, copy a directory
 * tree recursively with overwrite, kill processes by name and location, and back up or delete an
 * install folder. Backup and delete catch errors, log them through HWLog.UpdateLog and return
 * false. KillProcess logs each failing process and continues; the other helpers let exceptions
 * propagate.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class IOUtils
    {
        public static void CheckDirWithCreate(string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// 复制目录及其内容，覆盖已存在的文件
        /// </summary>
        public static void CopyDirectory(string src, string dst)
        {
            CheckDirWithCreate(dst);
            // Files in dst that are not in src are kept, so the copy merges into dst rather than
            // mirroring src.
            foreach (string file in Directory.GetFiles(src))
                File.Copy(file, Path.Combine(dst, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(src))
                CopyDirectory(dir, Path.Combine(dst, Path.GetFileName(dir)));
        }

        /// <summary>
        /// 结束该名称且程序位于 dir 之下的进程
        /// </summary>
        public static void KillProcess(string processName, string dir)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                try
                {
                    // Case-insensitive prefix test on the executable's full path. Reading
                    // MainModule can throw for processes this one cannot inspect; those are logged
                    // and skipped.
                    if (process.MainModule.FileName.StartsWith(dir, StringComparison.OrdinalIgnoreCase))
                        process.Kill();
                }
                catch (Exception e)
                {
                    HWLog.Info($"KillProcess {processName}: {e.Message}");
                }
            }
        }

        /// <summary>
        /// 文件不存在时创建它并写入内容
        /// </summary>
        public static void CheckFileAndWriteContext(string path, string context)
        {
            if (File.Exists(path))
                return;
            // GetFullPath lets a bare file name resolve to the current directory, so
            // GetDirectoryName does not return an empty string here.
            CheckDirWithCreate(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, context);
        }

        /// <summary>
        /// 把旧目录备份到 parentDir 下的 "名称_backup"
        /// </summary>
        public static bool BackupCloudRevitDir(string oldDir, string parentDir)
        {
            try
            {
                // A missing source counts as success because there is nothing to back up.
                if (!Directory.Exists(oldDir))
                    return true;
                // TrimEnd strips trailing separators so GetFileName returns the folder name:
                // C:\x\Cloud\ with parent C:\x gives C:\x\Cloud_backup.
                string backup = Path.Combine(parentDir, Path.GetFileName(oldDir.TrimEnd('\\', '/')) + "_backup");
                // An older backup is deleted first so the copy does not merge into stale files.
                if (Directory.Exists(backup))
                    Directory.Delete(backup, true);
                CopyDirectory(oldDir, backup);
                return true;
            }
            catch (Exception e)
            {
                HWLog.UpdateLog("Backup failed: " + e.Message);
                return false;
            }
        }

        public static bool DeleteCloudRevitDir(string dir)
        {
            try
            {
                // Deletes recursively; a missing folder counts as success.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
                return true;
            }
            catch (Exception e)
            {
                HWLog.UpdateLog("Delete failed: " + e.Message);
                return false;
            }
        }
    }
}
