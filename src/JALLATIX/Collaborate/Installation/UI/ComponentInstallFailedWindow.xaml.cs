/*
 * Shows the detected OS and a settings screenshot after a component install fails, and points the
 * user to the fix. The constructor writes the OS name, picks the screenshot for that OS, and on
 * Loaded wires the header and cancel button. The log link opens the given log file in Notepad. The
 * link text and the apply button both open the Windows optional features dialog through a hidden
 * command prompt.
 */
using HWRevitServerInstall;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace JALLATIX.Collaborate.Installation.UI
{
    public partial class ComponentInstallFailedWindow : Window
    {
        /// <summary>
        /// Log path kept from the constructor for the log link; the file may be missing by the time
        /// it is clicked.
        /// </summary>
        private string _logPath;

        /// <summary>
        /// Maps exact OS full names to screenshot paths; when no name matches, the constructor uses
        /// the first entry the dictionary enumerates.
        /// </summary>
        private Dictionary<string, string> _imageMap = new Dictionary<string, string>()
        {
            { "Windows 7 Ultimate", @"..\Images\WinSnapshot\Windows 7 Ultimate.png" },
            { "Windows 10 Education", @"..\Images\WinSnapshot\Windows 10 Education.png" },
            { "Windows 10 Enterprise Evaluation", @"..\Images\WinSnapshot\Windows 10 Enterprise Evaluation.png" },
            { "Windows 10 Enterprise G", @"..\Images\WinSnapshot\Windows 10 Enterprise G.png" },
            { "Windows 10 Enterprise", @"..\Images\WinSnapshot\Windows 10 Enterprise.png" },
            { "Windows 10 Home China", @"..\Images\WinSnapshot\Windows 10 Home China.png" },
            { "Windows 10 Home", @"..\Images\WinSnapshot\Windows 10 Home.png" },
            { "Windows 10 Pro", @"..\Images\WinSnapshot\Windows 10 Pro.png" }
        };

        public ComponentInstallFailedWindow(string logPath)
        {
            InitializeComponent();
            _logPath = logPath;
            string osName = HWRevitServerInstaller.GetOSFullName();
            _textBlock_system.Text = string.Format("系统版本: {0}", osName);

            string imagePath = "";
            // The match is whole-string and case-insensitive, not a prefix test, so "windows 10
            // pro" finds the Pro image but "Windows 10 Pro N" finds nothing and falls back.
            foreach (KeyValuePair<string, string> pair in _imageMap)
            {
                if (string.Equals(osName, pair.Key, StringComparison.CurrentCultureIgnoreCase))
                {
                    imagePath = pair.Value;
                    break;
                }
            }
            if (string.IsNullOrEmpty(imagePath))
            {
                Logger.Instance.Log(string.Format("找不到系统 \"{0}\" 的设置图标", osName));
                imagePath = _imageMap.First().Value;
            }

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new Uri(imagePath, UriKind.Relative);
            bitmap.EndInit();
            _image.Source = bitmap;

            // Both the cancel button and the header's close event simply close the window.
            this.Loaded += (sender, e) =>
            {
                _winHeader.SetMainWin(this);
                _winHeader.HeadTitle = "协同大师";
                _btn_cancel.Click += (cancelSender, cancelArgs) =>
                {
                    Close();
                };
                _winHeader.CloseEvent += () =>
                {
                    Close();
                };
            };
        }

        private void _textBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OpenOptionalFeatures();
        }

        private void _textBlock_log_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // If the log file is missing, a warning box is shown instead of starting Notepad.
            if (File.Exists(_logPath))
            {
                Process.Start("notepad.exe", _logPath);
                return;
            }
            MessageBox.Show("日志文件不存在.", "警告消息", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        private void _btn_apply_Click(object sender, RoutedEventArgs e)
        {
            OpenOptionalFeatures();
        }

        private void OpenOptionalFeatures()
        {
            // /C makes cmd run OptionalFeatures and then exit, and the hidden, windowless start
            // keeps a console from appearing.
            string arguments = "/C OptionalFeatures";
            Process.Start(new ProcessStartInfo("cmd.exe", arguments)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            });
        }
    }
}
