/*
 * Reads an installed product's version from readme.txt in a given directory. DetectVersion scans
 * the file line by line and takes the first line of the form version=X or version: X, ignoring
 * case. CheckInstalled turns that into the version string, or null.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace HWInstallProcess.Revit
{
    /// <summary>
    /// 安装目录中的产品：版本号写在 readme.txt 的 "version=" 行
    /// </summary>
    public class Revit
    {
        private readonly string _installDir;

        public Revit(string installDir)
        {
            _installDir = installDir;
        }

        public bool DetectVersion(out string version)
        {
            version = null;
            // A null directory is treated as empty, so readme.txt is then looked for relative to
            // the current directory.
            string readme = Path.Combine(_installDir ?? "", "readme.txt");
            if (!File.Exists(readme))
                return false;
            foreach (string line in File.ReadAllLines(readme))
            {
                // For a line "  Version = 2.1.0 beta", group v captures "2.1.0", because \S+ stops
                // at the first space.
                Match match = Regex.Match(line, @"^\s*version\s*[=:]\s*(?<v>\S+)", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    version = match.Groups["v"].Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 已安装时返回版本号，否则返回 null
        /// </summary>
        public string CheckInstalled()
        {
            return DetectVersion(out string version) ? version : null;
        }
    }
}
