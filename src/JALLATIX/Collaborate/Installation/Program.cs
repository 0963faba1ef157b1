/*
 * Installer entry point. Main registers an unhandled-exception message box and an AssemblyResolve
 * handler that loads missing DLLs from embedded resources. ProcessMainAction then parses arguments
 * into the InstallApp singleton, encrypts the existing log, runs the action, and encrypts today's
 * install log in a finally block. The action takes the first matching path: update window, version
 * query, uninstall, or install followed by MainWindow.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using JALLATIX.Collaborate.Installation.AutoUpdate;
using JALLATIX.Collaborate.Installation.Core;
using JALLATIX.Collaborate.Installation.InstallConditional;
using JALLATIX.Collaborate.Installation.Utils;
using JALLATIX.Collaborate.Installation.Yun2Revit;
using JALLATIX.Collaborate.Installation.Yun2Revit.Utils;
using HWInstallProcess;
using HWInstallProcess.api;
using HWInstallProcess.api.bean;
using HWRevitServerInstall;
using HWRevitServerInstall.Core;
using HWRevitServerInstall.Core.bean;


namespace JALLATIX.Collaborate.Installation
{
    public class Program 
    {

        public static string VcRuntimeFileName => "vc_redist.x64.exe";
        /// <summary>
        /// Resource prefix: a request for assembly "Foo" looks up the embedded resource
        /// "HW.Collaborate.Installation.Libraries.Foo.dll".
        /// </summary>
        private static string DllNameSpace { get; } = "HW.Collaborate.Installation.Libraries";

        public static string DesignFlow => "https://docs.example/user-document/4215388861";

        /// <summary>
        /// WEB系统中设计工作流程的页面地址
        /// </summary>
        public static string DesignFlowLink => "https://docs.example/user-document/4215388857/4864621149"; 

        private static void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
        {
            MessageBox.Show( $"System unHandled exception: {e.ExceptionObject.ToString()}");
        }

        /// <summary>
        /// Public so ExportInterface.Update can subscribe before calling Main; Main subscribes it
        /// again, so that path registers it twice.
        /// </summary>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var resourceName = new AssemblyName(args.Name).Name;
            if (string.IsNullOrEmpty(resourceName))
                return Assembly.GetExecutingAssembly();

            return LoadAssemblyFromResource(resourceName + ".dll");

        }

        /// <summary>
        /// 加载资源dll程序集
        /// </summary>
        /// <param name="dllName"></param>
        /// <returns></returns>
        private static Assembly LoadAssemblyFromResource(string dllName)
        {
            Assembly assembly = null;
            //this本质是对当前类的引用，所以GetManifestResourceStream里面也可以使用typeof(Program)
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(DllNameSpace + "." + dllName))
            {
                // Returning null tells the runtime this handler could not supply the assembly.
                if (stream == null)
                    return null;
                byte[] assemblyData = new byte[stream.Length];
                stream.Read(assemblyData, 0, assemblyData.Length);
                // Loaded from a byte array, so the assembly has no file location on disk.
                assembly = Assembly.Load(assemblyData);
            }
            return assembly;
        }

        /// <summary>
        /// STAThread takes effect only when this is the process entry point; when ExportInterface
        /// calls Main, the caller's thread must already be STA for the WPF windows.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += CurrentDomain_UnhandledException;
            currentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            PrintDebugArgs(args);
           

            ProcessMainAction(args, () =>
            {
                // Order decides precedence: an update request wins over -getversion, which wins
                // over uninstall, which wins over install.
                if (ProcessUpdate(InstallApp.GetInstance().GetCommandLineArgsInfo())) return;

                if (GetVersion()) return;

                if (InstallApp.GetInstance().GetMode() == Utils.InstallMode.UNINSTALL)
                {
                    ProcessUnInstall(InstallApp.GetInstance().GetCommandLineArgsInfo());
                    return;
                }

                // CheckConditional_Install returns true when a check failed, so install stops
                // there, and also when ProcessInstall returns false.
                if (InstallApp.GetInstance().CheckConditional_Install() || !ProcessInstall()) return;

                // Both latest versions are fetched before MainWindow is constructed.
                Constant.Instance.ClientVersion = XTPackageDownloadServerFactory.Instance.LatestVersion(Constant.XTProductID, ServerInfoConfig.Instance.CommonServerDomain);
                Constant.Instance.ModelSrvVersion = XTPackageDownloadServerFactory.Instance.LatestVersion(Constant.XTModelServerProductID, ServerInfoConfig.Instance.CommonServerDomain);
                MainWindow mainWindow = new MainWindow();
                // In fluent mode the window is created but never shown.
                if (!FluentInstall.FluentMode)
                    mainWindow.ShowDialog();              
            });
        }

        /// <summary>
        /// 输出Debug时的参数
        /// </summary>
        /// <param name="args"></param>
        private static void PrintDebugArgs(string[] args)
        {
            Debug.WriteLine("Start Installer Process with arguments:{0}", string.Join(" ", args));
        }

        /// <summary>
        /// 处理总动作
        /// </summary>
        /// <param name="args"></param>
        /// <param name="action"></param>
        private static void ProcessMainAction(string[] args, Action action)
        {
            // The token value is masked case-insensitively before it reaches the log.
            HWLog.Info("args:" + string.Join(",", args.Select(arg => arg != null && arg.StartsWith("-token=", StringComparison.OrdinalIgnoreCase) ? "-token=******" : arg)));

            InstallApp installApp = InstallApp.GetInstance();
            installApp.ParseSetUpArgs(args);
            // INSTALL is the default; an -uninstall argument in the loop below switches it.
            installApp.SetMode(Utils.InstallMode.INSTALL);
            foreach (var item in args)
            {
                // "-setup=true" makes OnLine false. A value other than true or false in any case
                // makes bool.Parse throw FormatException outside any try here.
                PaseCommandLog.TryAnalysisVariableRegex(item, @"(?<=-setup=).*$", (res) =>
                {
                    InstallApp.GetInstance().OnLine = !bool.Parse(res);
                });
                PaseCommandLog.TryAnalysisVariableRegex(item, @"-uninstall", (res) =>
                {
                    if (!string.IsNullOrEmpty(res))
                        installApp.SetMode(Utils.InstallMode.UNINSTALL);
                });

                // Each matching argument overwrites the previous one, so the last -userId wins,
                // and it also becomes Config.UserDomainName.
                PaseCommandLog.TryAnalysisVariableRegex(item, @"-userId=(?<value>.+)$", (res) =>
                {
                    installApp.UserId = res;
                    Config.UserDomainName = res;
                });

                // An empty value leaves both ServerDomain fields unchanged.
                PaseCommandLog.TryAnalysisVariableRegex(item, @"-ServerDomain=(?<value>.+)$", (res) =>
                {
                    if (!string.IsNullOrEmpty(res))
                    {
                        installApp.ServerDomain = res;
                        LocalRevitFilemanager.ServerDomain = res;
                    }
                });
                #region Fluent 调用
                PaseCommandLog.TryAnalysisVariableRegex(item, @"-element=(?<value>fluent)", (res) =>
                {
                    if (!string.IsNullOrEmpty(res.Trim()))
                        FluentInstall.FluentMode = true;
                });
                PaseCommandLog.TryAnalysisVariableRegex(item, @"-ssoUrl=(?<value>.+)", (res) =>
                {
                    if (!string.IsNullOrEmpty(res))
                        FluentInstall.Url = res.Trim().Trim('\"');
                });
                #endregion



            }
            // The existing log is encrypted before the action runs.
            if (GlobalObj.ApplyEncryptionConfig && HWLog.LogPath != null && File.Exists(HWLog.LogPath))
                HWLog.EncryptHWLog(HWLog.LogPath);
            try
            {
                action();
            }
            finally
            {
                if (GlobalObj.ApplyEncryptionConfig)
                {
                    // Today's log, e.g. logs\install\ plus "yyyyMMdd" and .log under the install
                    // path. It is encrypted in finally, so this runs even when the action throws.
                    string curFile = InstallApp.GetInstance().GetInstallPath() + "\\logs\\install\\" + DateTime.Now.ToString("yyyyMMdd") + ".log";
                    if (File.Exists(curFile))
                        HWLog.EncryptHWLog(curFile);
                }
            }
        }

        /// <summary>
        /// 处理环境变量
        /// </summary>
        private static void ProcessEnvVariables4Product()
        {
        }

        /// <summary>
        /// 基础方法和产品共用
        /// </summary>
        /// <returns></returns>
        private static bool ProcessInstall()
        {

            // Returns false when sign-in fails or an unexpected error occurs, provided
            // InstallEnvironment.Exit returns -1.
            InstallApp installApp = InstallApp.GetInstance();

            try
            {
                if (installApp.OnLine && !installApp.CheckUserAndToken())
                {
                    // The return is true unless InstallEnvironment.Exit returns -1, so a failed
                    // login can still let Main go on.
                    return InstallEnvironment.Exit(-8, "Login failed.") != -1;
                }
                // Moves the Applications.v2 contents of the install folder into the team space.
                CopyJSON.CopyUserData(installApp.InstallPath);

            }
            catch (Exception e)
            {
                // An exception whose message is exactly "Exited" is swallowed, and execution falls
                // through to the package copy and config checks below.
                if (!e.Message.Equals("Exited"))
                {
                    HWLog.InstallLog("ProcessInstall Unknown error: " + e.Message);
                    return InstallEnvironment.Exit(1, "Unknow Error.") != -1;
                }
            }
            // The package is copied only when installing online; the two ZsPreRequre checks run in
            // both modes.
            if (installApp.OnLine)
                InstallPackage.CopyPackageToUserDir(installApp.InstallPath);
            ZsPreRequre.CheckDirConfig(installApp.UserId, installApp.InstallPath);
            ZsPreRequre.CheckUserConfig(installApp.UserId, installApp.InstallPath);
            return true;
        }

       
        /// <summary>
        /// 处理产品卸载逻辑
        /// </summary>
        /// <param name="commandLineArgsInfo"></param>
        /// <returns></returns>
        private static bool ProcessUnInstall(CommandLineArgsInfo commandLineArgsInfo)
        {
            var productId = commandLineArgsInfo.Product;
           
            ProcessEnvVariables4Product();

            // The dialog is shown only when no uninstall check failed; otherwise this returns true
            // with no UI.
            if (!InstallApp.GetInstance().CheckConditional_UnInstall())
            {
                #region 卸载部分
                try
                {
                    MainUnInsWindow mainUnInsWindow = new MainUnInsWindow(productId);
                    if (!FluentInstall.FluentMode)
                        mainUnInsWindow.ShowDialog();
                    // Logged after ShowDialog returns, i.e. once the dialog has closed.
                    HWLog.UnInstall("卸载界面开启");

                }
                catch (Exception e)
                {
                    HWLog.UnInstall("Exception:" + e.Message + e.StackTrace);
                    return false;
                }
                #endregion
            }
            return true;
        }

       
        /// <summary>
        /// 处理升级流程
        /// </summary>
        /// <param name="commandLineArgsInfo"></param>
        /// <returns></returns>
        private static bool ProcessUpdate(CommandLineArgsInfo commandLineArgsInfo)
        {
            // Returns false to let Main fall through to the next path.
            if (!commandLineArgsInfo.IsUpdate) return false;

            var updateWindow = new MainUpdateWindow(commandLineArgsInfo.Product, commandLineArgsInfo.curDir, commandLineArgsInfo.userId, commandLineArgsInfo.domainName);
            // ShowDialog blocks until the update window closes, so InstallSuccess holds its final
            // value on the next line.
            updateWindow.ShowDialog();
            // The second argument is true only when the product is the model-server product.
            new Update.UpdateFinishWindow(updateWindow.InstallSuccess, commandLineArgsInfo.Product == Constant.XTModelServerProductID).ShowDialog();
            return true;
        }

        /// <summary>
        /// 获取安装包产品的版本号
        /// </summary>
        private static bool GetVersion()
        {
            var installApp = InstallApp.GetInstance();

            // Matches only a whole argument equal to "-getversion", case-sensitively.
            if (!installApp.GetSetUpArgs().Contains("-getversion")) return false;

            var revit = new HWInstallProcess.Revit.Revit(installApp.InstallPath);
            string version = "0";
            // An undetected version is reported as "0" through InstallEnvironment.Exit with code
            // -7.
            if (!revit.DetectVersion(out version)) version = "0";
            InstallEnvironment.Exit(-7, version);
            return true;
        }
    }


}
