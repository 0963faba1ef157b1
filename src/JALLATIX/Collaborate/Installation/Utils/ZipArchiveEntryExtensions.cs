/*
 * Treats a zip entry as a directory when its full path ends in a forward slash or a backslash.
 */
using System.IO.Compression;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class ZipArchiveEntryExtensions
    {
        /// <summary>
        /// 目录条目以分隔符结尾且名称为空
        /// </summary>
        public static bool IsDirectory(this ZipArchiveEntry entry)
        {
            return entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\");
        }
    }
}
