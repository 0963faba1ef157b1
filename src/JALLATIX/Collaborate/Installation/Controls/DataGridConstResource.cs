/*
 * Supplies the app key and a shared CommonPublishApi instance. WriteLogAsync writes through HWLog
 * on a thread-pool task, putting the app name in brackets first; for example, app "X" and message
 * "done" become "[X] done".
 */
using System.Threading.Tasks;
using JALLATIX.Collaborate.Installation.Utils;

namespace JALLATIX.Collaborate.Installation.Controls
{
    public static class DataGridConstResource
    {
        public const string Addkey_APP = "HW.Collaborate.Installation";

        public static CommonPublishApi GetCommonPublishApi()
        {
            return CommonPublishApi.Instance;
        }
    }

    /// <summary>
    /// 按应用名写日志
    /// </summary>
    public class CommonPublishApi
    {
        public static CommonPublishApi Instance { get; } = new CommonPublishApi();

        public Task WriteLogAsync(string app, string message)
        {
            return Task.Run(() => HWLog.Log($"[{app}] {message}"));
        }
    }
}
