/*
 * Information window for one server version, with two help links and an OK button. The constructor
 * puts the version into the first label and picks the second label by version: 2022 gets the
 * shorter text, and any other value gets the text ending in Server (e.g. 2021). Both links open
 * setup windows showing TipMdPage.
 */
namespace JALLATIX.Collaborate.Installation.UI
{
    using JALLATIX.Collaborate.Installation.Themes;
    using JALLATIX.Collaborate.Installation.Utils;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// TipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TipWindow : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public TipWindow(int revitVersion)
        {
            this.InitializeComponent();
            this._rvtServer1.Text = string.Format("Revit Server {0}", revitVersion.ToString());
            switch (revitVersion)
            {
                case 2022:
                    this._rvtServer2.Text = "Collaboration for Revit";
                    break;
                default:
                    this._rvtServer2.Text = "Collaboration for Revit Server";
                    break;
            }
        }

        private void _textBlock_help_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WindowUtil.ShowAutodeskSetupWindow(typeof(TipMdPage));
        }

        private void _textBlock_unprocess_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WindowUtil.ShowQuavoRaSetupWindow(typeof(TipMdPage));
        }

        private void _btn_ok_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
