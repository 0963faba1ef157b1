/*
 * Holds mutable static settings. The shared and per-user release folders are recomputed from
 * teamSpaceDir and UserDomainName on every read, so changing either one moves them.
 * ServerDomain4Install reads the current InstallApp instance's value.
 */
using System.IO;

namespace JALLATIX.Collaborate.Installation.Yun2Revit
{
    /// <summary>
    /// 用户目录与安装服务器的设置
    /// </summary>
    public static class Config
    {
        public static string UserDomainName { get; set; } = "";

        public static string teamSpaceDir { get; set; } = @"C:\Users\Public\hwidentity\707389555\JALRILIN\TeamSpace";

        public static string SharedApplicationsDir => Path.Combine(teamSpaceDir, "SharedApplications");

        public static string UserRevitReleaseDir => Path.Combine(teamSpaceDir, UserDomainName, "RevitRelease");

        /// <summary>
        /// 安装包服务器，随 -ServerDomain= 参数
        /// </summary>
        public static string ServerDomain4Install => InstallApp.GetInstance().ServerDomain;

        public static string AccessKeyId { get; set; } = "";

        public static string AESKey { get; set; } = "";
    }
}
