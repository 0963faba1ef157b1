/*
 * Moves the contents of the install folder's "Applications.v2" subfolder into the team-space
 * directory, and locates ProjectData.json. CopyUserData first creates the public directory chain
 * from the root down. It then copies each subdirectory and each top-level file to
 * Config.teamSpaceDir and deletes the source, so "Applications.v2" ends up empty.
 * GetProjectDataPath checks the shared applications folder first, then scans the user's Revit
 * release subfolders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALLATIX.Collaborate.Installation.Utils;
using JALLATIX.Collaborate.Installation.Yun2Revit;
using JALLATIX.Collaborate.Installation.Yun2Revit.Utils;
using HWInstallProcess.Revit;

namespace JALLATIX.Collaborate.Installation
{
    public class CopyJSON
    {
        public static void CopyUserData(string curDir)
        {
            IOUtils.CheckDirWithCreate(@"C:\Users\Public\hwidentity\");
            IOUtils.CheckDirWithCreate(@"C:\Users\Public\hwidentity\707389555\");
            IOUtils.CheckDirWithCreate(@"C:\Users\Public\hwidentity\707389555\JALRILIN");
            IOUtils.CheckDirWithCreate(@"C:\Users\Public\hwidentity\707389555\JALRILIN\TeamSpace");

            // If this folder is missing, DirectoryInfo.GetDirectories throws
            // DirectoryNotFoundException and nothing is copied.
            string fileDir = Path.Combine(curDir, "Applications.v2");

            //复制文件到相应目录
            var copyPaths = new DirectoryInfo(fileDir).GetDirectories();
            // Each source folder is deleted only after its copy returns; an exception in either
            // step stops the loop and leaves the remaining folders in place.
            foreach (var path in copyPaths)
            {
                IOUtils.CopyDirectory(path.FullName, Path.Combine(Config.teamSpaceDir, path.Name));
                //删除原内容
                Directory.Delete(path.FullName, true);

            }
            //复制文件到相应目录
            var copyPathsFile = new DirectoryInfo(fileDir).GetFiles();

            foreach (var file in copyPathsFile)
            {
                // Overwrite is true, so a file of the same name already in the team space is
                // replaced.
                file.CopyTo(Path.Combine(Config.teamSpaceDir, file.Name), true);
                //删除原内容
                File.Delete(file.FullName);
            }
        }

        /// <summary>
        /// 获取ProjectData.json的文件目录
        /// </summary>
        /// <returns></returns>
        public static string GetProjectDataPath()
        {
            string defaultFile = Path.Combine(Config.SharedApplicationsDir, "ProjectData.json");

            if (File.Exists(defaultFile))
            {
                return defaultFile;
            }

            DirectoryInfo di = new DirectoryInfo(Config.UserRevitReleaseDir);
            if (di.Exists)
            {
                string projectDataFileName = "ProjectData.json";
                string syncConfigFileName = "RevitSyncCloudConfig.json";
                // In each subfolder a top-level ProjectData.json wins. Otherwise, any
                // RevitSyncCloudConfig.json in that subtree whose text mentions "ProjectData.json"
                // yields that file's folder plus ProjectData.json, without checking that the file
                // exists there.
                foreach (DirectoryInfo item in di.GetDirectories())
                {
                    FileInfo[] fis = item.GetFiles(projectDataFileName, SearchOption.TopDirectoryOnly);
                    if (fis.Length > 0)
                    {
                        return fis[0].FullName;
                    }

                    fis = item.GetFiles(syncConfigFileName, SearchOption.AllDirectories);
                    if (fis.Length > 0)
                    {
                        foreach (FileInfo info in fis)
                        {
                            string text = File.ReadAllText(info.FullName);
                            if (text.IndexOf("ProjectData.json") > -1)
                            {
                                return Path.Combine(info.DirectoryName, "ProjectData.json");
                            }
                        }
                    }
                }
            }

            // Returned although it was found not to exist, so callers must check File.Exists
            // themselves.
            return defaultFile;
        }
    }
}
