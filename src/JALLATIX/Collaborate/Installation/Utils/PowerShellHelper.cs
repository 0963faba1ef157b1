/*
 * Runs a command line through powershell.exe in a hidden window and blocks until that process
 * exits, reading none of its output.
 */
using System.Diagnostics;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class PowerShellHelper
    {
        /// <summary>
        /// 用 PowerShell 同步执行命令行，不读取其输出
        /// </summary>
        public static void Execute4SyncIgnoreCmdOutput(string exeName, string[] args, string commandLine)
        {
            // -NoProfile skips the user's profile scripts, and & invokes commandLine as a command.
            var info = new ProcessStartInfo("powershell.exe", "-NoProfile -Command \"& " + commandLine + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }
    }
}
