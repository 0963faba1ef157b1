/*
 * Success page of the update flow whose only button raises OKEvent, leaving the response to the
 * hosting window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.Update.ENTER
{
    /// <summary>
    /// UpdateSuccessUControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSuccessUControl : UserControl
    {
        public event Action OKEvent;

        public UpdateSuccessUControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when OKEvent has no subscriber.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.OKEvent != null)
            {
                this.OKEvent();
            }
        }
    }
}
