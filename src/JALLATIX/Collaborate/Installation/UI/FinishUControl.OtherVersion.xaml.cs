/*
 * Partial FinishUControl that loads its XAML layout and declares an experience-button click
 * handler with an empty body.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UI
{
	/// <summary>
	/// Interaction logic for FinishUControl.xaml
	/// </summary>
	public partial class FinishUControl : UserControl
	{
		public FinishUControl()
		{
			InitializeComponent();
		}

		private void _btn_experience_Click(object sender, RoutedEventArgs e)
		{
		}
	}
}
