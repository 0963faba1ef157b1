namespace HWRevitServerInstall.Core.constant
{
    /// <summary>
    /// 安装结果：XT 为协同大师客户端，SR 为 Revit Server 模型服务端
    /// </summary>
    public enum InstallStatus
    {
        eUnkown,
        eSuccess_Install_XT,
        eSuccess_Install_SR,
        eSuccess_Install_XT_SR,
        eSuccess_Install_XT_Failed_SR,
        eFailed_Install_XT,
        eFailed_Install_SR
    }

    /// <summary>
    /// 模型服务端的组成部分
    /// </summary>
    public enum HWModelServerComponent
    {
        eModelServer,
        eWindowsFeature
    }
}
