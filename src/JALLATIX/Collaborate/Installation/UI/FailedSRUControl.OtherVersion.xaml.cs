/*
 * Panel that explains why an install failed. The host calls InitUI with a status, the failed
 * component and a log path. The status picks the reason text and whether the experience button
 * shows, and a non-empty log path changes the heading and lets a text click open the log. The
 * experience button hides the panel and calls CommonDownload's static Stop.
 */
using JALLATIX.Collaborate.Installation.Core;
using HWRevitServerInstall.Core.constant;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALLATIX.Collaborate.Installation.UI
{
	/// <summary>
	/// Interaction logic for FailedSRUControl.xaml
	/// </summary>
	public partial class FailedSRUControl : UserControl
	{
		InstallStatus _installStatus = InstallStatus.None;
		HWModelServerComponent _componentType = HWModelServerComponent.None;
		string _logPath = null;
		public FailedSRUControl()
		{
			InitializeComponent();
		}

		private void TextBlock_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// The log is opened through the shell with its associated program; with an empty path
			// the click does nothing.
			if (!string.IsNullOrEmpty(_logPath))
				Process.Start(_logPath);
		}

		public void InitUI(InstallStatus installStatus, HWModelServerComponent componentType, string logPath)
		{
			_installStatus = installStatus;
			_componentType = componentType;
			_logPath = logPath;

			
			if (!string.IsNullOrEmpty(logPath))
				_textBlock_main.Text = X_Strings.FailedMedsageMain;

			// Only RepositoryOpened shows the experience button; the other listed statuses hide
			// it. Statuses not listed leave the previous text and button visibility unchanged.
			switch (installStatus)
			{
				case InstallStatus.NormalFailed:
					{
						_textBlock_desc.Text = X_Strings.FailedReason_NormalFailed;
						_btn_experience.Visibility = Visibility.Collapsed;
					}
					break;
				case InstallStatus.NoRevitLocation:
					{
						_textBlock_desc.Text = X_Strings.FailedReason_NoRevitLocation;
						_btn_experience.Visibility = Visibility.Collapsed;
					}
					break;
				case InstallStatus.RepositoryOpened:
					{
						_textBlock_desc.Text = X_Strings.FailedReason_RepositoryOpened;
						_btn_experience.Visibility = Visibility.Visible;
					}
					break;
				case InstallStatus.NetWorkError:
					{
						_textBlock_desc.Text = X_Strings.FailedReason_NetWorkError;
						_btn_experience.Visibility = Visibility.Collapsed;
					}
					break;
				case InstallStatus.RevitServer2013NotInstalled:
					{
						_textBlock_desc.Text = X_Strings.Revit2013NotInstalledMessage;
						_btn_experience.Visibility = Visibility.Collapsed;
					}
					break;
				default:
					break;
			}
		}

		private void _btn_experience_Click(object sender, RoutedEventArgs e)
		{
			this.Visibility = Visibility.Collapsed;
			CommonDownload.Stop();
		}
	}
}
