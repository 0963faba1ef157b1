/*
 * Runs the installer's non-WPF logic in one process against a private temp tree and the shared
 * package server fixture. The static constructor sets ALLUSERSPROFILE to that tree before the
 * class's first test. Start passes an argument list to Program's private ProcessMainAction through
 * reflection and returns InstallApp.GetInstance(), so each check reads the state left by the
 * latest Start. Config values that one test sets stay set for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using JALLATIX.Collaborate.Installation;
using JALLATIX.Collaborate.Installation.Utils;
using JALLATIX.Collaborate.Installation.Yun2Revit;
using Xunit;

/// <summary>
/// The installer's logic that needs no WPF. One class, so the shared InstallApp and Constant
/// state is never touched by two tests at once.
/// </summary>
public class InstallerTests : IClassFixture<PackageServerFixture>
{
    private static readonly string Temp = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
    private readonly PackageServerFixture _server;

    /// <summary>
    /// The Start Menu\Programs folder is also created under that tree, so it exists before the
    /// first test.
    /// </summary>
    static InstallerTests()
    {
        Environment.SetEnvironmentVariable("ALLUSERSPROFILE", Temp);
        Directory.CreateDirectory(Path.Combine(Temp, "Microsoft", "Windows", "Start Menu", "Programs"));
    }

    public InstallerTests(PackageServerFixture server)
    {
        _server = server;
    }

    private static InstallApp Start(params string[] args)
    {
        typeof(Program).GetMethod("ProcessMainAction", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { args, (Action)(() => { }) });
        return InstallApp.GetInstance();
    }

    private static string Dir(string name)
    {
        string dir = Path.Combine(Temp, name);
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void CommandLinesGiveModeProductFolderAndFlags()
    {
        // The quotes around curDir are stripped, so it reads /opt/app; -type=update sets IsUpdate
        // while the mode stays INSTALL.
        var app = Start("-type=update", "-curDir=\"/opt/app\"", "-productId=12", "-userId=u1", "-domainName=d1");
        var info = app.GetCommandLineArgsInfo();
        Assert.True(info.IsUpdate);
        Assert.Equal(12, info.Product);
        Assert.Equal("/opt/app", info.curDir);
        Assert.Equal("d1", info.domainName);
        Assert.Equal(InstallMode.INSTALL, app.GetMode());

        // Argument order is free, and the bare -uninstall switch selects UNINSTALL; IsUpdate reads
        // false again, so it is not carried over from the previous Start.
        app = Start("-productId=11", "-curDir=/opt/x", "-uninstall");
        Assert.Equal(InstallMode.UNINSTALL, app.GetMode());
        Assert.Equal(11, app.GetCommandLineArgsInfo().Product);
        Assert.Equal("/opt/x", app.GetCommandLineArgsInfo().curDir);
        Assert.False(app.GetCommandLineArgsInfo().IsUpdate);

        // Under -setup=true, OnLine is false and productId reads 0 even though -productId=12 was
        // given; InstallPath is the directory of the assembly that holds Program.
        app = Start("-setup=true", "-userId=bob", "-ServerDomain=http://127.0.0.1:1", "-productId=12");
        Assert.False(app.OnLine);
        Assert.Equal("bob", app.UserId);
        Assert.Equal("http://127.0.0.1:1", app.ServerDomain);
        Assert.Equal(0, app.GetCommandLineArgsInfo().productId);
        Assert.Equal(Path.GetDirectoryName(typeof(Program).Assembly.Location), app.InstallPath);

        Assert.Contains("-getversion", Start("-getversion").GetSetUpArgs());
        Assert.False(app.CheckConditional_Install());
        Assert.False(app.CheckConditional_UnInstall());
    }

    [Fact]
    public void UninstallShortcutCarriesArgumentsTheStartUnderstands()
    {
        string productDir = Dir("product");
        File.WriteAllText(Path.Combine(productDir, "JALLATIX.Collaborate.Installation.exe"), "exe");
        CommonUtils.CreateUninstallLnk(productDir, 12, "uninstall.lnk", false);
        // The shortcut writer used here saves Name=value lines, so the Arguments line can be read
        // back as text.
        string arguments = File.ReadAllLines(Path.Combine(productDir, "uninstall.lnk")).Single(l => l.StartsWith("Arguments=")).Substring("Arguments=".Length);
        // Feeding the space-split arguments back to Start checks the round trip: the installer
        // must reopen in UNINSTALL mode for product 12 in productDir.
        var app = Start(arguments.Split(' '));
        Assert.Equal(InstallMode.UNINSTALL, app.GetMode());
        Assert.Equal(12, app.GetCommandLineArgsInfo().Product);
        Assert.Equal(productDir, app.GetCommandLineArgsInfo().curDir);
    }

    [Fact]
    public void InstallRecordsKeepFoldersThatCannotBeDeleted()
    {
        string old = Dir("old"), previous = Dir("previous"), current = Dir("current");
        string record = Path.Combine(Constant.Instance.InstallConfigPath, "records.xml");
        CommonUtils.HandleInstallXml("first.xml", current);
        Assert.Equal(current, InstallConfig.Load(Path.Combine(Constant.Instance.InstallConfigPath, "first.xml")).InstallDirectory);
        // Seeds the record: previous is the recorded install folder, and the old list holds old,
        // the root '/' and current.
        new InstallConfig { InstallDirectory = previous, InstallTime = DateTime.Now, OldInstallDir = new List<string> { old, "/", current } }.Save(record);

        // Installing to current again deletes previous and old, drops current from the old list
        // because it is now the install folder, and keeps only '/', which cannot be deleted.
        CommonUtils.HandleInstallXml("records.xml", current);
        var config = InstallConfig.Load(record);
        Assert.Equal(current, config.InstallDirectory);
        Assert.Equal(new[] { "/" }, config.OldInstallDir);
        Assert.False(Directory.Exists(old));
        Assert.False(Directory.Exists(previous));
        Assert.True(Directory.Exists(current));

        // Without a folder argument the record is cleared: InstallDirectory is empty, InstallTime
        // is MinValue, current is deleted, and '/' stays listed.
        CommonUtils.HandleInstallXml("records.xml");
        config = InstallConfig.Load(record);
        Assert.Equal("", config.InstallDirectory);
        Assert.Equal(DateTime.MinValue, config.InstallTime);
        Assert.Equal(new[] { "/" }, config.OldInstallDir);
        Assert.False(Directory.Exists(current));
        Assert.Null(InstallConfig.Load(Path.Combine(Temp, "missing.xml")));
    }

    /// <summary>Posts nothing back, as a UI thread that waits on the call cannot run what is posted to it.</summary>
    private sealed class BlockedThreadContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) { }
    }

    [Fact]
    public void DownloadServiceIsMadeOnAThreadThatWaitsForIt()
    {
        // This is the only release under Constant.XTProductID, so ProductSize must match this zip.
        string zip = _server.AddRelease(Constant.XTProductID, "2.1.100", "client.zip", new Dictionary<string, string> { { "readme.txt", "version=100" } });
        HWInstallProcess.IProductPackageDownload service = null;
        // The thread imitates a UI thread that blocks on GetService: if the factory resumed
        // through the captured context, the posted continuation would be dropped and Join would
        // time out after 30 seconds.
        var thread = new Thread(() =>
        {
            SynchronizationContext.SetSynchronizationContext(new BlockedThreadContext());
            service = JALLATIX.Collaborate.Installation.Core.XTPackageDownloadServerFactory.Instance.GetService("", _server.Domain);
        }) { IsBackground = true };
        thread.Start();
        Assert.True(thread.Join(TimeSpan.FromSeconds(30)));
        Assert.Equal(new FileInfo(zip).Length, service.ProductSize);
    }

    [Fact]
    public void LibrariesAreResolvedFromTheInstallersOwnResources()
    {
        Assembly library = Program.CurrentDomain_AssemblyResolve(null, new ResolveEventArgs("HWInstallProcess, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"));
        Assert.Equal("HWInstallProcess", library.GetName().Name);
        // An empty Location means the assembly did not come from a file on disk, as with an
        // assembly loaded from a byte array.
        Assert.Equal("", library.Location);
        Assert.NotNull(library.GetType("HWInstallProcess.Revit.Revit"));
    }

    [Fact]
    public void SignInIsAcceptedOnlyForAKnownUserAndToken()
    {
        // The fixture's server accepts this alice pair, so /login answers 200; a different token
        // gets 403, and CheckUserAndToken returns false.
        var app = Start("-userId=alice", "-token=secret", "-ServerDomain=" + _server.Domain);
        Assert.True(app.CheckUserAndToken());
        app = Start("-userId=alice", "-token=wrong", "-ServerDomain=" + _server.Domain);
        Assert.False(app.CheckUserAndToken());
    }

    [Fact]
    public void ProjectDataIsFoundAndChecked()
    {
        Config.teamSpaceDir = Dir("teamspace");
        Config.UserDomainName = "u1";
        Assert.False(CheckProjectData.Run());

        // The release config names ProjectData.json, which GetProjectDataPath resolves beside that
        // config file.
        string release = Dir(Path.Combine("teamspace", "u1", "RevitRelease", "r1", "cfg"));
        File.WriteAllText(Path.Combine(release, "RevitSyncCloudConfig.json"), "{\"file\":\"ProjectData.json\"}");
        Assert.Equal(Path.Combine(release, "ProjectData.json"), CopyJSON.GetProjectDataPath());
        File.WriteAllText(Path.Combine(release, "ProjectData.json"), "{ broken");
        // The path resolves, but the file is not valid JSON, so Run still fails.
        Assert.False(CheckProjectData.Run());

        string shared = Dir(Path.Combine("teamspace", "SharedApplications"));
        File.WriteAllText(Path.Combine(shared, "ProjectData.json"), "{\"projects\":[]}");
        // A ProjectData.json in SharedApplications is preferred over the release copy, and its
        // valid JSON lets Run pass.
        Assert.Equal(Path.Combine(shared, "ProjectData.json"), CopyJSON.GetProjectDataPath());
        Assert.True(CheckProjectData.Run());
    }
}
