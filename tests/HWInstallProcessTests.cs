/*
 * Tests the HWInstallProcess download client against the package server fixture that the whole
 * class shares. Each test uses its own product id, 11 or 12, so the shared server never mixes
 * their releases. The first test lists releases, downloads, unzips and reads the version back, and
 * the second covers a remote folder that exists and one that does not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HWInstallProcess;
using HWInstallProcess.api;
using Xunit;

public class HWInstallProcessTests : IClassFixture<PackageServerFixture>
{
    private readonly PackageServerFixture _server;

    public HWInstallProcessTests(PackageServerFixture server)
    {
        _server = server;
    }

    /// <summary>
    /// Each call makes a new, randomly named folder under the system temp path, so no test reads
    /// another's files.
    /// </summary>
    private static string TempDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void NewestReleaseIsListedDownloadedWithProgressAndUnzipped()
    {
        _server.AddRelease(11, "1.0.9", "old.zip", new Dictionary<string, string> { { "app/readme.txt", "version=9" } });
        string zip = _server.AddRelease(11, "1.0.10", "client.zip", new Dictionary<string, string> { { "app/readme.txt", "version=5" } });
        // The server lists folders in ordinal order, 1.0.10 before 1.0.9, and the client must
        // reduce them to the single 1.0.10 entry.
        var releases = new DefaultApi(_server.Domain).GetReleaseVersionsInfoAsync(11).Result;
        var release = Assert.Single(releases);
        Assert.Equal(11, release.Item1);
        Assert.Equal("1.0.10", release.Item2.version);
        Assert.Equal("1.0.10", release.Item3);
        // PACKAGE_SIZE is the byte length of the first file in that release folder, here the zip.
        Assert.Equal(new FileInfo(zip).Length, release.Item2.PACKAGE_SIZE);

        string local = TempDir();
        IProductPackageDownload service = new ProductPackageDownloadService(_server.Domain, "id", "key");
        var progress = new List<long>();
        // Records the size of each progress report; the checks below require more than one report
        // and a final value equal to ProductSize.
        service.DownloadEvent += (size, speed) => progress.Add(size);
        service.InitDownloadService(release.Item2, release.Item3, 16, local);
        Assert.Equal(release.Item2.PACKAGE_SIZE, service.ProductSize);
        var downloaded = Assert.Single(service.DownloadPackage().Result);
        Assert.Equal(Path.Combine(local, "client.zip"), downloaded.Item3);
        Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(downloaded.Item3));
        Assert.True(progress.Count > 1);
        Assert.Equal(service.ProductSize, progress.Last());

        string dest = TempDir();
        Directory.CreateDirectory(Path.Combine(dest, "app"));
        // An older readme.txt already sits where the zip unpacks, so reading 5 afterwards proves
        // that UnZipFile overwrites existing files.
        File.WriteAllText(Path.Combine(dest, "app", "readme.txt"), "version=4");
        ProductPackageDownloadService.UnZipFile(downloaded.Item3, dest);
        var revit = new HWInstallProcess.Revit.Revit(Path.Combine(dest, "app"));
        Assert.True(revit.DetectVersion(out string version));
        Assert.Equal("5", version);
        Assert.Equal("5", revit.CheckInstalled());
        // dest holds only the app subfolder and no readme.txt of its own, so CheckInstalled gives
        // null.
        Assert.Null(new HWInstallProcess.Revit.Revit(dest).CheckInstalled());
    }

    [Fact]
    public void UpdateDownloadReportsAMissingRemoteFolder()
    {
        _server.AddRelease(12, "7", "server.zip", new Dictionary<string, string> { { "a.txt", "a" } });
        IProductPackageDownload service = new ProductPackageDownloadService(_server.Domain, "id", "key");
        service.InitDownloadService(new HWInstallProcess.api.bean.SoftPublishVersionInfo(), "7", 1024, TempDir());
        // Folders are written as product\version; the server maps backslashes to slashes, so 12\7
        // resolves to folder 12/7.
        string name = service.GetInstallPackageFileName(@"12\7");
        Assert.Equal("server.zip", name);
        Assert.True(service.DownloadInstallPackage(@"12\7", name, out string path, out _) > 0);
        Assert.True(File.Exists(path));

        // Folder 12\8 is absent: the name is null, RemoteFileDirExist reads false, and the
        // download returns 0 with a null path and a message.
        Assert.Null(service.GetInstallPackageFileName(@"12\8"));
        Assert.False(service.RemoteFileDirExist);
        Assert.Equal(0, service.DownloadInstallPackage(@"12\8", null, out path, out string message));
        Assert.Null(path);
        Assert.NotEmpty(message);
        Assert.Empty(new DefaultApi(_server.Domain).GetReleaseVersionsInfoAsync(99).Result);
    }
}
