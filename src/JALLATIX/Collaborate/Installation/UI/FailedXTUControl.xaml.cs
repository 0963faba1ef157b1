using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UI
{
	/// <summary>
	/// Interaction logic for FailedXTUControl.xaml
	/// </summary>
	public partial class FailedXTUControl : UserControl
	{
		/// <summary>
		/// Static failure screen; its whole content is defined in XAML.
		/// </summary>
		public FailedXTUControl()
		{
			InitializeComponent();
		}
	}
}
