/*
 * Gathers installer settings in one singleton: fixed file names and product ids, paths built from
 * environment variables, and settable names and versions that other code fills in. Instance fields
 * are computed once, when Instance is created. The static properties re-read the environment on
 * every access.
 */
using System;
using JALLATIX.Collaborate.Installation;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics;

namespace JALLATIX.Collaborate.Installation
{
    public class Constant
    {
        public static readonly Constant Instance = new Constant();

        /// <summary>
        /// Private so that Instance is the only object of this class.
        /// </summary>
        private Constant()
        {
        }

        //1. 获取版本号

        public string ClientVersion { get; set; }
        public string ModelSrvVersion { get; set; }


        /// <summary>
        /// Path.GetTempPath ends with a directory separator, so file names can be appended
        /// directly.
        /// </summary>
        public readonly string UnInstallUpdateExePath = Path.GetTempPath();
        /// <summary>
        /// If ALLUSERSPROFILE is unset, the null concatenates as empty and only the relative tail
        /// remains.
        /// </summary>
        public readonly string InstallConfigPath = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\Microsoft\Windows\Start Menu\Programs\";
 
        public const int XTProductID = 11;
        public const int XTModelServerProductID = 12;

        public const string XTProductInstallConfig = "xtclient.xml";
        public const string XTModelServerProductInstallConfig = "xtserver.xml";

        /// <summary>
        /// Filled with string.Format; for example, formatting with 2020 gives a path ending in
        /// Revit Server 2020\, which the pattern below accepts.
        /// </summary>
        public const string DefaultRevitServerInstallDir = @"C:\ProgramData\HWModelServer\Data\Revit Server {0}\";
        /// <summary>
        /// Matches only that exact directory with a four-digit suffix, with or without one trailing
        /// backslash. The match is case-sensitive unless the caller passes RegexOptions.IgnoreCase.
        /// </summary>
        public const string DefaultRevitServerInstallDirPattern = @"^C:\\ProgramData\\HWModelServer\\Data\\Revit Server \d\d\d\d\\?$";
        public const string URL_REVIT_SERVER_HELP = "http://forum.example/forum.php?mod=viewthread&tid=2305&extra=";

        //2. 获取TAddin路径
        public readonly string AddinDir = Environment.GetEnvironmentVariable("APPDATA") + @"\Autodesk\Revit\Addins\";
        public const string XTOldAddinName = "@JALLATIX.Revit.Collaborate.addin";
        public const string XTNewAddinName = "JALLATIX.Revit.Collaborate.addin";
        public const string VirboxProtectorAddinName = "GHW.Revit.Collaborate.addin";

        //3.客户端应用文件
        public static string DefaultAppInstallDir {
            get
            {
                // Both branches read ProgramFiles from the current process environment, so the
                // result follows the process's own view of that variable.
                if (Environment.Is64BitOperatingSystem)
                    return Environment.GetEnvironmentVariable("ProgramFiles")
                        + "\\JALLATIX Collaborate";
                else
                    return Environment.GetEnvironmentVariable("ProgramFiles", EnvironmentVariableTarget.Process)
                    + "\\JALLATIX Collaborate";
            }
            
        }
        public string StartMenuDirectory { get; set; }
        public const string XTClientExeName = "TeamworkMaster.exe";
        public string XTClientLnkName { get; set; }


        public const string OriXTClientExeName = "JALLATIX.Collaborate.ClientApp.exe";
        public string OldXTClientLnkName { get; set; }

        public string XTUninstallName { get; set; }
        public string XTInstallation { get; set; }
        //4.XTModelServerMgrApp文件
        public const string XTModelServerMgrExeName = "ModelServiceManager.exe";

        public const string OriXTModelServerMgrExeName = "JALLATIX.Collaborate.ModelServerApp.exe";

        /// <summary>
        /// Builds the same folder as the AddinDir field but re-reads APPDATA on each access.
        /// </summary>
        public static string RevitAddinsPath
        {
            get
            {
                if (Environment.Is64BitOperatingSystem)
                    return Environment.GetEnvironmentVariable("APPDATA")
                        + "\\Autodesk\\Revit\\Addins\\";
                else
                    return Environment.GetEnvironmentVariable("APPDATA", EnvironmentVariableTarget.Process)
                    + "\\Autodesk\\Revit\\Addins\\";
            }

        }
        public string TeamworkMaster { get; set; }
        public const string XTModelServerMgrLnkName = "TeamworkMasterModelServer.lnk";
        public const string RevitServerModelMgrDirName = "Revit Server Dashboard";

        #region 服务端相关

        /// <summary>
        /// Kept separately from its text form below; nothing links the two, so a change to one
        /// needs a matching change to the other.
        /// </summary>
        public static double MinRevitServerStorageSize = 10.8;
        public static string StrMinRevitServerStorageSize = "11G";
        #endregion
    }
}
