/*
 * Pre-install condition checks. Each InstallConditionalCheck runs one InstallCheckEnum through
 * ConditionalCheckMgr against the InstallApp singleton. A failure or an exception is stored in a
 * single static field, which GetException reads back. ErrorCodeDictionary maps check outcomes to
 * the numeric codes 0, 1 and 2.
 */
using System;
using System.Collections.Generic;

namespace JALLATIX.Collaborate.Installation.InstallConditional
{
    public enum InstallCheckEnum
    {
        CollaborateAppRunning,
        CollaborateModelServerAppRunning,
        OS64Bit,
        RevitRunning
    }

    /// <summary>
    /// 安装检测项的处理接口
    /// </summary>
    public interface BaseCheckHandle
    {
        InstallCheckEnum GetCheckType();

        bool PassCheck(InstallApp installApp, string action);
    }

    /// <summary>
    /// 执行一项安装检测；检测失败或异常时记录异常
    /// </summary>
    public class InstallConditionalCheck
    {
        public enum CheckState
        {
            CheckPass,
            CheckFailed,
            CheckException
        }

        public static IDictionary<CheckState, int> ErrorCodeDictionary { get; } = new Dictionary<CheckState, int>
        {
            { CheckState.CheckPass, 0 },
            { CheckState.CheckFailed, 1 },
            { CheckState.CheckException, 2 }
        };

        /// <summary>
        /// Shared by all instances and overwritten only on failure, so a later pass leaves the
        /// previous error in place.
        /// </summary>
        private static Exception _exception;
        private readonly InstallCheckEnum _checkType;

        public InstallConditionalCheck(InstallCheckEnum checkType)
        {
            _checkType = checkType;
        }

        public static Exception GetException()
        {
            return _exception;
        }

        public bool CheckAction(string action)
        {
            try
            {
                if (ConditionalCheckMgr.GetInstance().PassCheck(_checkType, InstallApp.GetInstance(), action))
                    return true;
                // A false result is also turned into an exception, so both kinds of failure leave
                // a reason to read.
                _exception = new Exception($"Check {_checkType} failed for {action}.");
            }
            catch (Exception e)
            {
                _exception = e;
            }
            return false;
        }
    }
}
