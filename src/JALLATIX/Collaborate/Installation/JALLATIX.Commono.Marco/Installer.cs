/*
 * Global installer state as a singleton holding one flag, plus an error enum and an
 * InstallException that carries it. The exception message appends the enum name, as in "Command
 * line argument error: NOT_SUPPORTED".
 */
using System;

namespace JALLATIX.Commono.Marco
{
    /// <summary>
    /// 安装程序的全局状态
    /// </summary>
    public class Installer
    {
        public static Installer Instance { get; } = new Installer();

        private Installer()
        {
        }

        /// <summary>
        /// 第一个命令行参数是否已被记录
        /// </summary>
        public bool IsCheck { get; set; }
    }

    /// <summary>
    /// 命令行参数错误
    /// </summary>
    public enum CommandLineArgsException
    {
        NOT_SUPPORTED
    }

    public class InstallException : Exception
    {
        public InstallException(CommandLineArgsException error) : base("Command line argument error: " + error)
        {
            Error = error;
        }

        public CommandLineArgsException Error { get; }
    }
}
