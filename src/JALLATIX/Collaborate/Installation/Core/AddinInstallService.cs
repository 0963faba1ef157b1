/*
 * Installs a zip package into the plugins folder under ConstResource.AddinPath(installDir), then
 * runs a permission step on that folder. Install makes sure a Doc folder exists and asks the user
 * before clearing the existing plugins folder through ProcessRunningHelper.ClearDir. It then
 * extracts the archive on a worker thread with ExtractToDirectoryAsync and calls
 * AddSecurityControl2Folder, which runs file_check/filecheck.exe from inside that folder through
 * PowerShellHelper. Extraction starts only after the clear succeeds, and the permission step runs
 * only after every entry was extracted. Each failure is shown in a message box and reported as
 * false.
 */
using JALLATIX.Collaborate.Installation.Controls;
using JALLATIX.Collaborate.Installation.Utils;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows;

namespace JALLATIX.Collaborate.Installation.Core
{
    /// <summary>
    /// 主服务安装的按钮的服务类
    /// </summary>
    /// <time>2019-9-4 15:01:49</time>
    public class AddinInstallService
    {
        /// <summary>
        /// 解压zip包到相应目录
        /// </summary>
        /// <time>2019-1-6 17:01:14</time>
        /// <param name="installDir">安装目录</param>
        /// <param name="xtZip">传入的包</param>
        /// <returns></returns>
        public async Task<bool> Install(string installDir, string xtZip)
        {
            try
            {
                var _docPath = installDir;
                // 创建AddinInstallService() 操作文档的存放Txt
                DirectoryInfo di = new DirectoryInfo(_docPath + @"\Doc");
                if (!di.Exists)
                {
                    di.Create();
                }

                // 安装协同服务
                var _addinPath = ConstResource.AddinPath(installDir) + @"\plugins";
                // A missing plugins folder ends the install here, so the folder must already exist
                // before Install is called.
                if (Directory.Exists(_addinPath))
                {
                    //对目录先清空
                    var _waitClear = MessageBox.Show("是否在协同服务的“Addin”路径(" + _addinPath + ")下清除掉已存在文件再安装新的包?", "", MessageBoxButton.OKCancel);
                    // Failed extraction, a failed clear or an exception returns false; Cancel
                    // reaches return true.
                    if (_waitClear == MessageBoxResult.OK)
                    {
                        // ClearDir reports its result as a pair: Item1 tells whether the folder
                        // was emptied, and Item2 carries the exception whose message is shown
                        // below on failure.
                        var _clearTask = ProcessRunningHelper.ClearDir(_addinPath);
                        bool _isClear = _clearTask.Item1;
                        Exception _exception = _clearTask.Item2;
                        if (_isClear)
                        {
                            //解压包
                            var _isSuccess = await this.ExtractToDirectoryAsync(xtZip, ConstResource.AddinPath(installDir));
                            if (!_isSuccess)
                            {
                                MessageBox.Show("协同模型的服务安装包解压异常。");
                                return false;
                            }

                            #region 服务权限控制
                            // The executable it launches is looked up inside this folder, so it
                            // runs only after a complete extraction; its outcome is not checked,
                            // and Install still returns true afterwards.
                            AddSecurityControl2Folder(_addinPath);
                            #endregion

                        }
                        else
                        {
                            MessageBox.Show("协同服务Addin路径下清除掉已存在的文件异常，（请关闭可能在占用该路径下文件的进程，比如Revit，Windows服务，客户端等相关程序）。具体：" + _exception.Message);
                            return false;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("自动安装协同模型安装路径无效：" + _addinPath);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("安装HW.Collaborate.Installation.exe 异常，具体：" + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// 以目录下 file_check/filecheck.exe 对目录进行权限处理
        /// </summary>
        /// <time>2019-1-6 18:55:50</time>
        /// <param name="dirPath"></param>
        private static void AddSecurityControl2Folder(string dirPath)
        {
            DataGridConstResource.GetCommonPublishApi().WriteLogAsync(DataGridConstResource.Addkey_APP, "AddSecurityControl2Folder Enter，目录：" + dirPath);
            // Example: dirPath C:/A B/plugins gives "'C:\A B\plugins\file_check\filecheck.exe'
            // 'C:\A B\plugins' -Force" once the slashes are replaced; the quotes keep each path whole.
            var strPS1 = "'" + dirPath + "/file_check/filecheck.exe' '" + dirPath + "' -Force";
            var _command = strPS1.Replace("/", "\\");
            DataGridConstResource.GetCommonPublishApi().WriteLogAsync(DataGridConstResource.Addkey_APP, "AddSecurityControl2Folder Write _command：" + _command);
            PowerShellHelper.Execute4SyncIgnoreCmdOutput("filecheck.exe", new string[] { "" }, _command);
            DataGridConstResource.GetCommonPublishApi().WriteLogAsync(DataGridConstResource.Addkey_APP, "AddSecurityControl2Folder Write End：" + _command);
        }

        /// <summary>
        /// 全部解压覆盖
        /// </summary>
        /// <param name="zipSource">源文件夹</param>
        /// <param name="dest">目的文件夹</param>
        /// <returns></returns>
        private async Task<bool> ExtractToDirectoryAsync(string zipSource, string dest)
        {
            // Task.Run keeps the blocking archive reads and file writes off the calling thread,
            // the thread Install also uses for its message boxes.
            return await Task.Run(() =>
            {
                int skippedFileCount = 0;
                var _dest = dest + "\\plugins";
                var info = new DirectoryInfo(_dest);
                if (!info.Exists)
                    info.Create();
                // The full root gets a trailing backslash so that the prefix test below can't
                // accept a sibling folder: with root C:\x\plugins\, an entry ../plugins2/a.dll
                // resolves to C:\x\plugins2\a.dll and fails the test, whereas C:\x\plugins without
                // the backslash would match it.
                var _destRoot = Path.GetFullPath(_dest);
                if (!_destRoot.EndsWith("\\"))
                    _destRoot += "\\";
                using (var archive = ZipFile.Open(zipSource, ZipArchiveMode.Read))
                {
                    foreach (var entry in archive.Entries)
                    {
                        try
                        {
                            // Entries for which IsDirectory is true are passed over and not
                            // counted; the folders a file needs are created just before it is
                            // written.
                            if (!entry.IsDirectory())
                            {
                                // Zip names use forward slashes, which are turned into backslashes
                                // here. GetFullPath then resolves any .. segments, so the real
                                // destination can be compared with the root, ignoring case as
                                // Windows paths do.
                                var _target = Path.GetFullPath(_dest + "\\" + entry.FullName.Replace(@"/", @"\"));
                                if (!_target.StartsWith(_destRoot, StringComparison.OrdinalIgnoreCase))
                                {
                                    throw new IOException("压缩包条目路径超出解压目录：" + entry.FullName);
                                }
                                FileInfo fileinfo = new FileInfo(_target);
                                if (!fileinfo.Directory.Exists)
                                {
                                    fileinfo.Directory.Create();
                                }
                                // Passing true overwrites a file already at that path instead of
                                // failing the entry.
                                entry.ExtractToFile(_target, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing entry, including one outside the root, is logged and
                            // counted, and extraction continues with the next entry.
                            DataGridConstResource.GetCommonPublishApi().WriteLogAsync(DataGridConstResource.Addkey_APP, "JALLATIX.Install.exe 跳过文件：" + _dest + "\\" + entry.FullName.Replace(@"/", @"\") + "。原因：" + ex.Message);
                            skippedFileCount++;
                        }
                    }
                }
                // Returns true only when no entry was skipped.
                return skippedFileCount == 0;
            });
        }
    }
}
