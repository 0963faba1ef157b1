/*
 * Result screen for a failed server install: InitUI must run first to store the status, the
 * failing component and the log path. These set the header, the description and whether the client
 * can be launched. They also choose which failure details window a click on the text opens.
 */
using JALLATIX.Collaborate.Installation.Core;
using JALLATIX.Collaborate.Installation.Utils;
using HWRevitServerInstall.Core.constant;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALLATIX.Collaborate.Installation.UI
{
    public partial class FailedSRUControl : UserControl
    {
        private InstallStatus _installStatus;
        private HWModelServerComponent _componentType;
        private string _logPath = "";

        public FailedSRUControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A Windows feature failure opens the component window; any other component opens the
        /// server failure window, whose description depends on whether the client succeeded.
        /// </summary>
        private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (_componentType == HWModelServerComponent.eWindowsFeature)
                {
                    ComponentInstallFailedWindow window = new ComponentInstallFailedWindow(_logPath);
                    window.ShowDialog();
                }
                else
                {
                    new RSInstallFailedWindow(_logPath)
                    {
                        Desc = _installStatus == InstallStatus.eFailed_Install_SR ? "协同大师模型服务端安装失败。" : "协同大师安装成功，协同大师模型服务端安装失败。"
                    }.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void InitUI(InstallStatus installStatus, HWModelServerComponent componentType, string logPath)
        {
            _installStatus = installStatus;
            _componentType = componentType;
            _logPath = logPath;
            // Only eFailed_Install_SR means no client was installed, so the launch button is
            // hidden only then.
            if (installStatus == InstallStatus.eFailed_Install_SR)
            {
                _textBlock_main.Text = "安装失败";
                _btn_experience.Visibility = Visibility.Collapsed;
            }
            else
            {
                _textBlock_main.Text = "安装完成";
                _btn_experience.Visibility = Visibility.Visible;
            }
            if (componentType == HWModelServerComponent.eModelServer)
            {
                _textBlock_desc.Text = "协同大师模型服务端安装失败";
                return;
            }
            _textBlock_desc.Text = "由于Windows特征安装失败，协同大师模型服务端未能安装";
        }

        private void _btn_experience_Click(object sender, RoutedEventArgs e)
        {
            // Starts the installed client, waits 10 ms and ends the installer with exit code 0.
            CommonUtils.KillRevitInstallPro();
            new Process() { StartInfo = { FileName = InstallInfo.Instance.XTClientExePath } }.Start();
            Thread.Sleep(10);
            Environment.Exit(0);
        }
    }
}
