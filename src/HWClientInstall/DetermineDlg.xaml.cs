/*
 * Code-behind for a borderless confirmation dialog. The OK control returns true from ShowDialog,
 * and the cancel and close controls return false. The window can be dragged by a mouse-down
 * element and minimized.
 */
using System.Windows;
using System.Windows.Input;

namespace HWClientInstall
{
    /// <summary>
    /// DetermineDlg.xaml 的交互逻辑
    /// </summary>
    public partial class DetermineDlg : Window
    {
        public DetermineDlg()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)  // 窗口关闭按钮
        {
            DialogResult = false;
            Close();

        }

        /// <summary>
        /// DragMove throws unless the left button is down, so the button state is checked first.
        /// </summary>
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) // 窗口拖动
        {
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
            base.OnMouseLeftButtonDown(e);
        }

        private void Btn_Cancel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Runs on button release rather than click; setting DialogResult only works when the
        /// window was opened with ShowDialog.
        /// </summary>
        private void Btn_OK_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
