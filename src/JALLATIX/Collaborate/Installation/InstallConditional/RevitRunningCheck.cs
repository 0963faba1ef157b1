/*
 * Identifies itself as the RevitRunning check; PassCheck returns true for any installApp and
 * action, so this check lets every install proceed.
 */
using JALLATIX.Collaborate.Installation.Core;

namespace JALLATIX.Collaborate.Installation.InstallConditional
{
    /// <summary>
    /// Revit 是否正在运行中的安装检测
    /// </summary>
    /// <time>2019-1-8 15:28:27</time>
    public class RevitRunningCheck : BaseCheckHandle
    {
        public InstallCheckEnum GetCheckType()
        {
            return InstallCheckEnum.RevitRunning;
        }
        public bool PassCheck(InstallApp installApp, string action)
        {
            return true;
        }
    }
}
