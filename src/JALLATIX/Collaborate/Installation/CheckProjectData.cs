/*
 * Exposes a static entry that hands the project-data check to ProjiectManager.CheckProjectData.
 */
using JALLATIX.Collaborate.Installation.Tools;

namespace JALLATIX.Collaborate.Installation
{
    public class CheckProjectData
    {
        public static bool Run()
        {
            return ProjiectManager.CheckProjectData();
        }
    }
}
