/*
 * Update success page: SetType picks which product image is shown, and the button forwards to
 * OKEvent for the host to handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.Update
{
    /// <summary>
    /// UpdateSuccessUControl.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateSuccessUControl : UserControl
    {
        public event Action OKEvent;

        public UpdateSuccessUControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// true shows the model server image and false the client image. The other one is Collapsed
        /// and takes no space, so calling again simply switches them.
        /// </summary>
        public void SetType(bool isModelServer)
        {
            if (isModelServer)
            {
                _image_client.Visibility = Visibility.Collapsed;
                _image_server.Visibility = Visibility.Visible;
            }
            else
            {
                _image_client.Visibility = Visibility.Visible;
                _image_server.Visibility = Visibility.Collapsed;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (OKEvent != null)
            {
                OKEvent.Invoke();
            }
        }
    }
}
