using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UI
{
    /// <summary>
    /// 安装提示页
    /// </summary>
    public partial class TipMdPage : UserControl
    {
        /// <summary>
        /// The layout comes from the XAML that InitializeComponent loads.
        /// </summary>
        public TipMdPage()
        {
            InitializeComponent();
        }
    }
}
