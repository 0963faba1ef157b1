/*
 * Finish page whose image click starts the Unins000.exe uninstaller from the folder in the
 * INSTALLFOLDER setting.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace JALLATIX.Collaborate.Installation.UnInstallation
{
    /// <summary>
    /// FinishUControl.xaml 的交互逻辑
    /// </summary>
    public partial class FinishUControl : UserControl
    {
        public FinishUControl()
        {
            InitializeComponent();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string rootFolder = Properties.Settings.Default.INSTALLFOLDER;
                string filename = System.IO.Path.Combine(rootFolder, "Unins000.exe");
                // Launched through the shell; any failure, such as a missing file, is silently
                // ignored.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = filename,
                    UseShellExecute = true,
                });
            }
            catch
            {
            }
        }
    }
}
