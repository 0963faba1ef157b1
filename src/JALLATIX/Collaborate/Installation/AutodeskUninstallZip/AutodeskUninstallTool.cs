/*
 * Unpacks a zipped uninstall utility that is embedded in the assembly, then launches it. The
 * single shared instance fixes the executable's path when it is constructed: UninstallTool.exe in
 * an R1 folder under Constant.Instance.UnInstallUpdateExePath. StartAutodeskUninstallTool extracts
 * the archive only when that file is missing, then starts it. Extraction runs on the thread pool:
 * the resource is copied to a uniquely named temporary zip, unpacked into the R1 folder, and the
 * temporary file is deleted. Errors are logged and shown in a message box.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace JALLATIX.Collaborate.Installation.AutodeskUninstallZip
{
    class AutodeskUninstallTool
    {
        public static readonly AutodeskUninstallTool Instance = new AutodeskUninstallTool();

        private const string ZIP = @"JALLATIX.Collaborate.Installation.AutodeskUninstallZip.AutodeskUninstallTool.zip";
        /// <summary>
        /// Set once by the private constructor; every later existence check and the extraction
        /// target folder are derived from it.
        /// </summary>
        private readonly string _exePath = "";

        private AutodeskUninstallTool()
        {
            string parentDir = Path.Combine(Constant.Instance.UnInstallUpdateExePath, "R1");
            _exePath = Path.Combine(parentDir, "UninstallTool.exe");
        }

        public async void StartAutodeskUninstallTool()
        {
            // Extraction happens only on first use; once the executable exists, later calls launch
            // it directly.
            if (!File.Exists(_exePath))
            {
                await ExtractToDirectoryAsync();
            }

            // Checked again because a failed extraction reports only through a log entry and a
            // message box, so a file that is still missing falls through to the warning.
            if (File.Exists(_exePath))
            {
                try
                {
                    System.Diagnostics.Process.Start(_exePath);
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                    MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBox.Show("不存在 UninstallTool.exe 文件!", "警告消息", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task<bool> ExtractToDirectoryAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    // A missing resource yields null here, and the exception raised when its
                    // Length is read is handled by the catch below.
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ZIP))
                    {
                        // ExtractToDirectory throws if any file it writes already exists, so what an
                        // earlier, partial extraction left is removed first.
                        if (Directory.Exists(Path.GetDirectoryName(_exePath)))
                            Directory.Delete(Path.GetDirectoryName(_exePath), true);
                        string zip = ExtractZipStreamToTemp(stream, "AutodeskUninstallTool");
                        ZipFile.ExtractToDirectory(zip, Path.GetDirectoryName(_exePath));
                        // The temporary zip is removed once its contents have been unpacked into
                        // the target folder.
                        File.Delete(zip);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(ex);
                    MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            });
        }

        private string ExtractZipStreamToTemp(Stream stream, string fileName)
        {
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            stream.Seek(0, SeekOrigin.Begin);

            // A GUID in the name keeps repeated runs from colliding, e.g. fileName_<guid>.zip in
            // the user's temp folder.
            string temp = fileName + "_" + Guid.NewGuid().ToString() + ".zip";
            string tempFile = Path.Combine(Path.GetTempPath(), temp);

            using (FileStream fileStream = new FileStream(tempFile, FileMode.Create))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                {
                    binaryWriter.Write(buffer);
                    binaryWriter.Close();
                }
                fileStream.Close();
            }
            return tempFile;
        }
    }
}
