/*
 * Lists the supported server releases, each tagged by a RevitVersionInfo attribute with a display
 * name and version number; eUnkown carries the attribute with no arguments.
 */
namespace JALLATIX.Collaborate.Installation.Utils
{
    /// <summary>
    /// 支持的 Revit Server 版本；每一项的 RevitVersionInfo 给出名称与版本号
    /// </summary>
    public enum SupportRevitVersion
    {
        [RevitVersionInfo]
        eUnkown,
        [RevitVersionInfo("Revit Server 2018", 2018)]
        eRevitServer2018,
        [RevitVersionInfo("Revit Server 2019", 2019)]
        eRevitServer2019,
        [RevitVersionInfo("Revit Server 2020", 2020)]
        eRevitServer2020,
        [RevitVersionInfo("Revit Server 2021", 2021)]
        eRevitServer2021,
        [RevitVersionInfo("Revit Server 2022", 2022)]
        eRevitServer2022
    }
}
