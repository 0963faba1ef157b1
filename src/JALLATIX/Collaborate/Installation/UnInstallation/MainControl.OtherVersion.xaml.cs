/*
 * Start page of the uninstall flow. The cancel button and the OK text raise CancelEvent and
 * ApplyEvent, and nothing happens when no one has subscribed.
 */
using System;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UnInstallation
{
    /// <summary>
    /// MainControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainControl : UserControl
    {

        //点击关闭按钮
        public event Action CancelEvent;
        //点击卸载按钮
        public event Action ApplyEvent;

        public MainControl()
        {
            InitializeComponent();
        }

        private void _btn_cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.CancelEvent != null)
            {
                this.CancelEvent();
            }
        }

        /// <summary>
        /// Raised on mouse-up of the OK text block rather than on a button click.
        /// </summary>
        private void _textBlock_ok_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.ApplyEvent != null)
            {
                this.ApplyEvent();
            }
        }

    }
}
