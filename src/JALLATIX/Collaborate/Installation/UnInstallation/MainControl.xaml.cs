/*
 * Start page of the uninstall flow. The constructor subscribes the cancel button's Click and the
 * OK text's MouseUp, and forwards them to CancelEvent and ApplyEvent when those have subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UnInstallation
{
    /// <summary>
    /// MainControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainControl : UserControl
    {
        public MainControl()
        {
            InitializeComponent();

            _btn_cancel.Click += (sender, e) =>
            {
                if (CancelEvent != null)
                {
                    CancelEvent.Invoke();
                }
            };
            // A text block has no Click event, so MouseUp stands in for it.
            _textBlock_ok.MouseUp += (sender, e) =>
            {
                if (ApplyEvent != null)
                {
                    ApplyEvent.Invoke();
                }
            };
        }

        public event Action CancelEvent;
        public event Action ApplyEvent;
    }
}
