/*
 * A user control for a failed update that loads its markup and raises OKEvent when its button is
 * clicked, so the hosting window can react.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.Update
{
    /// <summary>
    /// UpdateFailedUControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateFailedUControl : UserControl
    {
        public event Action OKEvent;

        public UpdateFailedUControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the event is null, and the check skips the call.
            if (OKEvent != null)
            {
                OKEvent.Invoke();
            }
        }
    }
}
