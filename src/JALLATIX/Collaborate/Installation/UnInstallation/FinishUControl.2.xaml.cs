using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace JALLATIX.Collaborate.Installation.UnInstallation
{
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
                // The URL comes from the Tag of the clicked Image. Any other source or a missing
                // Tag ends in the error message.
                string url = (e.Source as Image).Tag as string;
                Process.Start(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
