/*
 * A static helper that hands the copy to IOUtils.CopyDirectory; the destination is
 * Config.teamSpaceDir combined with "Package".
 */
using System.IO;
using JALLATIX.Collaborate.Installation.Utils;
using JALLATIX.Collaborate.Installation.Yun2Revit;

namespace JALLATIX.Collaborate.Installation.AutoUpdate
{
    public static class InstallPackage
    {
        /// <summary>
        /// 把安装包目录复制到用户的 TeamSpace\Package 下，供以后更新、卸载使用
        /// </summary>
        public static void CopyPackageToUserDir(string installPath)
        {
            IOUtils.CopyDirectory(installPath, Path.Combine(Config.teamSpaceDir, "Package"));
        }
    }
}
