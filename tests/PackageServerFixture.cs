/*
 * Starts a package server on a loopback port over a fresh temporary folder, lets tests lay out
 * release archives under that folder, and on dispose stops the server and then deletes the folder
 * with everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;

/// <summary>Test helper: the package server stand-in on a free loopback port, over a folder the tests fill.</summary>
public sealed class PackageServerFixture : IDisposable
{
    /// <summary>
    /// Unique per fixture, so fixtures running side by side never share a folder.
    /// </summary>
    public readonly string Root = Path.Combine(Path.GetTempPath(), "pkgsrv-" + Guid.NewGuid().ToString("N"));
    public readonly string Domain;
    private readonly PackageServer.PackageServer _server;

    public PackageServerFixture()
    {
        // Port 0 lets the OS pick a free port, and the listener is stopped right after reading it
        // so the server can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Directory.CreateDirectory(Root);
        Domain = "http://127.0.0.1:" + port;
        _server = new PackageServer.PackageServer(Root, port, new Dictionary<string, string> { { "alice", "secret" } });
        _server.Start();
    }

    /// <summary>Lays out a release: product/release/name.zip holding the given files.</summary>
    public string AddRelease(int productId, string release, string name, IDictionary<string, string> files)
    {
        // For example, product 7, release "1.0" and name "app.zip" give Root/7/1.0/app.zip.
        string dir = Path.Combine(Root, productId.ToString(), release);
        Directory.CreateDirectory(dir);
        string zip = Path.Combine(dir, name);
        // Create mode allows only one open entry at a time, so each writer is disposed before the
        // next entry is made; an existing file of the same name makes the open throw.
        using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            foreach (var file in files)
                using (var writer = new StreamWriter(archive.CreateEntry(file.Key).Open()))
                    writer.Write(file.Value);
        return zip;
    }

    public void Dispose()
    {
        _server.Stop();
        Directory.Delete(Root, true);
    }
}
