/*
 * Options page of the installer: it lets the user tick a client install and a server install, pick
 * a server version and the install and data directories, checks the choices, then raises
 * InstallEvent. On load it fills the version list from GlobalManager. When the purchase feature or
 * SaaS client is set, it also queries server install info keyed by version and caches it in
 * _rvtServerInstallInfo for the storage-directory lookup. The install button runs CheckData first;
 * only a passing check shows the loading panel and raises the event. The read-only properties
 * expose the chosen options, derived from the controls each time they are read.
 */
namespace JALLATIX.Collaborate.Installation.UI
{
    using JALLATIX.Collaborate.Installation.Utils;
    using HWInstallProcess;
    using HWlog4net.LogService;
    using HWRevitServerInstall.Core.bean;
    using HWRevitServerInstall.Core.Utils;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Principal;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// MainControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainControl : UserControl
    {
        /// <summary>
        /// 安装事件
        /// </summary>
        public event Action InstallEvent;

        /// <summary>
        /// Keyed by server version number. It stays null until the load-time query completes, and
        /// also if that query throws; in that case the selection handler uses the lookup that takes
        /// no install info.
        /// </summary>
        private Dictionary<int, RevitServerInstallInfo> _rvtServerInstallInfo;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MainControl()
        {
            this.InitializeComponent();
            base.Loaded += this.MainControl_Loaded;
        }

        private async void MainControl_Loaded(object sender, RoutedEventArgs e)
        {
            this._checkBox_installXTClient.IsChecked = true;
            this._run_clientVersion.Text = GlobalManager.ClientVersion;
            // Sorted newest first, so index 0 selected below is the highest version, and the
            // status text built later lists installed versions in the same descending order.
            List<SupportRevitVersionModel> supportRevitModels = (from o in GlobalManager.SupportRevitModels
            orderby o.RevitServerVersion descending
            select o).ToList();
            foreach (SupportRevitVersionModel supportRevitVersionModel in supportRevitModels)
            {
                this._combox_rvtServer.Items.Add(supportRevitVersionModel.RevitServerVersion);
            }
            // This selection happens before the install-info query, so _rvtServerInstallInfo is
            // still null at this point.
            this._combox_rvtServer.SelectedIndex = 0;
            // Without the purchase feature and outside SaaS, the server option starts ticked.
            // Otherwise it starts unticked and the existing installs are looked up.
            if (!GlobalManager.PurchaseFeature && !GlobalManager.IsSaasClient)
            {
                this._checkBox_installServer.IsChecked = true;
            }
            else
            {
                this._checkBox_installServer.IsChecked = false;
                this._run_modelSrvVersion.Text = GlobalManager.ModelSrvVersion;
                try
                {
                    this._rvtServerInstallInfo = await RevitServerSetupWrapper.GetRevitServerInfo(null);
                    // Appends each supported version that has an install entry, in descending
                    // order. For example, supported versions 3, 2 and 1 with entries for 3 and 1
                    // give "<Revit Server 3 1>". With no entries the text is just "<Revit
                    // Server>".
                    string text = "<Revit Server";
                    foreach (SupportRevitVersionModel supportRevitVersionModel in supportRevitModels)
                    {
                        if (this._rvtServerInstallInfo.ContainsKey(supportRevitVersionModel.RevitServerVersion))
                        {
                            text = text + " " + supportRevitVersionModel.RevitServerVersion;
                        }
                    }
                    this._textBlock_sm.Text = text + ">";
                }
                catch (Exception ex)
                {
                    // Failure is only logged: the status text is left unchanged and
                    // _rvtServerInstallInfo stays null.
                    LogWrapper.Log(LogLevel.Error, this.GetType(), ex.ToString());
                }
            }
        }

        private void _textBlock_hwxy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WindowUtil.ShowQuavoRaSetupWindow(typeof(ClientSetupProtocolControl));
        }

        private void _textBlock_autoxy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WindowUtil.ShowAutodeskSetupWindow(typeof(ClientSetupProtocolControl));
        }

        private void _textBlock_selStorageDir_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Whatever SelectDirectory returns, including on cancel, replaces the text box content
            // as is.
            this._textBox_storageDir.Text = ProcessExecutor.SelectDirectory("选择模型协作服务器数据目录");
        }

        private void _textBlock_selInstallDir_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this._textBox_installDir.Text = ProcessExecutor.SelectDirectory("选择客户端安装目录");
        }

        private async void _btn_install_Click(object sender, RoutedEventArgs e)
        {
            // The handler is async void because it is an event handler. CheckData reports most
            // failures itself, so nothing extra is shown here when it returns false.
            if (await this.CheckData())
            {
                this._stack_loading.Visibility = Visibility.Visible;
                if (this.InstallEvent != null)
                {
                    this.InstallEvent();
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure decides the result, so the user sees
        /// one message per click; ticking neither box fails without a message. Server checks come
        /// first: administrator rights, a data directory that is set and is not the C root, an
        /// install directory, then the asynchronous system check. Client checks follow, then the
        /// agreement box, and finally the files expected in the install directory, which client and
        /// server share.
        /// </summary>
        private async Task<bool> CheckData()
        {
            bool result;
            if (!(this._checkBox_installXTClient.IsChecked.Value ||
                  this._checkBox_installServer.IsChecked.Value))
            {
                result = false;
            }
            else
            {
                if (this._checkBox_installServer.IsChecked.Value && !this.IsAdministrator())
                {
                    WindowUtil.CustomMessageBoxWindow("安装模型协作服务需要服务器需要管理员权限，请以管理员身份运行安装程序！", null);
                    result = false;
                }
                else
                {
                    if (this._checkBox_installServer.IsChecked.Value &&
                        string.IsNullOrEmpty(this._textBox_storageDir.Text))
                    {
                        WindowUtil.CustomMessageBoxWindow("请选择模型协作服务项目数据目录！", null);
                        result = false;
                    }
                    else
                    {
                        // The text is compared after ToLower, so both C:\ and c:\ are refused.
                        if (this._checkBox_installServer.IsChecked.Value && this._textBox_storageDir.Text.ToLower() == "c:\\")
                        {
                            WindowUtil.CustomMessageBoxWindow("模型协作服务项目数据目不可选择C盘根目录！", null);
                            result = false;
                        }
                        else
                        {
                            if (this._checkBox_installServer.IsChecked.Value &&
                                string.IsNullOrEmpty(this._textBox_installDir.Text))
                            {
                                WindowUtil.CustomMessageBoxWindow("请选择模型协作服务安装目录！", null);
                                result = false;
                            }
                            else
                            {
                                if (this._checkBox_installServer.IsChecked.Value)
                                {
                                    // SystemCheckForRS receives the install directory twice, the
                                    // storage directory, and the selected version cast to
                                    // RevitServerVersion. A false result ends the check without a
                                    // further message from this method.
                                    bool checkResult = await ProcessExecutor.SimpleCheck(
                                        () => ProcessCheck.SystemCheckForRS(
                                            this._textBox_installDir.Text, this._textBox_storageDir.Text,
                                            this._textBox_installDir.Text, string.Empty,
                                            (RevitServerVersion)this._combox_rvtServer.SelectedValue), false,
                                        string.Empty, true, null);
                                    if (!checkResult)
                                    {
                                        return false;
                                    }
                                }

                                if (this._checkBox_installXTClient.IsChecked.Value &&
                                    string.IsNullOrEmpty(this._textBox_installDir.Text))
                                {
                                    WindowUtil.CustomMessageBoxWindow("请选择模型协作客户端安装目录！", null);
                                    result = false;
                                }
                                else
                                {
                                    if (this._checkBox_installXTClient.IsChecked.Value &&
                                        (!GlobalManager.AutodeskIsInstalled ||
                                         string.IsNullOrWhiteSpace(GlobalManager.AutodeskVersion)))
                                    {
                                        WindowUtil.CustomMessageBoxWindow("请先安装Autodesk Revit插件！", null);
                                        result = false;
                                    }
                                    else
                                    {
                                        // This compares to false instead of reading Value, so an
                                        // indeterminate (null) state passes this test.
                                        if (this._checkBox_agreeInstall.IsChecked == false)
                                        {
                                            WindowUtil.CustomMessageBoxWindow("请先阅读并同意示例公司 软件许可协议！", null);
                                            result = false;
                                        }
                                        else
                                        {
                                            // This executable must exist in the install directory
                                            // whichever option is ticked, and it is checked before
                                            // the client files.
                                            if (!File.Exists(Path.Combine(this._textBox_installDir.Text,
                                                "JALLATIX.Collaborate.Server.ServerApp.exe")))
                                            {
                                                WindowUtil.CustomMessageBoxWindow("模型协作服务安装目录下不存在“JALLATIX.Collaborate.Server.ServerApp.exe”，请选择服务安装包目录下启动文件所在目录！", null);
                                                result = false;
                                            }
                                            else
                                            {
                                                // When the client is ticked, both DLLs must be
                                                // present; missing either one fails the check.
                                                if (this._checkBox_installXTClient.IsChecked.Value &&
                                                    (!File.Exists(Path.Combine(this._textBox_installDir.Text,
                                                         "ModelSyncPlugin.dll")) ||
                                                     !File.Exists(Path.Combine(this._textBox_installDir.Text,
                                                         "FileSys.Client.dll"))))
                                                {
                                                    WindowUtil.CustomMessageBoxWindow("模型协作客户端安装目录下不存在应用程序“ModelSyncPlugin.dll / FileSys.Client.dll”，请选择模型协作客户端应用程序所在目录！", null);
                                                    result = false;
                                                }
                                                else
                                                {
                                                    result = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 安装客户端
        /// </summary>
        public bool BInstallXTClient
        {
            get
            {
                return this._checkBox_installXTClient.IsChecked.Value;
            }
        }

        /// <summary>
        /// 安装模型协作服务模型
        /// </summary>
        public bool BInstallRevitModelServer
        {
            get
            {
                // The box must be enabled as well as ticked, so a ticked but disabled server
                // option counts as not selected. BInstallRevitServer and RevitServerStorageDir
                // apply the same rule.
                return this._checkBox_installServer.IsChecked.Value &&
                       this._checkBox_installServer.IsEnabled;
            }
        }

        /// <summary>
        /// 安装模型协作服务服务
        /// </summary>
        public bool BInstallRevitServer
        {
            get
            {
                // True only when the selected version converts to 80 and the server option is
                // ticked and enabled; any other version leaves this false even with the server
                // ticked.
                return this.RevitServerVersion == 80 &&
                       this._checkBox_installServer.IsChecked.Value &&
                       this._checkBox_installServer.IsEnabled;
            }
        }

        /// <summary>
        /// 模型协作服务存储目录
        /// </summary>
        public string RevitServerStorageDir
        {
            get
            {
                string result;
                // When the server option is not both ticked and enabled, or the path cannot be
                // parsed, the current working directory is returned instead; a parse failure also
                // shows the exception text.
                if (this._checkBox_installServer.IsChecked.Value && this._checkBox_installServer.IsEnabled)
                {
                    try
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(this._textBox_storageDir.Text);

                        string text;
                        if (directoryInfo.Parent != null)
                        {
                            // A parent whose name has at most one character is joined to the
                            // directory name without a separator, e.g. parent X and directory Data
                            // give XData. Any other parent, or no parent, returns the text box
                            // text unchanged.
                            if (directoryInfo.Parent.Name.Length <= 1)
                            {
                                string parent = directoryInfo.Parent.Name;
                                string name = directoryInfo.Name;
                                text = parent+name;
                            }
                            else
                            {
                                text = this._textBox_storageDir.Text;
                            }
                        }
                        else
                        {
                            text = this._textBox_storageDir.Text;
                        }

                        result = text;
                    }
                    catch (Exception ex)
                    {
                        WindowUtil.CustomMessageBoxWindow(ex.ToString(), null);
                        result = Environment.CurrentDirectory;
                    }
                }
                else
                {
                    result = Environment.CurrentDirectory;
                }

                return result;
            }
        }

        /// <summary>
        /// 安装目录
        /// </summary>
        public string InstallDir
        {
            get
            {
                return this._textBox_installDir.Text;
            }
        }

        /// <summary>
        /// 模型协作服务版本
        /// </summary>
        public int RevitServerVersion
        {
            get
            {
                // Convert.ToInt32 accepts whichever numeric type the selected item holds; with no
                // selection, SelectedValue is null and this returns 0.
                return Convert.ToInt32(this._combox_rvtServer.SelectedValue);
            }
        }

        private bool IsAdministrator()
        {
            // Checks the token of the running process. Under User Account Control, an
            // administrator account that did not start the installer elevated is not in the role,
            // so the server install is refused.
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private void _combox_rvtServer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The install-info overload is used only when the load-time query succeeded and has an
            // entry for the newly selected version. Otherwise the code uses the overload that
            // takes just the directory list and the version.
            if (this._rvtServerInstallInfo != null &&
                this._rvtServerInstallInfo.ContainsKey(Convert.ToInt32(this._combox_rvtServer.SelectedValue)))
            {
                this._textBox_storageDir.Text =
                    RevitServerSetupWrapper.GetProjectDirectory(this._rvtServerInstallInfo, ServerManager.AllDirs,
                        (RevitServerVersion)this._combox_rvtServer.SelectedValue);
            }
            else
            {
                this._textBox_storageDir.Text = RevitServerSetupWrapper.GetProjectDirectory(ServerManager.AllDirs,
                    (RevitServerVersion)this._combox_rvtServer.SelectedValue);
            }
        }

        private void _textBlock_sm_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click toggles the tooltip. A tooltip whose placement is Left, as MouseLeave leaves
            // it, is moved to Top before opening, so a click opens it above the text.
            if (this._toolTip.Placement == System.Windows.Controls.Primitives.PlacementMode.Left)
            {
                this._toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            }

            if (!this._toolTip.IsOpen)
            {
                this._toolTip.IsOpen = true;
            }
            else
            {
                if (this._toolTip.IsOpen)
                {
                    this._toolTip.IsOpen = false;
                }
            }
        }

        private void _textBlock_sm_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this._toolTip.IsOpen)
            {
                this._toolTip.IsOpen = false;
                // Resetting to Left lets the next click move the tooltip to Top again.
                this._toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            }
        }

        private void _checkBox_agreeInstall_Checked(object sender, RoutedEventArgs e)
        {
            // The guard makes the handler do nothing while _checkBox_installServer is still
            // unassigned, which can happen if Checked fires during InitializeComponent.
            if (this._checkBox_installServer != null)
            {
                // The install button is enabled only while the install-directory picker is
                // visible.
                if (this._textBlock_selInstallDir.Visibility == Visibility.Visible)
                {
                    this._btn_install.IsEnabled = true;
                }
            }
        }

        private void _checkBox_agreeInstall_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this._checkBox_installServer != null)
            {
                // Once the controls exist, unticking the agreement always disables the install
                // button. Ticking the agreement or the server option re-enables it when the picker
                // is visible.
                this._btn_install.IsEnabled = false;
            }
        }

        private void _checkBox_installServer_Checked(object sender, RoutedEventArgs e)
        {
            if (this._checkBox_installServer != null)
            {
                if (this._textBlock_selInstallDir.Visibility == Visibility.Visible)
                {
                    this._btn_install.IsEnabled = true;
                }
            }
        }
    }
}
