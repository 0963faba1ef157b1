/*
 * Code-behind for a borderless window shown after uninstalling. It can be dragged, its close
 * button returns false from ShowDialog, and its finish button just closes it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace HWClientInstall
{
    /// <summary>
    /// UninstallSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallSuccessWindow : Window
    {
        public UninstallSuccessWindow()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which is what creates finishBtn.
            finishBtn.Foreground = Brushes.White;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Unlike Close_Click, this leaves DialogResult unset, so it also works when the window was
        /// opened with Show rather than ShowDialog.
        /// </summary>
        private void finishBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
        
    }
}
