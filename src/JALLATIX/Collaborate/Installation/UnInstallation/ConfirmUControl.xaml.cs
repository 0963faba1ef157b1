/*
 * Asks which products to uninstall, with one checkbox for the client and one for the model server.
 * The OK text raises UninstalledEvent with both choices, and the cancel button raises CancelEvent.
 * The checkbox handlers keep OK disabled whenever neither box is checked, and SetProduct presets
 * the boxes from the product being removed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALLATIX.Collaborate.Installation.UnInstallation
{
    public partial class ConfirmUControl : UserControl
    {
        public ConfirmUControl()
        {
            InitializeComponent();

            _btn_cancel.Click += (sender, e) =>
            {
                if (CancelEvent != null)
                {
                    CancelEvent.Invoke();
                }
            };

            _textBlock_ok.MouseUp += (sender, e) =>
            {
                // Arguments are (client checked, model server checked), in that order.
                UninstalledEvent.Invoke(this._checkBox_xt.IsChecked.Value, this._checkBox_xtServer.IsChecked.Value);
            };
            // These handlers are attached before any InitUI call, so setting the boxes there also
            // runs them.
            this._checkBox_xt.Unchecked += _checkBox_xt_Unchecked;
            this._checkBox_xt.Checked += _checkBox_Checked;
            this._checkBox_xtServer.Unchecked += _checkBox_xtServer_Unchecked;
            this._checkBox_xtServer.Checked += _checkBox_Checked;
        }

        /// <summary>
        /// 客户端（产品 11）勾选客户端，模型服务端（产品 12）勾选服务端
        /// </summary>
        public void SetProduct(int productId)
        {
            // Any id other than Constant.XTProductID preselects the model server, not only the
            // server's own id.
            InitUI(productId == Constant.XTProductID);
        }

        public void InitUI(bool checkXT)
        {
            // The client box is set first, so moving from client to server unchecks the client and
            // briefly disables OK; checking the server then re-enables it.
            _checkBox_xt.IsChecked = checkXT;
            _checkBox_xtServer.IsChecked = !checkXT;
        }

        public event Action CancelEvent;
        public event Action<bool, bool> UninstalledEvent;

        /// <summary>
        /// Disables OK only when the other box is also unchecked; the Checked handler shared by
        /// both boxes turns it back on.
        /// </summary>
        void _checkBox_xt_Unchecked(object sender, RoutedEventArgs e)
        {
            //如果都未选中，那么ok按钮不可点击
            if (!this._checkBox_xtServer.IsChecked.Value)
            {
                _textBlock_ok.IsEnabled = false;
            }
        }

        void _checkBox_xtServer_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!this._checkBox_xt.IsChecked.Value)
            {
                _textBlock_ok.IsEnabled = false;
            }
        }

        void _checkBox_Checked(object sender, RoutedEventArgs e)
        {
            _textBlock_ok.IsEnabled = true;
        }

        //点击帮助
        private void _textBlock_help_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Opens the help page through the shell; a launch failure is logged and shown
                // rather than thrown.
                System.Diagnostics.Process.Start("http://bbs.example/forum.php?mod=viewthread&tid=2305&extra=");
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //点击：如何卸载Autodesk产品
        private void _textBlock_unprocess_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Failures from starting the uninstall tool are logged and reported the same way
                // as the help link.
                Installation.AutodeskUninstallZip.AutodeskUninstallTool.Instance.StartAutodeskUninstallTool();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
