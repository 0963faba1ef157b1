/*
 * Shows modal information boxes and license pages: a message box is attached to an owner window
 * when one is given, and a license page is built from a type by reflection and hosted in a
 * fixed-size, centered dialog.
 */
using System;
using System.Windows;

namespace JALLATIX.Collaborate.Installation.Utils
{
    public static class WindowUtil
    {
        public static void CustomMessageBoxWindow(string message, Window owner)
        {
            // A null owner uses the overload that takes no parent window.
            if (owner == null)
                MessageBox.Show(message, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            else
                MessageBox.Show(owner, message, "提示", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// 显示 Autodesk 软件许可协议
        /// </summary>
        public static void ShowAutodeskSetupWindow(Type pageType)
        {
            ShowPage(pageType, "Autodesk 软件许可协议");
        }

        /// <summary>
        /// 显示本公司软件许可协议
        /// </summary>
        public static void ShowQuavoRaSetupWindow(Type pageType)
        {
            ShowPage(pageType, "软件许可协议");
        }

        private static void ShowPage(Type pageType, string title)
        {
            // pageType needs a public parameterless constructor, or Activator.CreateInstance
            // throws.
            var window = new Window
            {
                Title = title,
                Width = 640,
                Height = 480,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = Activator.CreateInstance(pageType)
            };
            // ShowDialog blocks the caller until the page window is closed.
            window.ShowDialog();
        }
    }
}
