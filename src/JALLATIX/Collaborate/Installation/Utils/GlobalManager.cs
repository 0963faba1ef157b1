/*
 * Static installer state: version strings read from Constant.Instance, flags that the host sets,
 * the supported Revit versions, and the newest installed Revit version from the registry. The enum
 * list and the registry value are recomputed on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace JALLATIX.Collaborate.Installation.Utils
{
    /// <summary>
    /// 安装界面用到的全局信息
    /// </summary>
    public static class GlobalManager
    {
        public static string ClientVersion => Constant.Instance.ClientVersion;

        public static string ModelSrvVersion => Constant.Instance.ModelSrvVersion;

        /// <summary>
        /// 购买的功能：服务端可选安装
        /// </summary>
        public static bool PurchaseFeature { get; set; }

        public static bool IsSaasClient { get; set; }

        /// <summary>
        /// Every enum value except eUnkown becomes a model, in the order Enum.GetValues returns
        /// them.
        /// </summary>
        public static IEnumerable<SupportRevitVersionModel> SupportRevitModels =>
            ((SupportRevitVersion[])Enum.GetValues(typeof(SupportRevitVersion)))
            .Where(v => v != SupportRevitVersion.eUnkown)
            .Select(v => new SupportRevitVersionModel(v));

        public static bool AutodeskIsInstalled => AutodeskVersion != null;

        /// <summary>
        /// 已安装的最新 Revit 版本（注册表 SOFTWARE\Autodesk\Revit 下的 "Autodesk Revit 20xx"），未安装时为 null
        /// </summary>
        public static string AutodeskVersion
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Autodesk\Revit"))
                {
                    // Subkey names are sorted as strings, so "Autodesk Revit 2019" comes before
                    // "Autodesk Revit 2024" and "2024" is returned. A missing key yields null
                    // through key?.
                    return key?.GetSubKeyNames().Where(name => name.StartsWith("Autodesk Revit ")).OrderBy(name => name)
                        .Select(name => name.Substring("Autodesk Revit ".Length)).LastOrDefault();
                }
            }
        }
    }
}
