/*
 * Failure dialog that shows a message and lets the user open the log file passed to its
 * constructor. Desc stores the message with a full stop appended, so reading Desc and assigning it
 * back adds a second one. Loaded hands this window to the header control and subscribes
 * OnHeaderClose, so the header's close buttons close this window through CloseEvent.
 */
namespace JALLATIX.Collaborate.Installation.UI
{
    using JALLATIX.Collaborate.Installation.Utils;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// RSInstallFailedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RSInstallFailedWindow : Window
    {
        private string _logPath;

        /// <summary>
        /// 构造函数
        /// </summary>
        public RSInstallFailedWindow(string logPath)
        {
            this.InitializeComponent();
            this._logPath = logPath;
        }

        private void _textBlock_log_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A null, empty or blank path shows an error box instead of starting a process.
            if (string.IsNullOrWhiteSpace(this._logPath))
            {
                WindowUtil.CustomMessageBoxWindow("无效的日志！", null);
            }
            else
            {
                ProcHelper.StartDefaultProc(this._logPath);
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        public string Desc
        {
            get
            {
                return this._textBlock.Text;
            }
            set
            {
                this._textBlock.Text = (value + "。");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this._winHeader.SetMainWin(this);
            this._winHeader.CloseEvent += this.OnHeaderClose;
        }

        private void _btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnHeaderClose()
        {
            this.Close();
        }
    }
}
