using JALLATIX.Collaborate.Installation.Utils;
using System.Windows;


namespace JALLATIX.Collaborate.Installation.Core
{
    /// <summary>
    /// SYConfiguration.json 的对象
    /// </summary>
    /// <time>2019-11-12 14:10:22</time>
    public class ServerInfoSYConfig
    {
        /// <summary>
        /// 注册和协同 使用
        /// </summary>
        /// <time>2019-10-18 10:50:40</time>
        public bool IsSpecialVer { get; set; }
        /// <summary>
        /// 协同内容
        /// </summary>
        /// <time>2019-10-18 10:50:40</time>
        public string ProductName { get; set; }

        /// <summary>
        /// 选项卡名称
        /// </summary>
        /// <time>2019-10-18 10:50:40</time>
        public string TabName { get; set; }

        /// <summary>
        /// 协同内容  
        /// </summary>
        /// <time>2019-10-18 10:50:40</time>
        public string ProductVersion { get; set; }

        /// <summary>
        /// 协同内容 
        /// </summary>
        /// <time>2019-10-18 10:50:40</time>
        public string ProductSmallVersion { get; set; }

        /// <summary>
        /// 地址 
        /// </summary>
        /// <time>2019-10-18 10:50:40</time>
        public string DomainIPWithPortNumber { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        /// <time>2019-10-18 10:50:40</time>
        public string MainURLDomain { get; set; }
        /// <summary>
        /// 仅仅对于注册和协同版本！！，别的版本为：DomainIPWithPortNumber。
        /// </summary>
        public string ServerDomain { get; set; }
        /// <summary>
        /// 空白模型和出图服务 仅仅对于注册和协同版本！！，别的版本为：DomainIPWithPortNumber。
        /// </summary>
        public string CommonServerDomain { get; set; }
        /// <summary>
        /// 加密狗校验 仅仅对于注册和协同版本！！，别的版本为：DomainIPWithPortNumber。
        /// </summary>
        public string NetServerDomain { get; set; }
    }
}
