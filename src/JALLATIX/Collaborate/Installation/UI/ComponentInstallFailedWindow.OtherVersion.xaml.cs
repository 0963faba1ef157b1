/*
 * Window shown when a component fails to install. It displays a fixed image and offers two
 * actions. One opens the Windows optional features dialog, from either the text link or the apply
 * button, and closes the window if that dialog starts. The other opens the install log: its
 * relative path is given at construction and resolved against the configured program folder, or
 * against the application base directory when that setting is blank. Cancel and the header's close
 * event just close the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace JALLATIX.Collaborate.Installation.UI
{
    /// <summary>
    /// ComponentInstallFailedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ComponentInstallFailedWindow : Window
    {
        /// <summary>
        /// Relative log path as passed in; it is combined with a root folder only when the log link
        /// is clicked.
        /// </summary>
        private string _logPath;
        /// <summary>
        /// Maps resource-relative keys to pack URIs in this assembly's resources. Only one entry is
        /// read, in the constructor.
        /// </summary>
        private Dictionary<string, string> _imageMap;

        public ComponentInstallFailedWindow(string logPath)
        {
            InitializeComponent();
            _imageMap = new Dictionary<string, string>
            {
                { "override/提示状态1-方案二-方案三/绘图和注释.png", "pack://application:,,,/JALLATIX.Collaborate.Installation;component/res/override/提示状态1-方案二-方案三/绘图和注释.png" },
                { "override/提示状态1-方案二-方案三/管理.png", "pack://application:,,,/JALLATIX.Collaborate.Installation;component/res/override/提示状态1-方案二-方案三/管理.png" },
                { "override/提示状态1-方案二-方案三/可行性分析.png", "pack://application:,,,/JALLATIX.Collaborate.Installation;component/res/override/提示状态1-方案二-方案三/可行性分析.png" },
                { "override/提示状态1-方案二-方案三/面板.png", "pack://application:,,,/JALLATIX.Collaborate.Installation;component/res/override/提示状态1-方案二-方案三/面板.png" },
                { "override/提示状态1-方案二-方案三/模板.png", "pack://application:,,,/JALLATIX.Collaborate.Installation;component/res/override/提示状态1-方案二-方案三/模板.png" },
                { "override/提示状态1-方案二-方案三/体量和场地.png", "pack://application:,,,/JALLATIX.Collaborate.Installation;component/res/override/提示状态1-方案二-方案三/体量和场地.png" },
                { "override/提示状态1-方案二-方案三/系统族.png", "pack://application:,,,/JALLATIX.Collaborate.Installation;component/res/override/提示状态1-方案二-方案三/系统族.png" },
            };
            _logPath = logPath;
            // The pack URI loads from compiled resources, so this image must be embedded in the
            // assembly for the constructor to succeed.
            this._image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_imageMap["override/提示状态1-方案二-方案三/体量和场地.png"]));
        }

        private void _textBlock_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenOptionalFeatures();
        }

        private void _textBlock_log_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                string rootFolder = Properties.Settings.Default.ProgramFileFolder;
                if (string.IsNullOrWhiteSpace(rootFolder))
                {
                    rootFolder = AppDomain.CurrentDomain.BaseDirectory;
                }
                // Process.Start passes the path to the shell, which opens it with its associated
                // program. Every exception is reported as the log file not existing, whatever the
                // actual cause.
                System.Diagnostics.Process.Start(System.IO.Path.Combine(rootFolder, this._logPath));
            }
            catch
            {
                MessageBox.Show("日志文件不存在.", "警告消息", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void _btn_apply_Click(object sender, RoutedEventArgs e)
        {
            OpenOptionalFeatures();
        }

        private void OpenOptionalFeatures()
        {
            try
            {
                // Runs control.exe with the optionalfeatures argument to open the Windows Features
                // dialog. The window closes only if starting it did not throw; otherwise the error
                // is swallowed and the window stays open.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("control", "optionalfeatures"));
                this.Close();
            }
            catch
            {
            }
        }

        private void _btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void WinHeader_CloseEvent()
        {
            this.Close();
        }
    }
}
