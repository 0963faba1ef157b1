/*
 * Uninstall dialog that moves through three panels: main, confirm and finish. Apply on the main
 * panel hides it and shows the confirm panel for the product. The confirm panel's UninstalledEvent
 * passes its two flags to the finish panel. Cancel on main or confirm, or finish on the finish
 * panel, closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using JALLATIX.Collaborate.Installation.Utils;
using JALLATIX.Collaborate.Installation.Yun2Revit;
using JALLATIX.Collaborate.Installation.Yun2Revit.Utils;
using JALLATIX.Collaborate.Installation.Themes;
using HWInstallProcess;
using HWInstallProcess.api;

namespace JALLATIX.Collaborate.Installation
{
    /// <summary>
    /// MainUnInstaller.xaml 的交互逻辑
    /// </summary>
    public partial class MainUnInsWindow : Window
    {
        private int _productId;

        public MainUnInsWindow(int productId)
        {
            InitializeComponent();
            _productId = productId;
            _winHeader.SetMainWin(this);
            // Both cancel events close the whole dialog, whichever step is showing.
            _uiMain.CancelEvent += this.Close;
            _uiConfirm.CancelEvent += this.Close;

            // The handlers capture the constructor's productId argument; it has the same value as
            // _productId.
            _uiMain.ApplyEvent += delegate
            {
                _uiMain.Visibility = Visibility.Collapsed;
                _uiConfirm.Visibility = Visibility.Visible;
                _uiConfirm.SetProduct(productId);
            };

            // The two flags are passed unchanged to the finish panel, which takes them with the
            // product id.
            _uiConfirm.UninstalledEvent += delegate (bool uninstallXT, bool uninstallXTServer)
            {
                _uiConfirm.Visibility = Visibility.Collapsed;
                _uiFinish.Visibility = Visibility.Visible;
                _uiFinish.SetProduct(productId, uninstallXT, uninstallXTServer);
            };

            _uiFinish.FinishEvent += delegate
            {
                this.Close();
            };
        }

        //Apply
        private void _uiMain_ApplyEvent()
        {
            // Same steps as the ApplyEvent handler in the constructor, using the stored
            // _productId.
            _uiMain.Visibility = Visibility.Collapsed;
            _uiConfirm.Visibility = Visibility.Visible;
            _uiConfirm.SetProduct(_productId);
        }

        //Confirm
        private void _uiConfirm_UninstalledEvent(bool uninstallXT, bool uninstallXTServer)
        {
            // Same steps as the UninstalledEvent handler in the constructor.
            _uiConfirm.Visibility = Visibility.Collapsed;
            _uiFinish.Visibility = Visibility.Visible;
            _uiFinish.SetProduct(_productId, uninstallXT, uninstallXTServer);
        }

    }
}
