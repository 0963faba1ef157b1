/*
 * A singleton that appends one tab-separated line per installed product to HWLog's install log;
 * for example, 7 and "1.2.0" become "7\t1.2.0".
 */
using JALLATIX.Collaborate.Installation.Utils;

namespace JALLATIX.Collaborate.Installation.Core
{
    /// <summary>
    /// 产品安装记录：每次安装一行，写在安装程序自己的安装日志中
    /// </summary>
    public class ProductInstallLogFactory
    {
        public static ProductInstallLogFactory Instance { get; } = new ProductInstallLogFactory();

        private ProductInstallLogFactory()
        {
        }

        public void WriteInstallClientLog(int productId, string version)
        {
            HWLog.InstallLog($"{productId}\t{version}");
        }
    }
}
