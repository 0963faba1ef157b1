/*
 * Window shown when an update finishes; it closes itself when Control_OKEvent runs.
 */
using System.Windows;

namespace JALLATIX.Collaborate.Installation.Update.ENTER
{
    /// <summary>
    /// UpdateFinishWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateFinishWindow : Window
    {
        public UpdateFinishWindow()
        {
            InitializeComponent();
        }

        private void Control_OKEvent()
        {
            this.Close();
        }
    }
}
