/*
 * Builds download services loaded in advance with the newest server release of each requested
 * product. For each id in order, Create asks DefaultApi for the release and blocks until it
 * arrives. It then queues that release with a 10 KB buffer and the HWInstallPackages folder under
 * the temp path. The release's own branch decides its remote directory.
 */
using System;
using System.IO;
using System.Linq;
using HWInstallProcess;
using HWInstallProcess.api;
using HWInstallProcess.api.bean;
using JALLATIX.Collaborate.Installation.Yun2Revit;

namespace JALLATIX.Collaborate.Installation.Core
{
    /// <summary>
    /// 创建下载服务：每个服务已初始化为对应产品在服务器上的最新发布版本
    /// </summary>
    public class XTPackageDownloadServerFactory
    {
        /// <summary>
        /// Revit Server 所需 Windows 功能的安装包
        /// </summary>
        public const int WindowsFeatureProductID = 13;

        public static XTPackageDownloadServerFactory Instance { get; } = new XTPackageDownloadServerFactory();

        private XTPackageDownloadServerFactory()
        {
        }

        /// <summary>
        /// 协同大师客户端
        /// </summary>
        public IProductPackageDownload GetService(string branch, string serverDomain)
        {
            return Create(serverDomain, Constant.XTProductID);
        }

        /// <summary>
        /// 该版本的 Revit Server、Windows 功能、模型服务端管理程序
        /// </summary>
        public IProductPackageDownload GetService(int revitServerVersion, string branch, string serverDomain)
        {
            // Releases are queued, and later downloaded and returned, in this order: the server
            // version id, the Windows feature, then the manager.
            return Create(serverDomain, revitServerVersion, WindowsFeatureProductID, Constant.XTModelServerProductID);
        }

        /// <summary>
        /// 模型服务端管理程序
        /// </summary>
        public IProductPackageDownload GetModelServerMgrService(string branch, string serverDomain)
        {
            return Create(serverDomain, Constant.XTModelServerProductID);
        }

        /// <summary>
        /// 服务器上该产品的最新版本；取不到时为 null
        /// </summary>
        public string LatestVersion(int productId, string serverDomain)
        {
            try
            {
                // Any failure here, including a network error or a response without exactly one
                // product group, is logged and yields null.
                return Latest(serverDomain, productId).version;
            }
            catch (Exception e)
            {
                Logger.Instance.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Blocks the calling thread on .Result, so errors arrive wrapped in AggregateException;
        /// Single throws unless there is exactly one product group for the id.
        /// </summary>
        private static SoftPublishVersionInfo Latest(string serverDomain, int productId)
        {
            // The server's releases come back as the newest one of the product.
            return new DefaultApi(serverDomain).GetReleaseVersionsInfoAsync(productId).Result.Single().Item2;
        }

        private static IProductPackageDownload Create(string serverDomain, params int[] productIds)
        {
            // The credentials come from Config and are sent as headers on every request the
            // service makes.
            var service = new ProductPackageDownloadService(serverDomain, Config.AccessKeyId, Config.AESKey);
            foreach (int productId in productIds)
            {
                SoftPublishVersionInfo info = Latest(serverDomain, productId);
                // Unlike LatestVersion, a failed lookup here propagates to the caller; 1024 * 10
                // is a 10 KB read buffer.
                service.InitDownloadService(info, info.branch, 1024 * 10, Path.Combine(Path.GetTempPath(), "HWInstallPackages"));
            }
            return service;
        }
    }
}
