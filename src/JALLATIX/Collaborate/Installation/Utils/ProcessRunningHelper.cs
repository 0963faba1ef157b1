/*
 * Empties a directory by deleting its files and then each subdirectory recursively, while keeping
 * the directory itself.
 */
using System;
using System.IO;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class ProcessRunningHelper
    {
        /// <summary>
        /// 清空目录中的内容；失败时返回异常
        /// </summary>
        public static Tuple<bool, Exception> ClearDir(string dir)
        {
            // A failure stops at that item, leaving earlier deletions done, and is returned as
            // (false, exception) rather than thrown.
            try
            {
                foreach (string file in Directory.GetFiles(dir))
                    File.Delete(file);
                foreach (string sub in Directory.GetDirectories(dir))
                    Directory.Delete(sub, true);
                return Tuple.Create(true, (Exception)null);
            }
            catch (Exception e)
            {
                return Tuple.Create(false, e);
            }
        }
    }
}
