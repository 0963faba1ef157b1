/*
 * Finish page of the uninstall flow. SetProduct removes the chosen products, the finish button
 * raises FinishEvent, and clicking an image opens the address stored in its Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using JALLATIX.Collaborate.Installation.Utils;
using Microsoft.Win32;

namespace JALLATIX.Collaborate.Installation.UnInstallation
{
    public partial class FinishUControl : UserControl
    {
        public event Action FinishEvent;

        public FinishUControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 卸载所选产品：安装记录中的目录、插件清单、快捷方式与开机启动项
        /// </summary>
        public void SetProduct(int productId, bool uninstallXT, bool uninstallXTServer)
        {
            HWLog.UnInstall($"Uninstall product {productId}: client {uninstallXT}, model server {uninstallXTServer}");
            if (uninstallXT)
            {
                CommonUtils.HandleInstallXml(Constant.XTProductInstallConfig);
                CommonUtils.ClearAddin();
                DeleteShortCut("协同大师.lnk");
                // File.Delete does nothing when the file is already gone, so a missing shortcut is
                // not an error.
                File.Delete(Path.Combine(CommonUtils.GetStartMenuDir(), "卸载.lnk"));
                using (RegistryKey run = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432node\Microsoft\Windows\Currentversion\Run", true))
                {
                    // run is null when the key cannot be opened. The value is deleted only if
                    // present, because DeleteValue with one argument throws for a missing name.
                    if (run?.GetValue("HWTeamworkMaster") != null)
                        run.DeleteValue("HWTeamworkMaster");
                }
            }
            if (uninstallXTServer)
            {
                CommonUtils.HandleInstallXml(Constant.XTModelServerProductInstallConfig);
                DeleteShortCut("协同大师模型服务端.lnk");
            }
        }

        private static void DeleteShortCut(string lnkFileName)
        {
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), lnkFileName));
            File.Delete(Path.Combine(CommonUtils.GetStartMenuDir(), lnkFileName));
        }

        private void _btn_finish_Click(object sender, RoutedEventArgs e)
        {
            FinishEvent?.Invoke();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Each clickable image carries its target address in Tag; a source that is not an
                // Image ends in the catch, which shows the error.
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
