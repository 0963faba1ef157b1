/*
 * Sends leveled log calls to HWLog as one line, such as "[Warn] Namespace.Type: message"; the
 * level only labels the text.
 */
using System;
using JALLATIX.Collaborate.Installation.Utils;

namespace HWlog4net.LogService
{
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error
    }

    public static class LogWrapper
    {
        public static void Log(LogLevel level, Type source, string message)
        {
            HWLog.Log($"[{level}] {source.FullName}: {message}");
        }
    }
}
