/*
 * Declares the contract for fetching product install packages. Releases are first registered with
 * InitDownloadService; DownloadPackage then fetches them while DownloadEvent reports bytes
 * received and a speed text. ProductSize and RemoteFileDirExist expose state that those calls set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HWInstallProcess.api.bean;

namespace HWInstallProcess
{
    /// <summary>
    /// 产品安装包下载服务
    /// </summary>
    public interface IProductPackageDownload
    {
        /// <summary>
        /// 下载进度：已下载的字节数，速度文本
        /// </summary>
        event Action<long, string> DownloadEvent;

        /// <summary>
        /// 已初始化的发布版本的安装包大小（字节）
        /// </summary>
        long ProductSize { get; }

        /// <summary>
        /// 远程目录是否存在（最近一次查询）
        /// </summary>
        bool RemoteFileDirExist { get; }

        void InitDownloadService(SoftPublishVersionInfo info, string branch, int bufferSize, string localDir);

        /// <summary>
        /// 下载已初始化的发布版本，返回（产品Id，发布版本，本地压缩包路径）
        /// </summary>
        Task<List<Tuple<int, SoftPublishVersionInfo, string>>> DownloadPackage();

        /// <summary>
        /// Looks up the package file name in a remote directory; the lookup also sets
        /// RemoteFileDirExist.
        /// </summary>
        string GetInstallPackageFileName(string remoteDir);

        long DownloadInstallPackage(string remoteDir, string fileName, out string downloadPath, out string message);
    }
}
