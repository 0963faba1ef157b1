/*
 * Hosts the installer's main window and moves it through its stages: the option panel, the
 * download and install panel, then a finish or failure panel. Pressing install on the option panel
 * runs CheckConditional. That method deletes any earlier install folders and records folder names
 * in InstallInfo before the download panel starts and the close button is disabled. When the
 * download panel reports an InstallStatus, the handler re-enables closing and installs the Visual
 * C++ 2017 runtime if it is missing. For the parts that succeeded, it creates shortcuts, uninstall
 * links and a startup registry entry, then chooses the panel to show.
 */
using JALLATIX.Collaborate.Installation.AutodeskUninstallZip;
using JALLATIX.Collaborate.Installation.Core;
using JALLATIX.Collaborate.Installation.Themes;
using JALLATIX.Collaborate.Installation.UI;
using JALLATIX.Collaborate.Installation.Utils;
using HWRevitServerInstall.Core.constant;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace JALLATIX.Collaborate.Installation
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // These two panel events drive every stage change in this window, apart from closing
            // it from the header.
            _uiMain.InstallEvent += UiMain_InstallEvent;
            _uiDownLoad.InstallFinishedEvent += _uiDownLoad_InstallFinishedEvent;

            // Header wiring runs on Loaded, after the visual tree has been built.
            this.Loaded += (sender, e) =>
            {
                _winHeader.SetMainWin(this);
                _winHeader.HeadTitle = "协同大师";
                _winHeader.CloseEvent += delegate
                {
                    CommonUtils.KillRevitInstallPro();
                    this.Close();
                };
            };

            this.Background = CommonUtils.GetBrushResourceFromApp("mainbgbrush");
        }

        private void _uiDownLoad_InstallFinishedEvent(InstallStatus installStatus, string tip, string logPath, HWModelServerComponent componentType)
        {
            // Closing was disabled when installation began; it is allowed again whatever the
            // outcome.
            _winHeader.EnableCloseBtn(true);
            _uiDownLoad.Visibility = Visibility.Collapsed;
            this.Background = CommonUtils.GetBrushResourceFromApp("finishbgbrush");

            // Runs before the status checks for every status, but installs the runtime only for
            // statuses where something succeeded; a failure here is only logged and does not
            // change which panel appears.
            if (!InitVCRedist_2017(installStatus))
            {
                Logger.Instance.Log("安装cef运行环境失败!!!");
            }

            // Client shortcuts, the startup entry and the client uninstall link are created
            // whenever the client part succeeded, including eSuccess_Install_XT_Failed_SR, where
            // the model server part failed.
            switch (installStatus)
            {
                case InstallStatus.eSuccess_Install_XT:
                case InstallStatus.eSuccess_Install_XT_SR:
                case InstallStatus.eSuccess_Install_XT_Failed_SR:
                    {
                        CommonUtils.CreateShortCutToMenuAndDeskTop(InstallInfo.Instance.XTClientExePath, "协同大师.lnk");
                        // Registers the client in the machine-wide Run key so it starts at login;
                        // PoweredUp logs its own errors.
                        PoweredUp(true);

                        //Build Uninstall Shortcut
                        string dir = System.IO.Path.Combine(InstallInfo.Instance.InstallPath, InstallInfo.Instance.XTClientInstallDirName);
                        // dir joins InstallPath with the folder name that CheckConditional stored,
                        // so that method must have run earlier in the same session.
                        CommonUtils.CreateUninstallLnk(dir, Constant.XTProductID, "卸载.lnk", true);
                        CommonUtils.HandleInstallXml(Constant.XTProductInstallConfig, dir);
                    }
                    break;
            }

            // Model server shortcuts are made only for the two statuses in which that part
            // succeeded; the last argument to CreateUninstallLnk is false here and true for the
            // client.
            if (installStatus == InstallStatus.eSuccess_Install_SR ||
                installStatus == InstallStatus.eSuccess_Install_XT_SR)
            {
                CommonUtils.CreateShortCutToMenuAndDeskTop(InstallInfo.Instance.XTModelServerExePath, "协同大师模型服务端.lnk");

                //Build Uninstall Shortcut
                string dir = System.IO.Path.Combine(InstallInfo.Instance.InstallPath, InstallInfo.Instance.XTModelServerInstallDirName);
                CommonUtils.CreateUninstallLnk(dir, Constant.XTModelServerProductID, "卸载.lnk", false);
                CommonUtils.HandleInstallXml(Constant.XTModelServerProductInstallConfig, dir);
            }

            // Only full success shows the finish panel; a partial success such as
            // eSuccess_Install_XT_Failed_SR goes to the model server failure panel below.
            if (installStatus == InstallStatus.eSuccess_Install_SR ||
                installStatus == InstallStatus.eSuccess_Install_XT ||
                installStatus == InstallStatus.eSuccess_Install_XT_SR)
            {
                _uiFinish.Visibility = Visibility.Visible;
            }
            else
            {
                switch (installStatus)
                {
                    case InstallStatus.eFailed_Install_XT:
                        _uiFailedXTUControl.Visibility = Visibility.Visible;
                        break;
                    case InstallStatus.eFailed_Install_SR:
                    case InstallStatus.eSuccess_Install_XT_Failed_SR:
                        {
                            // The panel receives the status, component type and log path that the
                            // download panel reported.
                            _uiFailedSRUControl.InitUI(installStatus, componentType, logPath);
                            _uiFailedSRUControl.Visibility = Visibility.Visible;
                        }
                        break;
                    default:
                        // Any other status ends here, after the runtime check and the shortcut
                        // steps have already run.
                        throw new Exception($"类型 \"{installStatus}\" 未被解析!");
                }
            }
        }

        /// <summary>
        /// 处理VCRedist_2017是否安装!!!
        /// </summary>
        /// <param name="installStatus"></param>
        private bool InitVCRedist_2017(InstallStatus installStatus)
        {
            try
            {
                // Only statuses in which at least one part installed need the runtime; for any
                // other status the method returns true without doing anything.
                if (installStatus == InstallStatus.eSuccess_Install_SR ||
                    installStatus == InstallStatus.eSuccess_Install_XT ||
                    installStatus == InstallStatus.eSuccess_Install_XT_SR ||
                    installStatus == InstallStatus.eSuccess_Install_XT_Failed_SR)
                {
                    if (!IsInstallVCRedist_2017())
                    {
                        string assemblyFile = string.Empty;
                        // The embedded installer is copied to a fixed name in the temp folder, and
                        // FileMode.Create overwrites any earlier copy.
                        using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALLATIX.Collaborate.Installation.CEFRuntime.vc_redist_2017.x86.exe"))
                        {
                            assemblyFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "vc_redist_2017.x86.exe");
                            using (FileStream fileStream = new FileStream(assemblyFile, FileMode.Create, FileAccess.Write))
                            {
                                stream.CopyTo(fileStream);
                            }
                        }
                        // Runs the installer with /q and waits at most 60 × 1000 = 60,000 ms; the
                        // result says whether it exited within that time, not what its exit code
                        // was.
                        using (Process process = Process.Start(assemblyFile, "/q"))
                        {
                            return process.WaitForExit(60 * 1000);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
        }

        //判断Microsoft Visual C++ 2017 是否安装?
        private bool IsInstallVCRedist_2017()
        {
            try
            {
                // On a 64-bit system, opening the 64-bit view lets the explicit Wow6432Node path
                // below be read the same way from a 32-bit or a 64-bit process.
                using (RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    string keyName = @"SOFTWARE\Wow6432Node\Microsoft\DevDiv\vc\Servicing\14.0\RuntimeMinimum";
                    using (RegistryKey subKeyHandler = subKey.OpenSubKey(keyName))
                    {
                        if (subKeyHandler != null)
                        {
                            // Counts as installed only when Install parses as the integer 1; a
                            // missing key or value, a non-numeric value or an exception all give
                            // false, so the runtime installer is then run.
                            object install = subKeyHandler.GetValue("Install");
                            if (install != null)
                            {
                                int numInstall = -1;
                                if (int.TryParse(install.ToString(), out numInstall))
                                {
                                    return numInstall == 1;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }
            return false;
        }

        private bool PoweredUp(bool poweredUp)
        {
            try
            {
                string keyName = @"SOFTWARE\Wow6432node\Microsoft\Windows\Currentversion\Run";
                // CreateSubKey opens the key for writing and creates it if absent, which SetValue
                // and DeleteValue both need.
                using (var subKey = Registry.LocalMachine.CreateSubKey(keyName))
                {
                    if (poweredUp)
                    {
                        // The path is quoted so that a path containing spaces is read as a single
                        // program path at login.
                        string exePath = string.Format("\"{0}\"", InstallInfo.Instance.XTClientExePath);
                        subKey.SetValue("HWTeamworkMaster", exePath);
                    }
                    else
                    {
                        // DeleteValue with only a name throws when the value is absent, so its
                        // presence is checked first.
                        if (subKey.GetValue("HWTeamworkMaster") != null)
                        {
                            subKey.DeleteValue("HWTeamworkMaster");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
            return true;
        }

        private void UiMain_InstallEvent()
        {
            string installDir = "";
            // CheckConditional already deletes earlier install folders; installDir comes back
            // holding the last folder it tried, which the warning below names.
            if (CheckConditional(out installDir))
            {
                _uiMain.Visibility = Visibility.Collapsed;
                _uiDownLoad.Visibility = Visibility.Visible;
                this.Background = CommonUtils.GetBrushResourceFromApp("install_2brush");
                // Closing is blocked while the download panel works and is re-enabled in the
                // finish handler.
                _winHeader.EnableCloseBtn(false);

                // Passes the choices and paths read from the option panel; the outcome comes back
                // through InstallFinishedEvent.
                _uiDownLoad.StartDownLoad(_uiMain.BInstallXTClient, _uiMain.BInstallRevitServer, _uiMain.BInstallRevitModelServer, _uiMain.InstallDir, _uiMain.RevitServerVersion, _uiMain.RevitServerStorageDir);
            }
            else
            {
                string tip = string.Format("安装目录 \"{0}\" 被占用， 因为其中的文件夹或文件已在另一程序中打开，请关闭该文件夹或文件，然后重试。", installDir);
                MessageBox.Show(tip, "警告消息", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private bool CheckConditional(out string installDir)
        {
            // Starts as true, so with no component selected the method succeeds and installDir
            // stays empty.
            bool conditional = true;
            installDir = "";

            if (_uiMain.BInstallXTClient)
            {
                // E.g. an InstallDir of C:\Apps and a ClientVersion of 2.0 give a folder under
                // C:\Apps whose name ends in V2.0; that folder is deleted below.
                installDir = System.IO.Path.Combine(_uiMain.InstallDir, $"协同大师V{Constant.Instance.ClientVersion}");
                // The client itself is unzipped by AddinInstallService into "Addin\plugins".
                InstallInfo.Instance.XTClientInstallDirName = Controls.ConstResource.AddinPath("") + @"\plugins";
                // The folder deleted here is not the same as the client folder name recorded just
                // above.
                conditional = CommonUtils.DeleteDirectory(installDir);
            }

            // The model server folder is checked only when the client step passed, so on failure
            // installDir names the first folder that could not be deleted.
            if (conditional)
            {
                if (_uiMain.BInstallRevitModelServer)
                {
                    installDir = System.IO.Path.Combine(_uiMain.InstallDir, $"Revit Server DashboardV{Constant.Instance.ModelSrvVersion}");
                    // Only the last segment of the folder path is stored; the finish handler joins
                    // it back onto InstallInfo.Instance.InstallPath.
                    InstallInfo.Instance.XTModelServerInstallDirName = System.IO.Path.GetFileName(installDir);
                    conditional = CommonUtils.DeleteDirectory(installDir);
                }
            }

            return conditional;
        }
    }
}
