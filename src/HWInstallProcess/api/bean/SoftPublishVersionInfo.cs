/*
 * Data record for one release, as deserialized from the server's JSON; PACKAGE_SIZE is in bytes
 * and is added to ProductSize.
 */
namespace HWInstallProcess.api.bean
{
    /// <summary>
    /// 服务器上一个产品发布版本的记录
    /// </summary>
    public class SoftPublishVersionInfo
    {
        public int productId { get; set; }

        public string version { get; set; }

        /// <summary>
        /// 发布版本所在的目录名
        /// </summary>
        public string branch { get; set; }

        public long PACKAGE_SIZE { get; set; }
    }
}
