/*
 * Helpers for the server install screens: folder selection, a synchronous check runner that shows
 * a message box on failure, and the pre-install check for the server. SystemCheckForRS returns the
 * message of the first failing rule, and SimpleCheck can display it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using JALLATIX.Collaborate.Installation;
using JALLATIX.Collaborate.Installation.Utils;
using HWRevitServerInstall.Core.bean;

namespace HWRevitServerInstall.Core.Utils
{
    public static class ProcessExecutor
    {
        public class ProcessCheckResult
        {
            public bool Success { get; set; }

            public string Message { get; set; }
        }

        /// <summary>
        /// 选择目录；取消时为空字符串
        /// </summary>
        public static string SelectDirectory(string description)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = description })
            {
                // Any result other than OK, including closing the dialog, returns an empty string.
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : "";
            }
        }

        /// <summary>
        /// 在调用线程上执行检测（检测可读取界面控件）；未通过且 showMessage 时显示检测信息
        /// </summary>
        public static Task<bool> SimpleCheck(Func<ProcessCheckResult> check, bool silent, string title, bool showMessage, Window owner)
        {
            ProcessCheckResult result = check();
            if (!result.Success && showMessage && !silent)
                WindowUtil.CustomMessageBoxWindow(string.IsNullOrEmpty(title) ? result.Message : title + "\n" + result.Message, owner);
            // Returns a task that has already completed; the check itself runs synchronously.
            return Task.FromResult(result.Success);
        }
    }

    public static class ProcessCheck
    {
        /// <summary>
        /// 安装 Revit Server 前的检查：安装目录存在，数据目录不是 C 盘根目录且所在磁盘有足够空间
        /// </summary>
        public static ProcessExecutor.ProcessCheckResult SystemCheckForRS(string installDir, string storageDir, string dir, string text, RevitServerVersion version)
        {
            // Rules are tried in order, and only the first failure's message is kept. For example,
            // "C:\" trims to "C:" and fails, while "D:\Data" moves on to the disk check for drive
            // D.
            string message = null;
            if (!Directory.Exists(installDir))
                message = $"安装目录 \"{installDir}\" 不存在。";
            else if (string.IsNullOrEmpty(storageDir) || storageDir.TrimEnd('\\').Equals("C:", StringComparison.OrdinalIgnoreCase))
                message = "模型协作服务项目数据目不可选择C盘根目录！";
            else if (!CommonUtils.CheckDriveSize(storageDir[0]))
                message = $"Revit Server {(int)version} 数据目录所在磁盘的可用空间不足 {Constant.StrMinRevitServerStorageSize}。";
            return new ProcessExecutor.ProcessCheckResult { Success = message == null, Message = message };
        }
    }
}
