/*
 * Appends installer messages to InstallLog.txt in the temp folder, one line per call to the file
 * writer. WriteLine is the virtual hook for other outputs. The base version writes to the file
 * only when its flag is true, so lines passed with false reach the file only through the direct
 * WriteToFile calls.
 */
using System;
using System.IO;
using JALLATIX.Collaborate.Installation;

namespace JALLATIX.Collaborate.Installation
{
    public class Logger : ILoger
    {
        readonly string LOG_PATH = Path.Combine(Path.GetTempPath(), "InstallLog.txt");
        public static readonly ILoger Instance = new Logger();
        private Logger()
        {
        }
        public void Log(string txt)
        {
            WriteLine(txt, false);
            WriteToFile(txt);
        }
        public void Warning(string warning, string detail = null)
        {
            WriteLine(warning, true);
            if (detail == null) return;
            // "Detail:" is seven characters, so PadLeft(8) adds one leading space; "Error:" gets
            // two.
            WriteLine("Detail:".PadLeft(8, ' ') + detail, false);
            WriteToFile(warning + "Detail:".PadLeft(8, ' ') + detail);
        }
        public void Error(string error, string detail = null)
        {
            WriteLine("Error:".PadLeft(8, ' ') + error, true);
            if (detail == null) return;
            WriteLine("Detail:".PadLeft(8, ' ') + detail, false);
            WriteToFile("Detail:".PadLeft(8, ' ') + detail);
        }
        public void Error(Exception ex)
        {
            WriteLine("Error:".PadLeft(8, ' ') + ex.Message, false);
            WriteLine("Detail:".PadLeft(8, ' ') + ex.StackTrace, false);
            WriteToFile("Error:".PadLeft(8, ' ') + ex.Message);
            WriteToFile("Detail:".PadLeft(8, ' ') + ex.StackTrace);
        }
        protected virtual void WriteLine(string line, bool writeToFile)
        {
            if (writeToFile)
            {
                this.WriteToFile(line);
            }
        }
        private void WriteToFile(string line)
        {
            // Opens, appends to and closes the file on each call, creating it if absent; an I/O
            // failure propagates to the caller.
            File.AppendAllLines(this.LOG_PATH, new string[] { line });
        }
    }
}
