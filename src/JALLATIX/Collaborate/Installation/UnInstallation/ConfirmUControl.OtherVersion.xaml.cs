/*
 * Uninstall confirmation panel. InitUI(true) shows and ticks both the client and server checkboxes
 * and shows the server uninstall instructions. The two Unchecked handlers keep at least one box
 * ticked. Confirming raises UninstalledEvent with both choices, while cancelling or opening the
 * issues page raises CancelEvent for the host to handle.
 */
using JALLATIX.Collaborate.Installation.Util.Util;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALLATIX.Collaborate.Installation.UnInstallation
{
    /// <summary>
    /// ConfirmUControl.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmUControl : UserControl
    {

        //取消事件
        public event Action CancelEvent;

        //卸载事件
        public event Action<bool, bool> UninstalledEvent;

        public ConfirmUControl()
        {
            InitializeComponent();
        }

        public void InitUI(bool checkXT)
        {
            if (checkXT)
            {
                this._checkBox_xt.Visibility = Visibility.Visible;
                this._checkBox_xtServer.Visibility = Visibility.Visible;
                // Without InitUI(true), the boxes keep whatever state the XAML gives them.
                this._checkBox_xt.IsChecked = true;
                this._checkBox_xtServer.IsChecked = true;

                // servers offering xtensions need to uninstall one-button plugin's uninstall.exe
                this.ServerUninstallInstructions.Visibility = Visibility.Visible;
            }
        }

        private void _checkBox_xt_Unchecked(object sender, RoutedEventArgs e)
        {
            // If this box is cleared while the other is already clear, the other is ticked again,
            // so an uninstall always covers at least one part. Example: with server already
            // unticked, unticking client ticks server.
            bool xtChecked = this._checkBox_xt.IsChecked ?? false;
            bool xtServer = this._checkBox_xtServer.IsChecked ?? false;
            if (!xtServer && !xtChecked)
            {
                this._checkBox_xtServer.IsChecked = true;
            }
        }

        private void _checkBox_xtServer_Unchecked(object sender, RoutedEventArgs e)
        {
            bool xtChecked = this._checkBox_xt.IsChecked ?? false;
            bool xtServer = this._checkBox_xtServer.IsChecked ?? false;
            // Mirror of the handler above, with the roles of the two boxes swapped.
            if (!xtServer && !xtChecked)
            {
                this._checkBox_xt.IsChecked = true;
            }
        }

        private void _checkBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void _textBlock_help_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Any failure to open the link is ignored.
                UtilShell.OpenUrl(CollaborateConstants.SHARE_URL);
            }
            catch
            {
            }
        }


        private void _textBlock_unprocess_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string filename = CollaborateConstants.AutodeskIssues;
                Process.Start(new ProcessStartInfo()
                {
                    FileName = filename,
                    UseShellExecute = true,
                });
                // CancelEvent is raised only after the process starts; if starting it throws, the
                // panel stays as it is.
                CancelEvent?.Invoke();
            }
            catch
            {
            }
        }

        private void _btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.CancelEvent != null)
            {
                this.CancelEvent();
            }
        }

        private void _textBlock_ok_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.UninstalledEvent != null)
            {
                bool xtChecked = this._checkBox_xt.IsChecked ?? false;
                bool xtServer = this._checkBox_xtServer.IsChecked ?? false;
                // A null IsChecked (indeterminate) counts as not selected.
                this.UninstalledEvent(xtChecked, xtServer);
            }
        }
    }
}
