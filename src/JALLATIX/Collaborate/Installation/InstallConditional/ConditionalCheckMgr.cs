/*
 * Routes each installation check to a handler object chosen by its InstallCheckEnum value, through
 * one shared instance. GetInstance returns the value of a Lazy<T>, so the private constructor and
 * its map setup run once, thread-safely, on first use. Every caller then shares the same map.
 */
using JALLATIX.Collaborate.Installation.Core;
using System;
using System.Collections.Generic;

namespace JALLATIX.Collaborate.Installation.InstallConditional
{
    /// <summary>
    /// 安装检测
    /// </summary>
    /// <time>2019-1-8 14:45:55</time>
    public class ConditionalCheckMgr
    {
        private Dictionary<InstallCheckEnum, BaseCheckHandle> CheckHandleMap { get; set; }
        /// <summary>
        /// 延迟创建的单例
        /// </summary>
        private static readonly Lazy<ConditionalCheckMgr> LazyInstance = new Lazy<ConditionalCheckMgr>(() => new ConditionalCheckMgr());
        /// <summary>
        /// 单例动态构造方法
        /// </summary>
        /// <returns></returns>
        public static ConditionalCheckMgr GetInstance()
        {
            return LazyInstance.Value;
        }
        private ConditionalCheckMgr()
        {
            this.InitCheckMap();
        }
        /// <summary>
        /// 初始化检测项
        /// </summary>
        /// <time>2019-1-8 14:50:16</time>
        private void InitCheckMap()
        {
            // The four handlers are registered once. Add throws on a duplicate key, so each enum
            // value may appear only once here.
            this.CheckHandleMap = new Dictionary<InstallCheckEnum, BaseCheckHandle>();
            this.CheckHandleMap.Add(InstallCheckEnum.CollaborateAppRunning, new CollaborateAppRunningCheck());
            this.CheckHandleMap.Add(InstallCheckEnum.CollaborateModelServerAppRunning, new CollaborateModelServerAppRunningCheck());
            this.CheckHandleMap.Add(InstallCheckEnum.OS64Bit, new OS64BitCheck());
            this.CheckHandleMap.Add(InstallCheckEnum.RevitRunning, new RevitRunningCheck());
        }
        /// <summary>
        /// 判断是否通过安装前的环境检测
        ///  执行相应的检测类的检测方法
        /// </summary>
        /// <param name="checkType"></param>
        /// <param name="installApp"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool PassCheck(InstallCheckEnum checkType, InstallApp installApp, string action)
        {
            // The indexer throws KeyNotFoundException for an enum value not registered in
            // InitCheckMap, so any new check type needs a handler added there. Otherwise the
            // result is whatever the chosen handler's PassCheck returns.
            var checkHandle = this.CheckHandleMap[checkType];
            return checkHandle.PassCheck(installApp, action);
        }
    }
}
