/*
 * Opens a file, folder or URL with whatever program the shell associates with it.
 */
using System.Diagnostics;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class ProcHelper
    {
        /// <summary>
        /// 用系统默认程序打开文件、目录或网址
        /// </summary>
        public static void StartDefaultProc(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }
    }
}
