/*
 * Builds install paths; AddinPath appends the Addin folder to a directory without checking whether
 * it exists.
 */
using System.IO;

namespace JALLATIX.Collaborate.Installation.Controls
{
    public static class ConstResource
    {
        /// <summary>
        /// 协同服务的 Addin 目录
        /// </summary>
        public static string AddinPath(string installDir)
        {
            return Path.Combine(installDir, "Addin");
        }
    }
}
