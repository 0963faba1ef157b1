/*
 * Declares SilentInstall_XTClient, which holds private state for an online flag, current and total
 * download sizes, the install directory and the zip package path, plus a static list of string
 * lists, and an empty UnInstallXtClient.
 */
namespace JALLATIX.Collaborate.Installation.SilentAction
{
    using JALLATIX.Collaborate.Installation.Controls;
    using JALLATIX.Collaborate.Installation.Core;
    using System.Collections.Generic;
    
    
    public class SilentInstall_XTClient
    {
        
        private bool OnLine { get; set; }
        
        private long CurDownloadSize { get; set; }
        
        private long PackageTotalSize { get; set; }
        
        private string InstallDirectory { get; set; }
        
        private string ZipPkgPath { get; set; }
        
        public static readonly List<List<string>> CopyFiles;
    }
    
    public class UnInstallXtClient
    {
    }
}
