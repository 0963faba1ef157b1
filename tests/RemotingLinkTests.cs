/*
 * Hosts the two remoting singletons in the test process over TCP on the loopback address. It then
 * checks message passing through proxies and an IPC sender, the installer's embedded resources,
 * and the XML serializer's round trip and rejections. The static Host field runs the registration
 * once, and each remoting test touches it before talking to the server, since registering the
 * channel a second time would throw.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using JALLATIX.Collaborate.Installation.Utils;
using HWClientInstall.Enterprise;
using Xunit;

public class RemotingLinkTests
{
    private static readonly object Host = Publish();

    private static object Publish()
    {
        var props = new Hashtable { { "port", InterProtol.ServerPort }, { "bindTo", "127.0.0.1" } };
        ChannelServices.RegisterChannel(new TcpChannel(props, null, null), false);
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(FromCommunicationRemotingData), InterProtol.ServerUri, WellKnownObjectMode.Singleton);
        RemotingConfiguration.RegisterWellKnownServiceType(typeof(ToCommunicationRemotingData), InterProtol.ServerUri + "To", WellKnownObjectMode.Singleton);
        return new object();
    }

    private static T Proxy<T>(string uri)
    {
        // Reading Host forces the static initializer, so the channel is registered before the
        // proxy is used.
        GC.KeepAlive(Host);
        return (T)Activator.GetObject(typeof(T), "tcp://127.0.0.1:" + InterProtol.ServerPort + "/" + uri);
    }

    [Fact]
    public void SendMessageReachesTheLatestSubscriberOnly()
    {
        var from = Proxy<FromCommunicationRemotingData>(InterProtol.ServerUri);
        var to = Proxy<ToCommunicationRemotingData>(InterProtol.ServerUri + "To");
        FromCommunicationRemotingData.SendMessageHandler first = (s, e) => "first " + e;
        FromCommunicationRemotingData.SendMessageHandler second = (s, e) => "second " + e;
        FromCommunicationRemotingData.SendMessageEvent += first;
        Assert.Equal("first hello", from.SendMessage("hello"));
        // With two handlers on the static event, the call returns the value of the last one added.
        FromCommunicationRemotingData.SendMessageEvent += second;
        Assert.Equal("second hi", from.SendMessage("hi"));
        // The proxy at the "To" URI is a different object and gives an empty string for the same
        // message.
        Assert.Equal("", to.SendMessage("hi"));
        FromCommunicationRemotingData.SendMessageEvent -= second;
        // After second is removed, the test expects an empty string even though first was never
        // removed.
        Assert.Equal("", from.SendMessage("gone"));
    }

    [Fact]
    public void IPCSenderReachesTheProcessItIsBoundTo()
    {
        GC.KeepAlive(Host);
        int pid = Process.GetCurrentProcess().Id;
        // The server IPC channel's port name is the process id, the same value IPCSenderInterface
        // is given to find it; this channel serves the singletons registered in Publish.
        ChannelServices.RegisterChannel(new IpcChannel(new Hashtable { { "portName", pid.ToString() }, { "name", "ipc" } }, null, null), false);
        FromCommunicationRemotingData.SendMessageEvent += (s, e) => "installer said " + e;
        var sender = new IPCSenderInterface(new IpcChannel(), pid);
        Assert.Equal("installer said progress", sender.SendMessage("progress"));
    }

    [Fact]
    public void OutsideProgramsAreEmbeddedUnderTheirNames()
    {
        var installer = typeof(JALLATIX.Collaborate.Installation.Program).Assembly;
        // Manifest names join the assembly's namespace, folder and file name, and a missing
        // resource gives null.
        Assert.NotNull(installer.GetManifestResourceStream("JALLATIX.Collaborate.Installation.CEFRuntime.vc_redist_2017.x86.exe"));
        using (var zip = new ZipArchive(installer.GetManifestResourceStream("JALLATIX.Collaborate.Installation.AutodeskUninstallZip.AutodeskUninstallTool.zip")))
            Assert.Contains(zip.Entries, entry => entry.FullName == "UninstallTool.exe");
    }

    [Fact]
    public void SerializerToolRoundTripsAndRefusesBadText()
    {
        var info = new FromCommunicationRemotingDataInfo { downloadSize = 5, downloadTotalSize = 10, speed = "1KB/s", bRet = 1, message = "ok" };
        string xml = SerializerTool.SerializeObjectFromFile(info);
        var back = SerializerTool.DeserializeObjectFromFile<FromCommunicationRemotingDataInfo>(xml);
        Assert.Equal(10, back.downloadTotalSize);
        Assert.Equal("1KB/s", back.speed);
        Assert.Equal("ok", back.message);
        // A truncated document makes the serializer throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => SerializerTool.DeserializeObjectFromFile<FromCommunicationRemotingDataInfo>("<FromCommunicationRemotingDataInfo>"));
        // The inline entity declaration must be refused with the same exception, not expanded into
        // the message.
        string dtd = "<!DOCTYPE x [<!ENTITY e \"boom\">]><FromCommunicationRemotingDataInfo><message>&e;</message></FromCommunicationRemotingDataInfo>";
        Assert.Throws<InvalidOperationException>(() => SerializerTool.DeserializeObjectFromFile<FromCommunicationRemotingDataInfo>(dtd));
    }
}
