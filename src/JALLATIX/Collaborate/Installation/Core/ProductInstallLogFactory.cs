using System;
using System.IO;

namespace JALLATIX.Collaborate.Installation.Core
{
    /// <summary>
    /// 产品安装记录：每次安装一行，写在安装记录目录下的 install.log
    /// </summary>
    public class ProductInstallLogFactory
    {
        public static ProductInstallLogFactory Instance { get; } = new ProductInstallLogFactory();

        private ProductInstallLogFactory()
        {
        }

        public void WriteInstallClientLog(int productId, string version)
        {
            File.AppendAllText(Path.Combine(Constant.Instance.InstallConfigPath, "install.log"),
                $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\t{productId}\t{version}{Environment.NewLine}");
        }
    }
}
