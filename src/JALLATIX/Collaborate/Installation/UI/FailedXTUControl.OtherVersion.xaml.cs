/*
 * WPF user control code-behind whose constructor loads the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UI
{
    public partial class FailedXTUControl : UserControl
    {
        public FailedXTUControl()
        {
            InitializeComponent();
        }
    }
}
