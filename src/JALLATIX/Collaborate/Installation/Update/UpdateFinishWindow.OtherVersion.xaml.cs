/*
 * A window that holds a success control and a failure control, and closes itself when
 * Control_OKEvent runs.
 */
using JALLATIX.Collaborate.Installation.Common;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;

namespace JALLATIX.Collaborate.Installation.Update
{
    public class UpdateFinishWindow : Window
    {
        public UpdateFinishWindow(bool success, bool isModelServer)
        {
        }

        private void Control_OKEvent()
        {
            Close();
        }

        internal UpdateSuccessUControl _successControl;
        internal UpdateFailedUControl _failedControl;
    }
}
