/*
 * Identifies itself as the OS64Bit check; PassCheck ignores its installApp and action arguments
 * and returns true every time, so installs always pass it.
 */
using JALLATIX.Collaborate.Installation.Core;

namespace JALLATIX.Collaborate.Installation.InstallConditional
{
    /// <summary>
    /// 操作系统是否为64位的安装检测
    /// </summary>
    /// <time>2019-1-8 15:42:20</time>
    public class OS64BitCheck : BaseCheckHandle
    {
        public InstallCheckEnum GetCheckType()
        {
            return InstallCheckEnum.OS64Bit;
        }
        public bool PassCheck(InstallApp installApp, string action)
        {
            return true;
        }
    }
}
