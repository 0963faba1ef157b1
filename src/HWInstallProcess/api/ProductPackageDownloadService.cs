/*
 * Downloads product packages over HTTP, sending the key headers on every request.
 * InitDownloadService queues releases and adds up ProductSize. DownloadPackage then works on a
 * worker thread: for each queued release it looks up the file name, downloads the file in
 * buffer-sized chunks into _localDir, and offsets progress so that DownloadEvent reports a running
 * total across all packages. RemoteFileDirExist is state shared between the methods:
 * GetInstallPackageFileName sets it, and both download methods read it, so the name lookup has to
 * run before a download. UnZipFile extracts a downloaded archive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading.Tasks;
using HWInstallProcess.api.bean;

namespace HWInstallProcess.api
{
    /// <summary>
    /// 通过 HTTP 从安装包服务器下载产品安装包
    /// </summary>
    public class ProductPackageDownloadService : IProductPackageDownload
    {
        private readonly string _serverDomain;
        private readonly string _accessKeyId;
        private readonly string _aesKey;
        /// <summary>
        /// Queued releases, each paired with the branch that forms the remote directory as
        /// productId/branch.
        /// </summary>
        private readonly List<Tuple<SoftPublishVersionInfo, string>> _releases = new List<Tuple<SoftPublishVersionInfo, string>>();
        private int _bufferSize = 1024 * 10;
        private string _localDir = ".";

        public event Action<long, string> DownloadEvent;

        public ProductPackageDownloadService(string serverDomain4Install, string accessKeyId, string aesKey)
        {
            _serverDomain = serverDomain4Install.TrimEnd('/');
            _accessKeyId = accessKeyId;
            _aesKey = aesKey;
        }

        public long ProductSize { get; private set; }

        /// <summary>
        /// Starts as true, so DownloadInstallPackage is not refused before any lookup has run.
        /// </summary>
        public bool RemoteFileDirExist { get; private set; } = true;

        /// <summary>
        /// 每次调用加入一个要下载的发布版本
        /// </summary>
        public void InitDownloadService(SoftPublishVersionInfo info, string branch, int bufferSize, string localDir)
        {
            _releases.Add(Tuple.Create(info, branch));
            // The buffer size and local directory are overwritten on each call, so the values from
            // the last call apply to every queued release.
            _bufferSize = bufferSize;
            _localDir = localDir;
            // Sizes add up across queued releases; for example, 3000 and 5000 give a ProductSize
            // of 8000 bytes.
            ProductSize += info.PACKAGE_SIZE;
        }

        public Task<List<Tuple<int, SoftPublishVersionInfo, string>>> DownloadPackage()
        {
            return Task.Run(() =>
            {
                var result = new List<Tuple<int, SoftPublishVersionInfo, string>>();
                long before = 0;
                foreach (var release in _releases)
                {
                    // For productId 7 and branch "release", the remote directory is "7/release".
                    string remoteDir = release.Item1.productId + "/" + release.Item2;
                    string fileName = GetInstallPackageFileName(remoteDir);
                    // GetInstallPackageFileName has just set this flag; a 404 there ends the whole
                    // batch with an exception, and packages already downloaded stay on disk.
                    if (!RemoteFileDirExist)
                        throw new DirectoryNotFoundException("Remote directory does not exist: " + remoteDir);
                    // done is copied on each iteration, so the closure keeps this package's
                    // starting offset rather than the later value of before. For example, after a
                    // first package of 1000 bytes, 250 bytes into the second are reported as 1250.
                    long done = before;
                    Action<long, string> forward = (size, speed) => DownloadEvent?.Invoke(done + size, speed);
                    // before advances by Download's return value: the Content-Length when the
                    // server sends one, otherwise the bytes read.
                    before += Download(remoteDir, fileName, out string path, forward);
                    result.Add(Tuple.Create(release.Item1.productId, release.Item1, path));
                }
                return result;
            });
        }

        public string GetInstallPackageFileName(string remoteDir)
        {
            try
            {
                using (var client = CreateClient())
                {
                    // Backslashes become slashes and the directory is URL-escaped, so "7\release"
                    // is sent as 7%2Frelease; the trimmed response body is the file name.
                    string name = client.DownloadString($"{_serverDomain}/package?dir={Uri.EscapeDataString(remoteDir.Replace('\\', '/'))}");
                    RemoteFileDirExist = true;
                    return name.Trim();
                }
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                // Only a 404 is caught here: it records the missing directory and yields null.
                // Other web errors propagate to the caller.
                RemoteFileDirExist = false;
                return null;
            }
        }

        public long DownloadInstallPackage(string remoteDir, string fileName, out string downloadPath, out string message)
        {
            downloadPath = null;
            message = "";
            // Returns 0 with a message instead of throwing when the last lookup found no directory
            // or returned no name.
            if (!RemoteFileDirExist || fileName == null)
            {
                message = "Remote directory does not exist: " + remoteDir;
                return 0;
            }
            try
            {
                // Progress goes straight to DownloadEvent without an offset, since only one file
                // is fetched; any failure becomes the message, and the method returns 0.
                return Download(remoteDir.Replace('\\', '/'), fileName, out downloadPath, DownloadEvent);
            }
            catch (Exception e)
            {
                message = e.Message;
                return 0;
            }
        }

        /// <summary>
        /// 按缓冲区大小分块下载到本地目录，返回文件总大小
        /// </summary>
        private long Download(string remoteDir, string fileName, out string downloadPath, Action<long, string> progress)
        {
            // Creates the target directory if it is missing; File.Create below overwrites an
            // existing file with the same name.
            Directory.CreateDirectory(_localDir);
            downloadPath = Path.Combine(_localDir, fileName);
            var request = (HttpWebRequest)WebRequest.Create($"{_serverDomain}/file?dir={Uri.EscapeDataString(remoteDir)}&name={Uri.EscapeDataString(fileName)}");
            request.Headers["AccessKeyId"] = _accessKeyId;
            request.Headers["AESKey"] = _aesKey;
            using (var response = request.GetResponse())
            using (var input = response.GetResponseStream())
            using (var output = File.Create(downloadPath))
            {
                var watch = Stopwatch.StartNew();
                var buffer = new byte[_bufferSize];
                long total = 0;
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    total += read;
                    // Elapsed time is floored at 1 ms, which avoids dividing by zero on the first
                    // chunk; for example, 20480 bytes after 2 s is reported as 10.0KB/s.
                    double seconds = Math.Max(watch.Elapsed.TotalSeconds, 0.001);
                    progress?.Invoke(total, $"{total / 1024d / seconds:#0.0}KB/s");
                }
                // ContentLength is -1 when the server sends no length; in that case the bytes
                // actually read are returned.
                return response.ContentLength >= 0 ? response.ContentLength : total;
            }
        }

        /// <summary>
        /// The caller disposes the client, which carries the same key headers as Download.
        /// </summary>
        private WebClient CreateClient()
        {
            var client = new WebClient();
            client.Headers["AccessKeyId"] = _accessKeyId;
            client.Headers["AESKey"] = _aesKey;
            return client;
        }

        /// <summary>
        /// 解压到目标目录，覆盖已存在的文件
        /// </summary>
        public static void UnZipFile(string zipFile, string destDir)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Each entry path is made absolute under destDir; entries whose names end in
                    // "/" are directory entries and are only created.
                    string target = Path.GetFullPath(Path.Combine(destDir, entry.FullName));
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // Parent folders are created first, and passing true overwrites existing
                    // files.
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
