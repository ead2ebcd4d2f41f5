using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Ixmebex;
using Ixmebex.Security;
using Microsoft.CSharp;
using Xunit;

namespace Generate2.Tests
{
    public class IxmebexCoreTests
    {
        // CmdLineParser reads the process's own command line, so it runs in a child process.
        [Theory]
        [InlineData("/appType:Marksman", eDeNovoProductType.DENOVO_MARKSMANLUSBL, "Marksman")]
        [InlineData("/appType:Bollard", eDeNovoProductType.DENOVO_UNKNOWN, "Unknown")]
        public void CmdLineParserSetsStartupTypeAndInstallName(string sArg, eDeNovoProductType eType, string sInstallName)
        {
            string sDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string sLib = new Uri(typeof(CmdLineParser).Assembly.CodeBase).LocalPath;
            File.Copy(sLib, Path.Combine(sDir, "Ixmebex.dll"));
            CompilerParameters options = new CompilerParameters(new[] { sLib }, Path.Combine(sDir, "p.exe")) { GenerateExecutable = true };
            CompilerResults exe = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class P { static void Main() { new Ixmebex.CmdLineParser(); System.Console.Write(\"\\n\" + (int)Ixmebex.ProductSettings.ApplicationStartupType + \" \" + Ixmebex.ProductSettings.InstallName); } }");
            Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe.PathToAssembly + "\" " + sArg) { RedirectStandardOutput = true, UseShellExecute = false });
            string[] lines = p.StandardOutput.ReadToEnd().Split('\n');
            p.WaitForExit();
            Directory.Delete(sDir, true);
            Assert.Equal((int)eType + " " + sInstallName, lines[lines.Length - 1]);
        }

        [Fact]
        public void ProductSettingsWithoutDongleAreUnknownWithFeaturesOffAndLoadArt()
        {
            ProductSettings.ApplicationStartupType = eDeNovoProductType.Invalid;
            Assert.Equal(eDeNovoProductType.DENOVO_UNKNOWN, ProductSettings.DeNovoType);
            Assert.Equal("Unknown", ProductSettings.Name);
            Assert.Equal("Unknown", ProductSettings.GetProductName());
            // These five are true by construction (constants or negated checks), not licence features.
            string sNotFeatures = " SupportsResponders SupportsBeaconSensorMonitoring SupportsMultipleJobs SupportsWSMNonQuicksetChannels get_SupportsDPTelegrams ";
            foreach (MethodInfo m in typeof(ProductSettings).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (m.Name.Contains("Supports") && !sNotFeatures.Contains(" " + m.Name + " ") && m.GetParameters().Length == 0)
                {
                    Assert.False((bool)m.Invoke(null, null), m.Name);
                }
            }
            Assert.Equal(16, ProductSettings.Icon.Width);
            Assert.NotNull(ProductSettings.SplashImage);
        }

        [Fact]
        public void IPHelpersReportAdaptersFindFreePortAndSeeNoAmbiguousNetwork()
        {
            Assert.Contains("Unicast Address ......................... : 127.0.0.1", IPHelpers.GetAdapterProperties());
            TcpListener listener = new TcpListener(IPAddress.Loopback, IPHelpers.GetFreePort(IPAddress.Loopback));
            listener.Start();
            listener.Stop();
            string sConflicts;
            Assert.False(IPHelpers.CheckForAmbiguousNetworkConfiguration(out sConflicts));
            Assert.Equal("", sConflicts);
        }

        [Fact]
        public void MulticastSendersReachTheReceiverOnLoopback()
        {
            int nPort = IPHelpers.GetFreePort(IPAddress.Loopback);
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            IPMulticastReceiver receiver = new IPMulticastReceiver();
            receiver.ReceivedIPMulticastEvent += received.Add;
            receiver.Start(nPort);
            IPMulticastSender sender = new IPMulticastSender { MulticastSendPortStart = nPort, MulticastSendPortEnd = nPort };
            sender.Start();
            sender.Send(Encoding.ASCII.GetBytes("hello"));
            SimpleIPMulticastSender simple = new SimpleIPMulticastSender { MulticastSendPortStart = nPort, MulticastSendPortEnd = nPort + 1 };
            simple.AddNetworkAdapter(IPAddress.Loopback);
            simple.Initialize();
            simple.Send(IPAddress.Loopback);
            byte[] data;
            Assert.True(received.TryTake(out data, 3000));
            Assert.Equal("hello".PadRight(4096, '\0'), Encoding.ASCII.GetString(data));
            Assert.True(received.TryTake(out data, 3000));
            Assert.StartsWith("<127.0.0.1>  Port=" + nPort + " Count=0\0", Encoding.ASCII.GetString(data));
            receiver.Stop();
        }

        [Fact]
        public void TcpServerManagerAcceptsClientManagerReportsDataAndClose()
        {
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            BlockingCollection<string> closed = new BlockingCollection<string>();
            using (TCPIPServerManager servers = new TCPIPServerManager())
            using (TCPIPClientManager clients = new TCPIPClientManager())
            {
                IPEndPoint ep = servers.Start(true, (a, r) => { }, e => { }, (e, b) => received.Add(b)).Find(e => IPAddress.IsLoopback(e.Address));
                Assert.True(clients.Connect(ep, 30000, (e, r) => closed.Add(r)));
                Assert.True(clients.Send(ep, Encoding.ASCII.GetBytes("$GPGGA")));
                byte[] data;
                Assert.True(received.TryTake(out data, 30000));
                Assert.Equal("$GPGGA\0", Encoding.ASCII.GetString(data, 0, 7));
                Assert.True(clients.Disconnect(ep));
                string sReason;
                Assert.True(closed.TryTake(out sReason, 30000));
                Assert.Equal("Client Disconnect", sReason);
            }
        }
    }
}
