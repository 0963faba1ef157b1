/*
 * A version enum whose values equal the year numbers, so casting to int gives the registry and
 * folder suffix, plus a record of one installed server as read from the registry.
 */
namespace HWRevitServerInstall.Core.bean
{
    /// <summary>
    /// Revit Server 的版本号，如 2020
    /// </summary>
    public enum RevitServerVersion
    {
        RevitServer2018 = 2018,
        RevitServer2019 = 2019,
        RevitServer2020 = 2020,
        RevitServer2021 = 2021,
        RevitServer2022 = 2022
    }

    /// <summary>
    /// 本机已安装的一个 Revit Server
    /// </summary>
    public class RevitServerInstallInfo
    {
        public int Version { get; set; }

        public string InstallDir { get; set; }

        public string ProjectDir { get; set; }
    }
}
