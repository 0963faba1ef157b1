/*
 * Final success screen: its button calls CommonUtils to end installer-related processes, starts
 * whichever of the client and model server executables exist at their recorded paths, then exits
 * the installer.
 */
using JALLATIX.Collaborate.Installation.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace JALLATIX.Collaborate.Installation.UI
{
    public partial class FinishUControl : UserControl
    {
        public FinishUControl()
        {
            InitializeComponent();
        }

        private void _btn_experience_Click(object sender, RoutedEventArgs e)
        {
            CommonUtils.KillRevitInstallPro();
            if (File.Exists(InstallInfo.Instance.XTClientExePath))
            {
                new Process() { StartInfo = { FileName = InstallInfo.Instance.XTClientExePath } }.Start();
            }
            if (File.Exists(InstallInfo.Instance.XTModelServerExePath))
            {
                new Process() { StartInfo = { FileName = InstallInfo.Instance.XTModelServerExePath } }.Start();
            }
            // Short pause before Environment.Exit ends the installer with code 0.
            Thread.Sleep(10);
            Environment.Exit(0);
        }
    }
}
