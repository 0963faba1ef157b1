/*
 * Code-behind for the license agreement view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UI
{
    /// <summary>
    /// 软件许可协议
    /// </summary>
    public partial class ClientSetupProtocolControl : UserControl
    {
        public ClientSetupProtocolControl()
        {
            InitializeComponent();
        }
    }
}
