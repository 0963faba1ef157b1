/*
 * Selects whether the installer runs in install or uninstall mode.
 */
namespace JALLATIX.Collaborate.Installation.Utils
{
    public enum InstallMode
    {
        INSTALL,
        UNINSTALL
    }
}
