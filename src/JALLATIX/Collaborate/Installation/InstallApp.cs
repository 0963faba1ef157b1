/*
 * Holds the installer's process-wide state in one lazily created instance. ProcessMainAction calls
 * ParseSetUpArgs first, which fills the argument list, install path, check list and parsed command
 * line that the getters and checks read. The argument loop there then sets the mode, UserId,
 * ServerDomain and OnLine. CheckUserAndToken makes a blocking sign-in request, and
 * CheckActionConditional runs every InstallCheckEnum check for one action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using JALLATIX.Commono.Marco;
using JALLATIX.Collaborate.Installation.AutoUpdate;
using JALLATIX.Collaborate.Installation.InstallConditional;
using JALLATIX.Collaborate.Installation.Utils;
using JALLATIX.Collaborate.Installation.Yun2Revit;
using JALLATIX.Collaborate.Installation.Yun2Revit.Utils;
using HWInstallProcess;

namespace JALLATIX.Collaborate.Installation
{
    /// <summary>
    /// 产品私有环境变量
    /// </summary>
    public class InstallApp 
    {
        #region Public Properties \ Operation Interface
        /// <summary>
        /// Filled by ParseSetUpArgs with every InstallCheckEnum value, so adding an enum member
        /// adds a check to both install and uninstall.
        /// </summary>
        private List<InstallCheckEnum> SetUpInstallChecks { get; set; }
        private List<string> SetupArgs { get; set; }
        private CommandLineArgsInfo CommandLineArgsInfo { get; set; }
        private Utils.InstallMode InstallMode { get; set; }
        private bool IsDebug { get; set; }

        public string InstallPath { set; get; }
        /// <summary>
        /// ProcessMainAction sets this to the negation of the -setup= value, so "-setup=true" means
        /// an offline install.
        /// </summary>
        public bool OnLine { set; get; } = true; //在线安装
        public string UserId { set; get; }
        public string ServerDomain { set; get; }

        /// <summary>
        /// The constructor is private, so GetInstance is the only way to obtain the object.
        /// </summary>
        private static InstallApp Instance { get; set; }

        private InstallApp() { }

        #endregion

        /// <summary>
        /// 获取实例接口
        /// </summary>
        /// <returns></returns>
        public static InstallApp GetInstance()
        {
            if (Instance == null)
            {
                Instance = new InstallApp();
            }
            return Instance;
        }

        public void SetMode(Utils.InstallMode installMode)
        {
            InstallMode = installMode;
        }

        public void ParseSetUpArgs(string[] args)
        {
            SetupArgs = new List<string>();
            // The elements are copied into a new list, so later changes to the caller's array do
            // not reach SetupArgs.
            SetupArgs.AddRange(args);
            // The installer's own folder, also when another program runs it in-process (ExportInterface.Update).
            InstallPath = System.IO.Path.GetDirectoryName(typeof(InstallApp).Assembly.Location);
            SetUpInstallChecks = new List<InstallCheckEnum>((InstallCheckEnum[])Enum.GetValues(typeof(InstallCheckEnum)));
            CommandLineArgsInfo = new CommandLineArgsInfo();
            try
            {
                CommandLineArgsInfo.Parse(SetupArgs);
            }
            catch (InstallException)
            {
                // Parse stops at the first option outside its format; what it read before stays.
            }
        }

        /// <summary>
        /// 在线登录：安装包服务器（-ServerDomain）接受 -userId 与 -token 时返回 true
        /// </summary>
        public bool CheckUserAndToken()
        {
            // If -token= appears twice, the last one wins, e.g. "-token=a -token=b" uses "b".
            // Matching is case-sensitive, unlike the log masking in ProcessMainAction. With no
            // token, an empty value is sent.
            string token = SetupArgs.Where(arg => arg.StartsWith("-token=")).Select(arg => arg.Substring("-token=".Length)).LastOrDefault();
            try
            {
                using (var client = new HttpClient())
                {
                    // TrimEnd leaves exactly one slash before "login", and both values are
                    // URL-escaped. A null ServerDomain makes TrimEnd throw NullReferenceException,
                    // which the catch turns into false.
                    string url = $"{ServerDomain.TrimEnd('/')}/login?userId={Uri.EscapeDataString(UserId ?? "")}&token={Uri.EscapeDataString(token ?? "")}";
                    // .Result blocks the calling thread until the response arrives. Any non-2xx
                    // status gives false, and network errors surface as exceptions that are logged
                    // and return false.
                    return client.GetAsync(url).Result.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                HWLog.InstallLog("Sign-in failed: " + e.Message);
                return false;
            }
        }

        public Utils.InstallMode GetMode()
        {
            return InstallMode;
        }

        public List<string> GetSetUpArgs()
        {
            return SetupArgs;
        }

        public CommandLineArgsInfo GetCommandLineArgsInfo()
        {
            return CommandLineArgsInfo;
        }

        public bool CheckConditional_Install()
        {
            return CheckActionConditional("install");

        }
        public bool CheckConditional_UnInstall()
        {
            return CheckActionConditional("uninstall");
        }

        public string GetInstallPath()
        {
            return InstallPath;
        }

        public bool GetIsDebug()
        {
            return IsDebug;
        }
       
        /// <summary>
        /// Returns true when at least one check failed, so callers go ahead only on false. All
        /// checks run even after a failure. Each failure adds one line with the CheckException
        /// error code, the check name and the message from the static
        /// InstallConditionalCheck.GetException().
        /// </summary>
        private bool CheckActionConditional(string action)
        {
            List<string> results = new List<string>();
            bool hasException = false;
            foreach (InstallCheckEnum check in SetUpInstallChecks)
            {
                bool state = new InstallConditionalCheck(check).CheckAction(action);
                if (state) continue;

                results.Add(string.Format(" {0}# Error [{1}] Exception: {2}\n", InstallConditionalCheck.ErrorCodeDictionary[InstallConditionalCheck.CheckState.CheckException],
                    check.ToString(), InstallConditionalCheck.GetException().Message));
                hasException = true;
            }

            if (hasException) HWLog.InstallLog("Check result: " + string.Join(",", results));

            return hasException;
        }
    }
}
