/*
 * A process-wide singleton, created eagerly, that holds the chosen install path and the client and
 * model-server folder names. It derives each executable's full path from them.
 */
namespace JALLATIX.Collaborate.Installation.Utils
{
    using System.IO;

    internal class InstallInfo
    {
        public static readonly InstallInfo Instance = new InstallInfo();

        private string _installPath;
        private string _xtClientInstallDirName;
        private string _xtModelServerInstallDirName;

        private InstallInfo()
        {
        }

        public string InstallPath
        {
            get
            {
                return _installPath;
            }

            set
            {
                _installPath = value;
            }
        }

        public string XTClientInstallDirName
        {
            get
            {
                return _xtClientInstallDirName;
            }

            set
            {
                _xtClientInstallDirName = value;
            }
        }

        public string XTModelServerInstallDirName
        {
            get
            {
                return _xtModelServerInstallDirName;
            }

            set
            {
                _xtModelServerInstallDirName = value;
            }
        }

        public string XTClientExePath
        {
            get
            {
                // Returns an empty string while the folder name is empty. For example, InstallPath
                // C:\P with folder name Client gives C:\P\Client followed by XTClientExeName. If
                // the name is set but InstallPath is null, Path.Combine throws.
                if (!string.IsNullOrEmpty(XTClientInstallDirName))
                {
                    return Path.Combine(Path.Combine(InstallPath, XTClientInstallDirName), Constant.XTClientExeName);
                }
                return "";
            }
        }

        public string XTModelServerExePath
        {
            get
            {
                // Same rule as XTClientExePath, but uses the model-server manager executable name.
                if (!string.IsNullOrEmpty(XTModelServerInstallDirName))
                {
                    return Path.Combine(Path.Combine(InstallPath, XTModelServerInstallDirName), Constant.XTModelServerMgrExeName);
                }
                return "";
            }
        }
    }
}
