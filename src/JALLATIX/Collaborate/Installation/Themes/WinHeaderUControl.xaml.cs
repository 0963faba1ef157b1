/*
 * Title bar control that drags, minimizes and closes whichever Window was passed to SetMainWin.
 * SetMainWin must run before the user can drag the header or press a button, because every handler
 * dereferences _owner. Each action has a normal and a _saas button with identical handlers, and
 * EnableCloseBtn switches both close buttons together.
 */
namespace JALLATIX.Collaborate.Installation.Themes
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// WinHeaderUControl.xaml 的交互逻辑
    /// </summary>
    public partial class WinHeaderUControl : UserControl
    {
        /// <summary>
        /// 关闭事件
        /// </summary>
        public event Action CloseEvent;

        /// <summary>
        /// Assigned only through SetMainWin and null until then.
        /// </summary>
        private Window _owner;

        /// <summary>
        /// 构造函数
        /// </summary>
        public WinHeaderUControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string HeadTitle
        {
            get
            {
                return this._textBlock_title.Text;
            }
            set
            {
                this._textBlock_title.Text = value;
            }
        }

        /// <summary>
        /// 设置所属窗口
        /// </summary>
        public void SetMainWin(Window owner)
        {
            this._owner = owner;
        }

        /// <summary>
        /// 启用或禁用关闭按钮
        /// </summary>
        public void EnableCloseBtn(bool isEnabled)
        {
            this._btn_close.IsEnabled = isEnabled;
            this._btn_close_saas.IsEnabled = isEnabled;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left mouse button to be held down, which is the case inside
            // this MouseLeftButtonDown handler.
            this._owner.DragMove();
        }

        private void _btn_min_Click(object sender, RoutedEventArgs e)
        {
            this._owner.WindowState = WindowState.Minimized;
        }
        
        private void _btn_min_saas_Click(object sender, RoutedEventArgs e)
        {
            this._owner.WindowState = WindowState.Minimized;
        }

        private void _btn_close_Click(object sender, RoutedEventArgs e)
        {
            // A subscribed CloseEvent replaces the default behaviour, so the owner is not closed
            // here and the subscriber must close it if the window should go away.
            if (this.CloseEvent != null)
            {
                this.CloseEvent();
            }
            else
            {
                this._owner.Close();
            }
        }
        
        private void _btn_close_saas_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseEvent != null)
            {
                this.CloseEvent();
            }
            else
            {
                this._owner.Close();
            }
        }
    }
}
