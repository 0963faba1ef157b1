/*
 * Update window that fetches release information per product, compares each server build number
 * with the locally detected version, and for newer ones downloads and unzips packages into the
 * update folder. All of it runs from the Loaded handler. One download service is built per release
 * entry, and its progress goes to DownloadService_DownloadEvent, which updates the UI through the
 * Dispatcher. _packageTotalSize is shared between the download loop and that callback.
 * Program.ProcessUpdate reads InstallSuccess after ShowDialog returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using JALLATIX.Collaborate.Installation.Utils;

using System.Windows.Threading;
using JALLATIX.Collaborate.Installation.Yun2Revit;
using HWInstallProcess;
using HWInstallProcess.api;
using HWInstallProcess.api.bean;
using HWRevitServerInstall;
using HWRevitServerInstall.Core.bean;

namespace JALLATIX.Collaborate.Installation
{
    /// <summary>
    /// MainUpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainUpdateWindow : Window
    {
        private readonly int _productId;
        private readonly string _updateDir;
        private readonly string _userId;
        /// <summary>
        /// Set per package in the download loop and read by the progress callback as the
        /// denominator.
        /// </summary>
        private long _packageTotalSize;
        private string _domainName;
        private string _oldDirectory;

        private MainUpdateWindow()
        {
            InitializeComponent();
        }

        public MainUpdateWindow(int productId, string curDir, string userId, string domainName)
        {
            InitializeComponent();
            _productId = productId;
            _updateDir = curDir;
            _userId = userId;
            // _oldDirectory and _updateDir both start as curDir. PoweredUp backs up and deletes
            // _oldDirectory, and packages are later unzipped into _updateDir.
            _oldDirectory = curDir;
            _domainName = domainName;
            // The update runs only once the window has loaded, i.e. after ShowDialog displays it.
            Loaded += MainUpdateWindow_Loaded;
            _btn_cancel.Click += (sender, e) => Close();
        }

        /// <summary>
        /// 标识是否安装成功
        /// </summary>
        public bool InstallSuccess { get; private set; }

        private async void MainUpdateWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //获取服务器的ProductIds()
            HWLog.Info("获取服务器端版本区块链");
            List<Tuple<int, SoftPublishVersionInfo, string>> versionInfoList;
            try
            {
                 versionInfoList=
                 await new DefaultApi(InstallApp.GetInstance().ServerDomain).GetReleaseVersionsInfoAsync(_productId);
            }
            catch (Exception exc)
            {
                HWLog.UpdateLog(exc.Message);
                // On failure the list is empty, so no product counts as newer, poweredUp stays
                // false and the window closes with InstallSuccess true.
                versionInfoList = new List<Tuple<int, SoftPublishVersionInfo, string>>();
            }

            //获取了各个产品包所对应的IProductPackageDownload类的实例对象
            Dictionary<int, IProductPackageDownload> productPackageDownloads = new Dictionary<int, IProductPackageDownload>();
            // One service per entry; productPackageDownloads.Add throws ArgumentException if the
            // server lists the same product id twice.
            HWLog.Info("构造用于下载对应的IProductPackageDownload类的实例");
            foreach (Tuple<int, SoftPublishVersionInfo, string> tuple in versionInfoList)
            {
                int productid = tuple.Item1;
                string branch = tuple.Item3;
                IProductPackageDownload downloadService = CreatePackageDownloadService();
                downloadService.DownloadEvent += DownloadService_DownloadEvent;
                downloadService.InitDownloadService(tuple.Item2, branch, 1024 * 10, GetInstallDir(productid.ToString()));
                productPackageDownloads.Add(productid, downloadService);
            }
            long localVersion = 0;
            try
            {
                HWLog.Info("获取本地相应目录路径下readme.txt中的版本信息");
                // int.Parse throws on non-numeric or out-of-range text. The catch then leaves
                // localVersion at 0, so any positive server build counts as newer. One local
                // version is compared against every product.
                if (new HWInstallProcess.Revit.Revit(_oldDirectory).DetectVersion(out string version))
                    localVersion = int.Parse(version);
            }
            catch (Exception)
            {
                HWLog.InstallLog("No version information of generic file.");
            }
            bool poweredUp = false;
            //获取可能的更新的产品包路径
            Dictionary<int, string> ftpAllInstallFileFtpDir = new Dictionary<int, string>();
            // Ids in GlobalObj.ProductDic take their name from DELETE_PRODUCTS_DICTIONARY, whose
            // indexer throws if the id is absent. Other ids are handled only when
            // XA_C2R_DICTIONARY maps them to "Revit"; everything else is skipped.
            foreach (var info in versionInfoList)
            {
                //可以知道是云于中的某些产品
                if (GlobalObj.ProductDic.ContainsKey((uint)info.Item1))
                {
                    int productId = info.Item1;
                    string productName = GlobalObj.DELETE_PRODUCTS_DICTIONARY[(uint)info.Item1];

                    //Format Update Version NodeID
                    string updateVersion = info.Item2.version;
                    if (updateVersion.Contains("."))
                    {
                        string buildNumber = updateVersion.Substring(updateVersion.LastIndexOf(".") + 1);
                        if (long.TryParse(buildNumber, out long number))
                            updateVersion = number.ToString();
                    }
                    long serverVersion = long.Parse(updateVersion);
                    if (serverVersion > localVersion)
                    {
                        // Called for every newer product, and each call backs up and deletes
                        // _oldDirectory again.
                        poweredUp = PoweredUp(productName, poweredUp);
                        string dirName = productId.ToString();
                        // With _updateDir "C:\U\", product 5 and branch "x", this gives "5\x", a
                        // path relative to the directory name rather than a full path.
                        string ftpDir = GetInstallDir(dirName) + @"\" + info.Item3;
                        ftpAllInstallFileFtpDir.Add(productId, ftpDir);
                    }
                    else if (serverVersion < localVersion)
                    {
                        HWLog.Log("当前产品" + productName + "安装版本[" + localVersion + "]比服务器产品版本" + "[" + serverVersion + "]的还高");
                        continue;
                    }
                    else
                    {
                        HWLog.Log("当前产品" + productName + "安装版本和服务器产品版本相同");
                        continue;
                    }
                }
                else
                {
                    if (GlobalObj.XA_C2R_DICTIONARY.ContainsKey((uint)info.Item1) &&
                        GlobalObj.XA_C2R_DICTIONARY[(uint)info.Item1].Equals("Revit"))
                    {
                        string productName = GlobalObj.XA_C2R_DICTIONARY[(uint)info.Item1];
                        // Unlike the first branch there is no TryParse fallback, so the last
                        // segment must be numeric or long.Parse throws.
                        long serverVersion = long.Parse(info.Item2.version.Substring(info.Item2.version.LastIndexOf(".") + 1));
                        if (serverVersion > localVersion)
                        {
                            poweredUp = PoweredUp(productName, poweredUp);
                            string dirName = info.Item1.ToString();
                            string ftpDir = GetInstallDir(dirName) + @"\" + info.Item3;
                            ftpAllInstallFileFtpDir.Add(info.Item1, ftpDir);

                        }
                        else if (serverVersion < localVersion)
                        {
                            HWLog.Log("当前产品" + productName + "安装版本[" + localVersion + "]比服务器产品版本" + "[" + serverVersion + "]的还高");
                            continue;
                        }
                        else
                        {
                            HWLog.Log("当前产品" + productName + "安装版本和服务器产品版本相同");
                            continue;
                        }

                    }
                    else
                    {
                        continue;
                    }
                }
            }
            // poweredUp turns true only when PoweredUp finds an installed copy. A newer server
            // build with nothing installed therefore also closes here with InstallSuccess true and
            // nothing downloaded.
            if (!poweredUp)
            {
                InstallSuccess = true;
                HWLog.Info("升级完成了，现在可以关闭更新窗口了");
                Close();
                return;
            }
            string downloadPath = "";
            try
            {
                foreach (KeyValuePair<int, string> kvPair in ftpAllInstallFileFtpDir)
                {
                    //可直接webapi下载每个产品
                    IProductPackageDownload downloadService = productPackageDownloads[kvPair.Key];
                    // The lookup cannot miss: every key in ftpAllInstallFileFtpDir came from
                    // versionInfoList, which also filled productPackageDownloads.
                    string fileName = downloadService.GetInstallPackageFileName(kvPair.Value);

                    DateTime dtNow = DateTime.Now;
                    HWLog.Info("开始下载产品Id为" + kvPair.Key + "的产品");
                    // ProductSize is assigned before the download so progress callbacks during the
                    // transfer have a total, then replaced by the size DownloadInstallPackage
                    // returns.
                    _packageTotalSize = downloadService.ProductSize;
                    _packageTotalSize = downloadService.DownloadInstallPackage(kvPair.Value, fileName, out downloadPath, out string message);
                    HWLog.Info($"下载完毕，共用时{DateTime.Now - dtNow}");
                    // Checked only after the download attempt; a missing remote directory skips
                    // this product.
                    if (!downloadService.RemoteFileDirExist)
                    {
                        HWLog.InstallLog("Path does not exist, " + kvPair.Value);
                        continue;
                    }

                    if (!File.Exists(downloadPath))
                    {
                        HWLog.InstallLog("文件路径不存在-" + downloadPath);
                        // Ends the whole process, including a host program that entered through
                        // ExportInterface.Update.
                        Environment.Exit(1);
                        return;
                    }
                    HWLog.InstallLog("Unzip downloaded file: " + downloadPath);
                    string dest = _updateDir;
                    // Strips one trailing backslash, so "C:\U\" becomes "C:\U".
                    if (_updateDir.EndsWith("\\"))
                        dest = _updateDir.Substring(0, _updateDir.Length - 1);
                    // Overwritten for each package, so after the loop it reflects the last package
                    // extracted; a first failure followed by a later success ends true.
                    InstallSuccess = await ExtractToDirectoryAsync(downloadPath, dest);//存在下载文件损坏情况

                    if (InstallSuccess)
                    {
                        HWLog.InstallLog("ZipExtract success.");
                        try
                        {
                            HWLog.InstallLog("removing temp file: " + downloadPath);
                            File.Delete(downloadPath);
                        }
                        catch (Exception ex)
                        {
                            HWLog.InstallLog($"Remove file {downloadPath} Failed,{Environment.NewLine}" + ex.Message);
                        }
                        HWLog.Log("Out--ZipExtract success.");
                    }
                    else
                    {
                        HWLog.InstallLog("ZipExtract Failed,please find out the reason.");
                    }
                }
                // On failure the window stays open with the error text until the user cancels.
                if (InstallSuccess)
                    Close();
                if (!InstallSuccess)
                {
                    HWLog.Log("安装更新失败");
                    _textBlock_install.Text = "安装包下载安装失败";
                }
            }
            catch (Exception exception)
            {
                HWLog.InstallLog("UpdateWindow_Loaded:" + $"{exception.Message}{Environment.NewLine}Stack trace:{exception.StackTrace}");
                int retCode = InstallEnvironment.Exit(1, "Unknown");
                HWLog.InstallLog("HW.Collaborate.UnInstall.UpdateWindow: Unknow Error," + retCode);
            }
        }

        /// <summary>
        /// productDir receives a product name. The label changes only when the name contains a
        /// backslash after its first character, or when it is empty. For "Revit" it is left
        /// unchanged.
        /// </summary>
        private bool PoweredUp(string productDir, bool poweredUp)
        {
            int idx = productDir.LastIndexOf('\\');
            if (idx > 0)
            {
                productDir = productDir.Substring(idx + 1);
                _run_speed.Text = $@"[{productDir}] is updating...";
            }
            else if (string.IsNullOrEmpty(productDir))
                _run_speed.Text = @"[Revit] is updating...";

            // Returns true if a copy is installed in _oldDirectory or if poweredUp was already
            // true.
            string version = new HWInstallProcess.Revit.Revit(_oldDirectory).CheckInstalled();
            HWLog.InstallLog($"CheckInstalled in '{_oldDirectory}'{(version == null ? "Not installed" : "version: " + version)}.");

            if (version != null)
                poweredUp = true;



            // Backs up into the parent of _updateDir: "C:\A\B\" is trimmed to "C:\A\B", giving
            // "C:\A". The old directory is deleted only if the backup succeeded.
            if (!IOUtils.BackupCloudRevitDir(_oldDirectory, Path.GetDirectoryName(_updateDir.TrimEnd('\\'))))
            {
                HWLog.UpdateLog("BackupCloudRevitDir Failed.");
            }
            else if (!IOUtils.DeleteCloudRevitDir(_oldDirectory))
            {
                HWLog.UpdateLog("Delete old applications failed: " + _oldDirectory);
            }

            return poweredUp;
        }

        /// <summary>
        /// 解压文件方法
        /// </summary>
        /// <param name="zipSource"></param>
        /// <param name="dest"></param>
        /// <returns></returns>
        private async Task<bool> ExtractToDirectoryAsync(string zipSource, string dest)
        {
            // Extraction runs on the thread pool so the UI thread stays responsive; any exception
            // is logged with its stack trace and becomes false.
            bool result = await Task.Run(() =>
            {
                try
                {
                    HWInstallProcess.api.ProductPackageDownloadService.UnZipFile(zipSource, dest);
                    return true;
                }
                catch (Exception e)
                {
                    HWLog.InstallLog("ExtractToDirectory failed." + e.StackTrace);
                    return false;
                }
            });
            return result;
        }

        //创建下载产品包的服务对象
        private IProductPackageDownload CreatePackageDownloadService()
        {
            // A new service per product, built from the Config server domain and key values.
            return new ProductPackageDownloadService(Config.ServerDomain4Install, Config.AccessKeyId, Config.AESKey);
        }

        //获取相应的路径
        private string GetInstallDir(string productId)
        {
            // Returns only the last path segment. "C:\U\" + "5" gives "5", but with no trailing
            // backslash "C:\U" + "5" gives "U5".
            return new DirectoryInfo(_updateDir + productId).Name;
        }

        //观察
        private void DownloadService_DownloadEvent(long fileSize4HasDownloaded, string speed)
        {
            // The multiplication is done in long before the cast: 512000 of 2048000 gives 25. A
            // zero or negative total gives 0.
            int ratio = _packageTotalSize > 0 ? (int)(fileSize4HasDownloaded * 100 / _packageTotalSize) : 0;
            // Invoke is synchronous, so the download callback waits until the progress bar and
            // speed text are updated on the UI thread.
            Dispatcher.Invoke(new Action<int, string>((paramRatio, paramSpeed) =>
            {
                _progressBar.Value = paramRatio;
                _run_speed.Text = paramSpeed;
            }), ratio, speed);
        }
    }
}
