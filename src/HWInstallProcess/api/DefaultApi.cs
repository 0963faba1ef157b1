/*
 * Queries the server's versions endpoint for a product id. It reduces the returned list to the
 * newest release per productId, ordering by the System.Version parse of each version string. Each
 * result tuple carries the productId, the release and its branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using HWInstallProcess.api.bean;
using Newtonsoft.Json;

namespace HWInstallProcess.api
{
    /// <summary>
    /// 安装包服务器的接口
    /// </summary>
    public class DefaultApi
    {
        private readonly string _serverDomain;

        public DefaultApi(string serverDomain)
        {
            // Every trailing slash is removed, so appending "/versions" gives exactly one slash
            // before the path.
            _serverDomain = serverDomain.TrimEnd('/');
        }

        /// <summary>
        /// 服务器上每个产品的最新发布版本：（产品Id，发布版本，发布目录）
        /// </summary>
        public async Task<List<Tuple<int, SoftPublishVersionInfo, string>>> GetReleaseVersionsInfoAsync(int productId)
        {
            using (var client = new HttpClient())
            {
                string json = await client.GetStringAsync($"{_serverDomain}/versions?productId={productId}").ConfigureAwait(false);
                // Comparison is numeric per component, so "1.10.0" sorts after "1.9.0"; a version
                // string that System.Version cannot parse throws.
                return JsonConvert.DeserializeObject<List<SoftPublishVersionInfo>>(json)
                    .GroupBy(info => info.productId)
                    .Select(group => group.OrderBy(info => new Version(info.version)).Last())
                    .Select(info => Tuple.Create(info.productId, info, info.branch)).ToList();
            }
        }
    }
}
