/*
 * Download view of the installer. It fetches the package list (up to three attempts), then starts
 * a client download and/or a server download, and merges both into one progress bar. Progress
 * callbacks add to a shared byte counter and marshal UI updates onto the dispatcher.
 * InstallFinishedEvent reports to the host when a download fails or when progress first reaches
 * 100%. StartReleasePackage is a separate path: it unzips the file named by the first list entry
 * into temp and moves the result into a folder named type.version.build.
 */
using HWInstallProcess;
using HWInstallProcess.api;
using HWInstallProcess.api.bean;
using HWInstallProcess.Models;
using JALLATIX.Collaborate.Installation.Core;
using JALLATIX.Collaborate.Installation.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using HWRevitServerInstall.Services;
using System.Linq;
using JALLATIX.Collaborate.Installation.LogServices;
using System.Reflection;
using HWRevitServerInstall.Core.constant;
using HWInstallProcess.Services;

namespace JALLATIX.Collaborate.Installation.UI
{
	/// <summary>
	/// Interaction logic for DownLoadUControl.xaml
	/// </summary>
	public partial class DownLoadUControl : UserControl
	{
		/// <summary>
		/// Carries status, message, log path and failed component; the success and download-failure
		/// paths pass a null log path and component None.
		/// </summary>
		public event Action<InstallStatus, string, string, HWModelServerComponent> InstallFinishedEvent;

		public DownLoadUControl()
		{
			InitializeComponent();
		}

		#region 进度条
		/// <summary>
		/// Server entry (index 1 of the fetched list). It is set only when a server install is
		/// requested and the list has two or more entries.
		/// </summary>
		Tuple<int, SoftPublishVersionInfo, string> _xtRevitServerZipInfo;
		/// <summary>
		/// Sum of PACKAGE_SIZE over all non-null entries. It is the divisor for the progress
		/// percentage, so both downloads count toward one total.
		/// </summary>
		long _packageTotalSize = 0;
		/// <summary>
		/// Passed to SilentDownload.Execute, so it selects which package list is fetched.
		/// StartDownLoad sets it before fetching; StartReleasePackage uses whatever value it
		/// already holds.
		/// </summary>
		bool _installXTClient = false;
		#endregion

		/// <summary>
		/// 服务器可执行文件的安装文件名称
		/// </summary>
		public const string DirectoryName = "Collaborate";

        #region 私有变量
        private string _zipPath;
        /// <summary>
        /// Falls back to the system temp folder while unset. ReleasePackage replaces it with a
        /// per-package subfolder, and both extraction and the file search read this value.
        /// </summary>
        private string ZipPath
        {
            get
            {
                if (string.IsNullOrEmpty(this._zipPath))
                {
                    this._zipPath = Path.GetTempPath();
                }
		          return this._zipPath;
            }
            set
            {
                this._zipPath = value;
            }
        }
		#endregion

		#region 下载运程到temp目录
		/// <summary>
		/// 下载运程到temp目录
		/// </summary>
		/// <param name="file"></param>
		/// <returns></returns>
		async private Task<bool> ExtractToDirectoryAsync(string file)
		{
			// Runs on a pool thread to keep the UI responsive. Exceptions are logged and not
			// rethrown; the result is false then. ExtractToDirectory throws if a target file
			// already exists.
			return await Task.Run(() =>
			{
				try
				{
					ZipFile.ExtractToDirectory(file, ZipPath);
					return true;
				}
				catch (Exception ex)
				{
					NLogHelper.Error($"{this.GetType().FullName}.ExtractToDirectoryAsync: 下载运程到temp目录异常,{ex.Message}");
					return false;
				}
			});
		}
		#endregion

		#region 获取解压出来的完整的文件名
		/// <summary>
		/// 获取解压出来的完整的文件名
		/// </summary>
		/// <param name="packageFullName"></param>
		/// <returns></returns>
		private bool GetPackageFullName(out string packageFullName)
		{
			// Returns the first file directly inside ZipPath, not in subfolders. GetFiles order is
			// unspecified, so the result is predictable only when the folder holds one file. An
			// empty folder returns false; a missing folder makes GetFiles throw.
			packageFullName = null;
            DirectoryInfo packageDir = new DirectoryInfo(ZipPath);
            FileInfo[] files = packageDir.GetFiles(); //使用搜索条件
            foreach (var item in files)
            {
                if (item == null)
                {
                    Common.ExCommon.ExWrite("{0}无文件.", packageDir.FullName);
                    continue;
                }
                packageFullName = item.FullName;
                return true;
            }
			return false;
		}
		#endregion

		#region 保存文件流到temp目录
		/// <summary>
		/// 保存文件流到temp目录
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private string ExtractZipStreamToTemp(Stream stream, string fileName)
		{
			//保存文件
			string file = Path.Combine(Path.GetTempPath(), fileName);
			// Buffers the whole stream in memory before writing, and overwrites any temp file with
			// the same name.
			using (MemoryStream ms = new MemoryStream())
			{
				stream.CopyTo(ms);
				byte[] bs = ms.ToArray();
				File.WriteAllBytes(file, bs);
			}
			return file;
		}
		#endregion
		/// <summary>
		/// 开始下载
		/// </summary>
		/// <param name="installXtClient"></param>
		/// <param name="installDir"></param>
		public async void StartDownLoad(bool installXtClient, bool installRevitServer, bool installRevitModelServer, string installDir, int revitServerVersion, string revitServerStorageDir)
		{
			// Set before StartDownZip, which reads it to choose the package list.
			_installXTClient = installXtClient;
			const int IE_testTimes = 3;
			const int IE_millisecondsRecovery = 1000;
			int curRetryTimes = 0;
			List<Tuple<int, SoftPublishVersionInfo, string>> _XTZipInfos = null;
			// The post-increment compares first and then increments, so the loop runs for 0, 1 and
			// 2: at most three fetches, with a one-second pause after each null result.
			while (IE_testTimes > curRetryTimes++)
			{
				_XTZipInfos = await StartDownZip();
				if (_XTZipInfos == null)
				{
					await Task.Delay(IE_millisecondsRecovery);
				}
				else
				{
					break;
				}
			}
			// The client package is entry 0; the server package is taken from entry 1, and only when
			// the list has at least two entries.
			if ((installRevitServer || installRevitModelServer) && _XTZipInfos != null && _XTZipInfos.Count >= 2)
			{
				_xtRevitServerZipInfo = _XTZipInfos[1];
			}
			// When the client is skipped, the server entry is the only download, so without it the
			// install is reported as failed immediately.
			if (!installXtClient)
			{
				if (_xtRevitServerZipInfo == null)
				{
					Common.ExCommon.ExWrite("{0}获取XT下载包错误.", this.GetType().FullName);
					InstallFinishedEvent?.Invoke(InstallStatus.DownloadFailed, null, null, HWModelServerComponent.None);
					return;
				}
			}
			CommonDownload service = null;
			CommonDownload serviceRevitServer = null;
			try
			{
				_lastDate = DateTime.Now;
				this._progressBar.Value = 0;
				_curDownloadSize = 0;
				// Entries that are null or have null metadata add nothing; for example, sizes 300
				// and 200 give a total of 500. If every fetch returned null, this call throws and
				// the catch below reports DownloadFailed.
				_packageTotalSize = _XTZipInfos.SelectMany(v => v == null || v.Item2 == null ? new Tuple<int, SoftPublishVersionInfo, string>[] { } : new Tuple<int, SoftPublishVersionInfo, string>[] { v }).Select(v => v.Item2.PACKAGE_SIZE).Sum();
                if (installXtClient)
                {
                    _run_totalSize.Text = (_packageTotalSize / 1024d / 1024d).ToString("#0.0");//初始化显示文件大小
                    // The client download receives the combined total, while the server download
                    // below receives only its own size.
                    service = new CommonDownload(_XTZipInfos[0].Item3, DirectoryName, true, _packageTotalSize);
                    service.DownloadEvent += XtDownloadService_DownloadEvent;
                    // Started without awaiting, so both downloads run concurrently and feed the
                    // same handler.
                    service.StartDownLoadAsync();
                }
                else
                {
                    _run_totalSize.Text = "";//初始化显示文件大小
                }

                if (installRevitServer || installRevitModelServer)
				{
					// If no server entry was set, reading Item2 throws and the catch below reports
					// DownloadFailed.
					var package = _xtRevitServerZipInfo.Item2;
					serviceRevitServer = new CommonDownload(_xtRevitServerZipInfo.Item3, DirectoryName, true, package == null ? 0 : package.PACKAGE_SIZE);
					serviceRevitServer.DownloadEvent += XtDownloadService_DownloadEvent;
					serviceRevitServer.StartDownLoadAsync();
				}
			}
			catch (Exception ex)
            {
                NLogHelper.Error($"{this.GetType().FullName}.StartDownLoad -> 下载异常: {ex.Message}");
                InstallFinishedEvent?.Invoke(InstallStatus.DownloadFailed, null, null,HWModelServerComponent.None);
			}
		}

        /// <summary>
        /// 开始下载XT服务器组件
        /// </summary>
        /// <returns></returns>
        private Task<List<Tuple<int, SoftPublishVersionInfo, string>>> StartDownZip()
        {
            // Creates a new SilentDownload on each call. In each tuple, Item2 holds package
            // metadata and Item3 the string used as the download source or file path; entry 0 is
            // the client package.
            HWInstallProcess.IProductPackageDownload xtDownloadService = new SilentDownload();
            return xtDownloadService.Execute(_installXTClient);
        }

        /// <summary>
        /// 解压安装包
        /// </summary>
        /// <returns>解压出来的完整的文件名</returns>
        async private Task<string> ReleasePackage(string file)
		{
			// Each unzip stage is published through the shared singleton so other views can follow
			// it.
			InstallStatusSingleton.GetInstance().CurInstallStatus = InstallStatus.Unzip;
			// A folder of its own in temp, so that only the package's files are found there.
			ZipPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file));
			// Short-circuit: the folder is searched only if extraction succeeded. Either failure
			// sets UnzipFailed and returns null.
			if (!await ExtractToDirectoryAsync(file) || !GetPackageFullName(out string packageFullName))
			{
				InstallStatusSingleton.GetInstance().CurInstallStatus = InstallStatus.UnzipFailed;
				return null;
			}
			InstallStatusSingleton.GetInstance().CurInstallStatus = InstallStatus.UnzipSucceed;
			return packageFullName;
		}

        /// <summary>
        /// 保存运行目录的目录,point,ignore拷贝到packageID文件夹中下
        /// </summary>
        async public void StartReleasePackage(string installDir)
		{
            Common.ExCommon.ExWrite("{0}进程ID.id={1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Process.GetCurrentProcess().Id.ToString());
			var list = await StartDownZip();
			if (list == null || list.Count < 1)
			{
                NLogHelper.Error($"{this.GetType().FullName}.StartReleasePackage: 获取XT下载包错误.");
                return;
            }
			var file = list[0].Item3;
			if (!File.Exists(file))
			{
                NLogHelper.Error($"{this.GetType().FullName}.StartReleasePackage: XT下载包不存在.");
                return;
            }
			var packageFolderPath = await ReleasePackage(file);
            NLogHelper.Info($"{this.GetType().FullName}.StartReleasePackage: packageFolder:{packageFolderPath}");
			if (packageFolderPath == null)
			{
				return;
			}
			var dirInfo = new DirectoryInfo(packageFolderPath);
			// Trace: file temp\X.zip extracts to temp\X; with TYPE A, VERSION_NUM 1 and BUILD_NUM
			// 2, result temp\X\f moves to temp\X\A.1.2\f.
			var destName = Path.Combine(dirInfo.Parent.FullName, list[0].Item2.TYPE + "." + list[0].Item2.VERSION_NUM + "." + list[0].Item2.BUILD_NUM, dirInfo.Name);
			if (Directory.Exists(destName))
			{
				// An existing destination is removed first because Directory.Move fails when the
				// target already exists.
				Directory.Delete(destName, true);
			}
			Directory.Move(dirInfo.FullName, destName);
        }

		DateTime _lastDate;
		long _curDownloadSize = 0;
		/// <summary>
		/// fileSize4HasDownloaded is treated as a byte increment. It is added atomically because
		/// both downloads may report at the same time.
		/// </summary>
		private void XtDownloadService_DownloadEvent(long fileSize4HasDownloaded, string speed)
		{
			System.Threading.Interlocked.Add(ref _curDownloadSize, fileSize4HasDownloaded);
			// Limits UI updates to one per second, except that reaching the total always updates
			// so completion is never skipped.
			if ((DateTime.Now - this._lastDate).TotalMilliseconds >= 1000 || _curDownloadSize >= this._packageTotalSize)
			{
				// Integer percentage: 250 of 500 bytes gives 50. _packageTotalSize must be
				// non-zero when this runs.
				var paramRatio = 100 * _curDownloadSize / _packageTotalSize;
				var paramSpeed = speed;

				base.Dispatcher.Invoke(() =>
				{
					// Captured before the value is set so the success event fires only on the
					// first crossing of 100; later callbacks at 100 change nothing.
					var wasFinished = this._progressBar.Value >= 100.0;
					this._progressBar.Dispatcher.Invoke(() =>
					{
						this._progressBar.Value = paramRatio;
					});
					if (this._progressBar.Value >= 100.0 && !wasFinished)
					{
                        InstallFinishedEvent?.Invoke(InstallStatus.Successd, X_Strings.ProgressBarInstallation, null, HWModelServerComponent.None);
					}
					else if (!wasFinished)
					{
						// speed arrives as a string, is parsed with the current culture, and is
						// shown rounded to two places.
						this._run_speed.Text = Math.Round(Convert.ToDouble(paramSpeed), 2) + "M/S";//显示下载文件速度
						this._text_installing.Text = string.Format(X_Strings.InstallingCollaborateDownload, Math.Round(Convert.ToDouble(paramRatio), 2));
					}
				});
				this._lastDate = DateTime.Now;
			}
		}
        /// <summary>
        /// Forwards a server install result to InstallFinishedEvent asynchronously on the UI
        /// thread. Success drops the log path and component; failure maps to NormalFailed and
        /// passes both along.
        /// </summary>
        private void InstallRvtServer_RvtServerInstallFinishedEvent(bool installSuccess, string tip, string logPath, HWModelServerComponent componentType)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (installSuccess)
				{
                    InstallFinishedEvent?.Invoke(InstallStatus.Successd, tip, null, HWModelServerComponent.None);
				}
				else
				{
					InstallFinishedEvent?.Invoke(InstallStatus.NormalFailed, tip, logPath, componentType);
				}
			}));
		}

        private void InstallRvtServer_RvtServerInstallingEvent(string message)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
                this._text_installing.Text = message;
			}));
		}

		private void Service_DownloadEvent(long ratio, string speed)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
			}));
		}
	}
}
