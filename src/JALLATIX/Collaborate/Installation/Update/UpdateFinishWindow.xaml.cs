/*
 * The update result window shows either the success or the failure control, chosen by success, and
 * closes when either control raises OKEvent.
 */
using System.Windows;

namespace JALLATIX.Collaborate.Installation.Update
{
    /// <summary>
    /// UpdateFinishWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateFinishWindow : Window
    {
        public UpdateFinishWindow(bool success, bool isModelServer)
        {
            InitializeComponent();

            // Both controls are subscribed before visibility is set, so whichever one ends up
            // visible can close the window.
            _successControl.OKEvent += Control_OKEvent;
            _failedControl.OKEvent += Control_OKEvent;

            _successControl.Visibility = success ? Visibility.Visible : Visibility.Collapsed;
            // SetType receives isModelServer even when the success control is collapsed.
            _successControl.SetType(isModelServer);
            _failedControl.Visibility = !success ? Visibility.Visible : Visibility.Collapsed;
        }

        void Control_OKEvent()
        {
            this.Close();
        }
    }
}
