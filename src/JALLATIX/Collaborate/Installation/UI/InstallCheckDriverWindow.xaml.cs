/*
 * Driver-check dialog: the help link opens the driver download address from X_Strings with the
 * system's default handler, ignoring any failure, and OK closes the window.
 */
using JALLATIX.Collaborate.Installation.Core;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALLATIX.Collaborate.Installation.UI
{
	/// <summary>
	/// InstallCheckDriverWindow.xaml 的交互逻辑
	/// </summary>
	public partial class InstallCheckDriverWindow : Window
	{
		public InstallCheckDriverWindow()
		{
			InitializeComponent();
		}

		private void Help_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				var url = X_Strings.DownloadDriverUrl;
				Process.Start(url);
			}
			catch { }
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
