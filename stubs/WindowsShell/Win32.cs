// Stand-in for kernel32's GetPrivateProfileString (Windows only): a small managed reader of
// ini files with the same arguments and result.
using System;
using System.IO;
using System.Text;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class Win32
    {
        /// <summary>
        /// Copies the value of key in section (or def when missing) into retVal, cut to size - 1
        /// characters, and returns the number of characters copied.
        /// </summary>
        public static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath)
        {
            string value = def ?? "";
            string current = null;
            foreach (string raw in File.Exists(filePath) ? File.ReadAllLines(filePath) : new string[0])
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    value = line.Substring(equals + 1).Trim();
                    break;
                }
            }
            if (value.Length > size - 1)
                value = value.Substring(0, Math.Max(size - 1, 0));
            retVal.Clear().Append(value);
            return value.Length;
        }
    }
}
