/*
 * A singleton-style holder for the install path and the client and model-server folder names, with
 * a private constructor.
 */
using RxInstaller.Log;
using System.Windows;
using Form = System.Windows.Forms;
namespace JALLATIX.Collaborate.Installation.Utils
{
    internal class InstallInfo
    {
        private InstallInfo()
        {

        }
        public static readonly InstallInfo Instance;

        private string _installPath = null;

        private string _clientInstallDirName;
        private string _modelServerInstallDirName;
    }
}
