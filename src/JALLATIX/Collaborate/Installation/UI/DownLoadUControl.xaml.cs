/*
 * Downloads the chosen packages one after another with combined progress, installs the client
 * add-in, then hands any server packages to the server installer. Both download services report to
 * one progress handler, which uses _packageTotalSize and the running offset _curDownloadSize to
 * show a single percentage. Outcomes reach the host through InstallFinishedEvent, either raised
 * here or relayed from the server installer's own finish event. Errors are logged and shown in a
 * message box.
 */
using JALLATIX.Collaborate.Installation.Core;
using JALLATIX.Collaborate.Installation.Utils;
using HWInstallProcess;
using HWInstallProcess.api.bean;
using HWRevitServerInstall.Core.constant;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UI
{
    public partial class DownLoadUControl : UserControl
    {
        private Tuple<int, SoftPublishVersionInfo, string> _xtRevitServerZipInfo;
        /// <summary>
        /// Sum of the sizes of the packages to download, in bytes; the divisor for the progress
        /// percentage.
        /// </summary>
        private long _packageTotalSize;
        /// <summary>
        /// Kept so the server finish handler can report a status that reflects whether the client
        /// was installed too.
        /// </summary>
        private bool _installXTClient;
        /// <summary>
        /// Bytes finished by earlier downloads: zero during the client download, then the client
        /// size, so server progress continues from there.
        /// </summary>
        private long _curDownloadSize;

        public event Action<InstallStatus, string, string, HWModelServerComponent> InstallFinishedEvent;

        public DownLoadUControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// As async void it cannot be awaited; completion shows only through InstallFinishedEvent
        /// or the error message box.
        /// </summary>
        public async void StartDownLoad(bool installXTClient, bool installRevitServer, bool installRevitModelServer, string installDir, int revitServerVersion, string revitServerStorageDir)
        {
            _installXTClient = installXTClient;
            try
            {
                InstallInfo.Instance.InstallPath = installDir;
                _text_installing.Text = "正在检查安装包版本, 请稍后...";

                IProductPackageDownload xtClientDownloadService = null;
                IProductPackageDownload xtRevitMgrDownloadService;
                try
                {
                    if (installXTClient)
                    {
                        xtClientDownloadService = XTPackageDownloadServerFactory.Instance.GetService("", ServerInfoConfig.Instance.CommonServerDomain);
                        xtClientDownloadService.DownloadEvent += XtDownloadService_DownloadEvent;
                    }
                    // The version-specific service is used only when both server options are
                    // chosen; a manager service is obtained even when no server install is
                    // requested.
                    if (installRevitModelServer && installRevitServer)
                    {
                        xtRevitMgrDownloadService = XTPackageDownloadServerFactory.Instance.GetService(revitServerVersion, "", ServerInfoConfig.Instance.CommonServerDomain);
                    }
                    else
                    {
                        xtRevitMgrDownloadService = XTPackageDownloadServerFactory.Instance.GetModelServerMgrService("", ServerInfoConfig.Instance.CommonServerDomain);
                    }
                    xtRevitMgrDownloadService.DownloadEvent += XtDownloadService_DownloadEvent;
                }
                catch (Exception ex)
                {
                    // Failures here become a generic network message, which the outer catch shows.
                    Logger.Instance.Error(ex);
                    throw new Exception("网络异常，请重新尝试.");
                }

                // Example: a 40 MB client plus a 60 MB server gives 100 MB.
                _packageTotalSize = (installXTClient ? xtClientDownloadService.ProductSize : 0L) + (installRevitModelServer ? xtRevitMgrDownloadService.ProductSize : 0L);
                // Shown in MB with one decimal, e.g. 157286400 bytes gives 150.0.
                _run_totalSize.Text = (_packageTotalSize / 1024d / 1024d).ToString("#0.0");

                Tuple<int, SoftPublishVersionInfo, string> xtClientZipInfo = null;
                List<Tuple<int, SoftPublishVersionInfo, string>> xtRevitServerMgrZipInfo = null;
                if (installXTClient)
                {
                    xtClientZipInfo = (await xtClientDownloadService.DownloadPackage())[0];
                    // Later progress adds the client size, e.g. 30 MB of the server after a 40 MB
                    // client gives (30+40)*100/100 = 70%.
                    _curDownloadSize = xtClientDownloadService.ProductSize;
                }
                if (installRevitModelServer)
                {
                    xtRevitServerMgrZipInfo = await xtRevitMgrDownloadService.DownloadPackage();
                }

                _text_installing.Visibility = Visibility.Visible;
                _text_downloading.Visibility = Visibility.Collapsed;

                // On client failure the event is raised and the method returns before any server
                // install.
                if (xtClientZipInfo != null)
                {
                    AddinInstallService addinInstallService = new AddinInstallService();
                    _text_installing.Text = "正在安装协同大师客户端, 请稍后...";
                    // Item3 is passed as the package; Item1 and Item2's version go to the install
                    // log only after success.
                    if (await addinInstallService.Install(installDir, xtClientZipInfo.Item3))
                    {
                        ProductInstallLogFactory.Instance.WriteInstallClientLog(xtClientZipInfo.Item1, xtClientZipInfo.Item2.version);
                    }
                    else
                    {
                        InstallFinishedEvent(InstallStatus.eFailed_Install_XT, "安装协同客户端失败!", "", HWModelServerComponent.eModelServer);
                        return;
                    }
                }

                if (xtRevitServerMgrZipInfo != null)
                {
                    _text_installing.Text = "正在安装协同大师Revit Server服务器, 请稍后...";
                    RvtServerInstallService rvtServerInstallService = new RvtServerInstallService(_windowsFormsHost);
                    // The final status comes from InstallRvtServer_RvtServerInstallFinishedEvent,
                    // so the method returns right after starting the install.
                    rvtServerInstallService.InstallFinishedEvent += InstallRvtServer_RvtServerInstallFinishedEvent;
                    rvtServerInstallService.InstallingEvent += InstallRvtServer_RvtServerInstallingEvent;
                    // More than one entry is read as three packages, indexes 0 to 2; otherwise the
                    // single entry is passed third with the first two null.
                    if (xtRevitServerMgrZipInfo.Count > 1)
                    {
                        _xtRevitServerZipInfo = xtRevitServerMgrZipInfo[0];
                        rvtServerInstallService.Install(installDir, revitServerStorageDir, _xtRevitServerZipInfo, xtRevitServerMgrZipInfo[1], xtRevitServerMgrZipInfo[2]);
                        return;
                    }
                    rvtServerInstallService.Install(installDir, revitServerStorageDir, null, null, xtRevitServerMgrZipInfo[0]);
                    return;
                }

                // Reached when no server package was downloaded.
                InstallFinishedEvent(InstallStatus.eSuccess_Install_XT, "", "", HWModelServerComponent.eModelServer);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void XtDownloadService_DownloadEvent(long fileSize4HasDownloaded, string speed)
        {
            // BeginInvoke posts the update to the control's dispatcher so it runs on the UI thread
            // without blocking the caller.
            int ratio = (int)((fileSize4HasDownloaded + _curDownloadSize) * 100L / _packageTotalSize);
            this.Dispatcher.BeginInvoke(new Action<int, string>((paramRatio, paramSpeed) =>
            {
                _progressBar.Value = paramRatio;
                _run_speed.Text = paramSpeed;
            }), ratio, speed);
        }

        private void InstallRvtServer_RvtServerInstallFinishedEvent(bool installSuccess, string tip, string logPath, HWModelServerComponent componentType)
        {
            // A server failure after a client install still reports the client's success.
            InstallStatus status = InstallStatus.eUnkown;
            if (installSuccess)
            {
                status = _installXTClient ? InstallStatus.eSuccess_Install_XT_SR : InstallStatus.eSuccess_Install_SR;
            }
            else
            {
                status = _installXTClient ? InstallStatus.eSuccess_Install_XT_Failed_SR : InstallStatus.eFailed_Install_SR;
            }
            InstallFinishedEvent(status, tip, logPath, componentType);
        }

        private void InstallRvtServer_RvtServerInstallingEvent(string message)
        {
            _text_installing.Text = message;
        }
    }
}
