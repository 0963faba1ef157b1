namespace JALLATIX.Collaborate.Installation.Yun2Revit.Utils
{
    public static class LocalRevitFilemanager
    {
        /// <summary>
        /// 本地 Revit 文件所属的服务器
        /// </summary>
        public static string ServerDomain { get; set; }
    }
}
