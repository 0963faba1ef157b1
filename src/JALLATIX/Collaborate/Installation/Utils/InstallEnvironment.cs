/*
 * Writes a message to standard output, flushes it so it survives the exit, then ends the process
 * with that code.
 */
using System;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class InstallEnvironment
    {
        /// <summary>
        /// 把消息写到标准输出，然后以该退出码结束进程
        /// </summary>
        public static int Exit(int exitCode, string message)
        {
            Console.Out.WriteLine(message);
            Console.Out.Flush();
            Environment.Exit(exitCode);
            return exitCode;
        }
    }
}
