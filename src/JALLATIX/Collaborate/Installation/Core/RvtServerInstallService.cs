/*
 * Installs the model server in a fixed order. The Windows feature package comes first, then the
 * server package; each is unzipped to the temp folder and installed by running its setup.exe. The
 * manager package is then unzipped into the install directory. InstallingEvent sends out progress
 * text, and InstallFinishedEvent reports success or the first failure, together with the log path
 * and the component being installed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms.Integration;
using HWInstallProcess.api;
using HWInstallProcess.api.bean;
using HWRevitServerInstall.Core.constant;
using JALLATIX.Collaborate.Installation.Utils;

namespace JALLATIX.Collaborate.Installation.Core
{
    /// <summary>
    /// 安装模型服务端：Revit Server 与 Windows 功能由各自安装包中的 setup 程序安装，
    /// 模型服务端管理程序解压到安装目录
    /// </summary>
    public class RvtServerInstallService
    {
        private readonly WindowsFormsHost _host;

        public event Action<bool, string, string, HWModelServerComponent> InstallFinishedEvent;

        public event Action<string> InstallingEvent;

        public RvtServerInstallService(WindowsFormsHost host)
        {
            _host = host;
        }

        /// <summary>
        /// As an async void method it cannot be awaited: control returns to the caller at the first
        /// await, and results arrive only through InstallFinishedEvent.
        /// </summary>
        public async void Install(string installDir, string storageDir, Tuple<int, SoftPublishVersionInfo, string> revitServerZip,
            Tuple<int, SoftPublishVersionInfo, string> windowsFeatureZip, Tuple<int, SoftPublishVersionInfo, string> modelServerMgrZip)
        {
            string logPath = HWLog.LogPath;
            // Names the step in progress: the Windows feature until that step ends, then the model
            // server for both the server setup and the manager unzip.
            HWModelServerComponent component = HWModelServerComponent.eWindowsFeature;
            try
            {
                Directory.CreateDirectory(storageDir);
                // A null feature or server tuple skips that step; a null manager tuple ends in the
                // failure event.
                if (windowsFeatureZip != null)
                {
                    InstallingEvent?.Invoke("正在安装 Windows 功能, 请稍后...");
                    await RunSetup(windowsFeatureZip.Item3, storageDir);
                }
                component = HWModelServerComponent.eModelServer;
                if (revitServerZip != null)
                {
                    InstallingEvent?.Invoke("正在安装 Revit Server, 请稍后...");
                    await RunSetup(revitServerZip.Item3, storageDir);
                }
                InstallingEvent?.Invoke("正在安装模型服务端管理程序, 请稍后...");
                // The configured directory name from InstallInfo is used; the constant applies
                // only when that name is null.
                string dest = Path.Combine(installDir, InstallInfo.Instance.XTModelServerInstallDirName ?? Constant.RevitServerModelMgrDirName);
                await Task.Run(() => ProductPackageDownloadService.UnZipFile(modelServerMgrZip.Item3, dest));
                // Only the manager package is recorded in the install log.
                ProductInstallLogFactory.Instance.WriteInstallClientLog(modelServerMgrZip.Item1, modelServerMgrZip.Item2.version);
                InstallFinishedEvent?.Invoke(true, "", logPath, component);
            }
            catch (Exception ex)
            {
                // The full exception goes to the install log; only its message goes to the event.
                HWLog.InstallLog(ex.ToString());
                InstallFinishedEvent?.Invoke(false, ex.Message, logPath, component);
            }
        }

        /// <summary>
        /// 解压安装包并运行其中的 setup.exe，数据目录作为参数；退出码非 0 时失败
        /// </summary>
        private static Task RunSetup(string zip, string storageDir)
        {
            return Task.Run(() =>
            {
                // For a zip named pkg.zip, files go into a pkg folder under the temp path,
                // overwriting what is already there.
                string dir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(zip));
                ProductPackageDownloadService.UnZipFile(zip, dir);
                // Takes the first setup.exe found at any depth; First throws when there is none,
                // and the install then fails.
                string setup = Directory.GetFiles(dir, "setup.exe", SearchOption.AllDirectories).First();
                // Setup gets /q and the quoted storage directory. The task waits for it to exit,
                // and a nonzero exit code throws, so Install reports a failure.
                using (Process process = Process.Start(setup, $"/q \"{storageDir}\""))
                {
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new Exception($"{setup} exited with {process.ExitCode}.");
                }
            });
        }
    }
}
