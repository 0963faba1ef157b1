/*
 * Holds fixed UI strings; DownloadDriverUrl returns a constant web page address.
 */
namespace JALLATIX.Collaborate.Installation.Core
{
    public static class X_Strings
    {
        /// <summary>
        /// 显卡驱动的下载页面
        /// </summary>
        public static string DownloadDriverUrl => "https://www.nvidia.cn/Download/index.aspx";
    }
}
