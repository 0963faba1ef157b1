/*
 * Static, process-wide settings for running the installer without a user interface, plus a URL.
 */
namespace JALLATIX.Collaborate.Installation.AutoUpdate
{
    /// <summary>
    /// 由客户端（-element=fluent）调用时不显示界面
    /// </summary>
    public static class FluentInstall
    {
        public static bool FluentMode { get; set; }

        public static string Url { get; set; }
    }
}
