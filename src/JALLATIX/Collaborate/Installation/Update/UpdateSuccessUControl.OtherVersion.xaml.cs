/*
 * Update success page that shows either the client or the model server image and raises OKEvent
 * when its button is clicked.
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
        /// Exactly one of the two images is visible after the call, and Collapsed also frees the
        /// hidden image's layout space.
        /// </summary>
        public void SetType(bool isModelServer)
        {
            if (isModelServer)
            {
                this._image_client.Visibility = Visibility.Collapsed;
                this._image_server.Visibility = Visibility.Visible;
            }
            else
            {
                this._image_client.Visibility = Visibility.Visible;
                this._image_server.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A no-op when there are no subscribers.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.OKEvent != null)
            {
                this.OKEvent();
            }
        }
    }
}
