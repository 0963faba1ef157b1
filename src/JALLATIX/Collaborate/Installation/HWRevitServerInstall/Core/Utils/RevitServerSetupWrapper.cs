/*
 * Finds the installed server versions in the local machine registry and resolves each version's
 * project folder. GetRevitServerInfo scans, on a worker thread, subkeys named with the server
 * prefix followed by a number. GetProjectDirectory prefers the registry's ProjectsDirectory.
 * Failing that, it uses a matching folder among ServerManager.AllDirs, and last a default path
 * built from a format constant.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using HWRevitServerInstall.Core.bean;
using JALLATIX.Collaborate.Installation;
using Microsoft.Win32;

namespace HWRevitServerInstall.Core.Utils
{
    public static class RevitServerSetupWrapper
    {
        /// <summary>
        /// 本机已安装的 Revit Server（注册表 SOFTWARE\Autodesk\Revit Server 20xx），按版本号
        /// </summary>
        public static Task<Dictionary<int, RevitServerInstallInfo>> GetRevitServerInfo(Window owner)
        {
            return Task.Run(() =>
            {
                var result = new Dictionary<int, RevitServerInstallInfo>();
                using (RegistryKey autodesk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk"))
                {
                    // A missing parent key gives an empty result instead of an error.
                    foreach (string name in autodesk?.GetSubKeyNames() ?? new string[0])
                    {
                        // "Revit Server 2020" gives 2020; names whose suffix is not an integer are
                        // skipped.
                        if (!name.StartsWith("Revit Server ") || !int.TryParse(name.Substring("Revit Server ".Length), out int version))
                            continue;
                        using (RegistryKey key = autodesk.OpenSubKey(name))
                        {
                            // Registry values that are missing or are not strings become null.
                            result[version] = new RevitServerInstallInfo
                            {
                                Version = version,
                                InstallDir = key.GetValue("InstallLocation") as string,
                                ProjectDir = key.GetValue("ProjectsDirectory") as string
                            };
                        }
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// 已安装的 Revit Server 的项目目录
        /// </summary>
        public static string GetProjectDirectory(Dictionary<int, RevitServerInstallInfo> installInfos, IList<string> allDirs, RevitServerVersion version)
        {
            // Throws KeyNotFoundException if the version is missing from installInfos.
            string projectDir = installInfos[(int)version].ProjectDir;
            return string.IsNullOrEmpty(projectDir) ? GetProjectDirectory(allDirs, version) : projectDir;
        }

        /// <summary>
        /// 数据目录中该版本的项目目录；没有时为默认目录
        /// </summary>
        public static string GetProjectDirectory(IList<string> allDirs, RevitServerVersion version)
        {
            string name = "Revit Server " + (int)version;
            // Compares only the last folder name, after trailing separators are trimmed, so a path
            // ending in "Revit Server 2020\" matches version 2020.
            return allDirs.FirstOrDefault(dir => Path.GetFileName(dir.TrimEnd('\\', '/')) == name)
                ?? string.Format(Constant.DefaultRevitServerInstallDir, (int)version);
        }
    }

    public static class ServerManager
    {
        /// <summary>
        /// A fixed absolute data root; AllDirs reads the folder again on every access.
        /// </summary>
        public const string DataDir = @"C:\ProgramData\HWModelServer\Data";

        /// <summary>
        /// 模型服务端数据目录下已有的目录
        /// </summary>
        public static IList<string> AllDirs => Directory.Exists(DataDir) ? Directory.GetDirectories(DataDir) : new string[0];
    }
}
