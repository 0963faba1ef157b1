/*
 * Works out a per-user folder under Config.teamSpaceDir and prepares it. One method has IOUtils
 * make sure the folder exists, and the other hands IOUtils the UserConfig.xml path together with
 * its XML text.
 */
using System.IO;
using System.Security;
using JALLATIX.Collaborate.Installation.Utils;

namespace JALLATIX.Collaborate.Installation.Yun2Revit.Utils
{
    /// <summary>
    /// 用户目录与用户配置的前置准备
    /// </summary>
    public static class ZsPreRequre
    {
        public static string UserDir(string userId) => Path.Combine(Config.teamSpaceDir, userId ?? "");

        public static void CheckDirConfig(string userId, string installPath)
        {
            IOUtils.CheckDirWithCreate(UserDir(userId));
        }

        /// <summary>
        /// 用户配置 UserConfig.xml 不存在时写入用户与安装包目录
        /// </summary>
        public static void CheckUserConfig(string userId, string installPath)
        {
            // SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities, so the
            // XML stays well formed; for example, a&b becomes a&amp;b.
            IOUtils.CheckFileAndWriteContext(Path.Combine(UserDir(userId), "UserConfig.xml"),
                $"<UserConfig><UserId>{SecurityElement.Escape(userId)}</UserId><InstallPath>{SecurityElement.Escape(installPath)}</InstallPath></UserConfig>");
        }
    }
}
