/*
 * Checks the Ixmebex library's command-line parsing, product-setting defaults, IP helpers,
 * multicast send and receive, and TCP server and client managers, all over loopback or in a child
 * process. Event callbacks fire on other threads, so each one feeds a BlockingCollection and the
 * test thread takes from it with a timeout. A missing message then fails the test instead of
 * hanging it. ProductSettings is static and shared by every test that touches it, and one test
 * sets its ApplicationStartupType to Invalid.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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
            // A fresh GUID-named temp directory keeps concurrent runs apart, and the whole
            // directory is deleted after the child exits.
            string sDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string sLib = new Uri(typeof(CmdLineParser).Assembly.CodeBase).LocalPath;
            // The child executable loads the library from its own directory, so the library is
            // copied in beside it.
            File.Copy(sLib, Path.Combine(sDir, "Ixmebex.dll"));
            CompilerParameters options = new CompilerParameters(new[] { sLib }, Path.Combine(sDir, "p.exe")) { GenerateExecutable = true };
            // The program writes a newline before its result so the final output line is exactly
            // the result, whatever the constructor prints first. For the Marksman case the test
            // expects the integer value of DENOVO_MARKSMANLUSBL, a space, and then Marksman.
            CompilerResults exe = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class P { static void Main() { new Ixmebex.CmdLineParser(); System.Console.Write(\"\\n\" + (int)Ixmebex.ProductSettings.ApplicationStartupType + \" \" + Ixmebex.ProductSettings.InstallName); } }");
            // The child runs under mono with the test argument on its command line, so the parser
            // sees it as the process's own argument.
            Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe.PathToAssembly + "\" " + sArg) { RedirectStandardOutput = true, UseShellExecute = false });
            // Standard output is read to the end before WaitForExit, so a full pipe buffer cannot
            // block the child while the test waits for it.
            string[] lines = p.StandardOutput.ReadToEnd().Split('\n');
            p.WaitForExit();
            Directory.Delete(sDir, true);
            Assert.Equal((int)eType + " " + sInstallName, lines[lines.Length - 1]);
        }

        [Fact]
        public void ProductSettingsWithoutDongleAreUnknownWithFeaturesOffAndLoadArt()
        {
            // The test expects that with the startup type Invalid, and no other setup, the product
            // resolves to DENOVO_UNKNOWN and named "Unknown".
            ProductSettings.ApplicationStartupType = eDeNovoProductType.Invalid;
            Assert.Equal(eDeNovoProductType.DENOVO_UNKNOWN, ProductSettings.DeNovoType);
            Assert.Equal("Unknown", ProductSettings.Name);
            Assert.Equal("Unknown", ProductSettings.GetProductName());
            // These five are true by construction (constants or negated checks), not licence features.
            string sNotFeatures = " SupportsResponders SupportsBeaconSensorMonitoring SupportsMultipleJobs SupportsWSMNonQuicksetChannels get_SupportsDPTelegrams ";
            // GetMethods also returns property getters, which is why one exclusion is spelled with
            // its get_ prefix.
            foreach (MethodInfo m in typeof(ProductSettings).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                // The spaces around the name make the exclusion match whole names only. Methods
                // with parameters are skipped because Invoke passes no arguments.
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
            // Starting a listener on the returned port throws if the port is taken, so a clean
            // Start and Stop proves GetFreePort gave a bindable port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, IPHelpers.GetFreePort(IPAddress.Loopback));
            listener.Start();
            listener.Stop();
            string sConflicts;
            // The test expects a loopback-only run to report no conflicts and leave the out string
            // empty rather than null.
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
            // Setting the start and end ports equal confines this sender to the receiver's single
            // port.
            IPMulticastSender sender = new IPMulticastSender { MulticastSendPortStart = nPort, MulticastSendPortEnd = nPort };
            sender.Start();
            sender.Send(Encoding.ASCII.GetBytes("hello"));
            // The range spans nPort to nPort + 1, and the receiver listens only on nPort.
            SimpleIPMulticastSender simple = new SimpleIPMulticastSender { MulticastSendPortStart = nPort, MulticastSendPortEnd = nPort + 1 };
            simple.AddNetworkAdapter(IPAddress.Loopback);
            simple.Initialize();
            simple.Send(IPAddress.Loopback);
            byte[] data;
            Assert.True(received.TryTake(out data, 3000));
            Assert.Equal("hello", Encoding.ASCII.GetString(data));
            Assert.True(received.TryTake(out data, 3000));
            // The test expects the simple sender's payload to carry the adapter address, the port,
            // and a count of 0 on its first send.
            Assert.Equal("<127.0.0.1>  Port=" + nPort + " Count=0", Encoding.ASCII.GetString(data));
            receiver.Stop();
        }

        [Fact]
        public void MulticastReceiverDisposedWithoutStopReceivesNoMore()
        {
            int nPort = IPHelpers.GetFreePort(IPAddress.Loopback);
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            IPMulticastReceiver receiver = new IPMulticastReceiver();
            receiver.ReceivedIPMulticastEvent += received.Add;
            receiver.Start(nPort);
            // Dispose is called without Stop. A later datagram on the same port must not reach the
            // handler within one second.
            receiver.Dispose();
            using (IPMulticastSender sender = new IPMulticastSender { MulticastSendPortStart = nPort, MulticastSendPortEnd = nPort })
            {
                sender.Start();
                sender.Send(Encoding.ASCII.GetBytes("hello"));
            }
            byte[] data;
            Assert.False(received.TryTake(out data, 1000));
        }

        [Fact]
        public void TcpServerManagerAcceptsClientManagerReportsDataAndClose()
        {
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            BlockingCollection<string> closed = new BlockingCollection<string>();
            using (TCPIPServerManager servers = new TCPIPServerManager())
            using (TCPIPClientManager clients = new TCPIPClientManager())
            {
                // Start returns the endpoints it listens on, and the loopback one is picked. Only
                // the fourth callback, which receives the bytes, is used here.
                IPEndPoint ep = servers.Start(true, (a, r) => { }, e => { }, (e, b) => received.Add(b)).Find(e => IPAddress.IsLoopback(e.Address));
                // The third argument is the close callback. Its reason string is what the test
                // checks after Disconnect.
                Assert.True(clients.Connect(ep, 30000, (e, r) => closed.Add(r)));
                Assert.True(clients.Send(ep, Encoding.ASCII.GetBytes("$GPGGA")));
                byte[] data;
                Assert.True(received.TryTake(out data, 30000));
                Assert.Equal("$GPGGA", Encoding.ASCII.GetString(data));
                Assert.True(clients.Disconnect(ep));
                string sReason;
                Assert.True(closed.TryTake(out sReason, 30000));
                Assert.Equal("Client Disconnect", sReason);
            }
        }

        [Fact]
        public void TcpServerClosesItsSideWhenThePeerCloses()
        {
            TCPIPServer server = new TCPIPServer(IPAddress.Loopback);
            server.Start();
            // Waiting until the server is about to accept means the peer's connect is taken by the
            // server's own accept loop.
            server.WaitUntilAboutToAccept();
            using (TcpClient peer = new TcpClient())
            {
                peer.Connect(server.ListenerEndPoint);
                // Shutting down only the send half signals end of stream to the server. A Receive
                // result of 0 then shows the server closed its side in reply. The 10-second
                // timeout turns a hang into a failure.
                peer.Client.Shutdown(SocketShutdown.Send);
                peer.Client.ReceiveTimeout = 10000;
                Assert.Equal(0, peer.Client.Receive(new byte[1]));
            }
            server.Stop();
        }

        [Fact]
        public void TcpClientManagerSendReportsAFailedWrite()
        {
            // Port 0 lets the system choose a free port, and LocalEndpoint reports the chosen port
            // once Start has run.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            IPEndPoint ep = (IPEndPoint)listener.LocalEndpoint;
            using (TCPIPClientManager clients = new TCPIPClientManager())
            {
                Assert.True(clients.Connect(ep, 30000, (e, r) => { }));
                TcpClient peer = listener.AcceptTcpClient();
                // A zero linger makes the close a reset, so the next write fails.
                peer.Client.LingerState = new LingerOption(true, 0);
                peer.Close();
                listener.Stop();
                // The pause gives the reset time to reach the client socket before Send is tried.
                Thread.Sleep(500);
                Assert.False(clients.Send(ep, Encoding.ASCII.GetBytes("$GPGGA")));
            }
        }

        [Fact]
        public void TcpClientConnectIsNotEndedByAnotherClientsConnect()
        {
            // A listener with a backlog of 0 queues one connection; the next connect then waits
            // until that one is accepted.
            Socket busy = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            busy.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            busy.Listen(0);
            new TcpClient().Connect((IPEndPoint)busy.LocalEndPoint);
            TcpListener other = new TcpListener(IPAddress.Loopback, 0);
            other.Start();
            // This connect targets the full queue and stays pending. The 500 ms sleep lets it
            // begin before the second client connects.
            Task<bool> pending = Task.Run(() => new TCPIPClient((IPEndPoint)busy.LocalEndPoint).Connect(30000));
            Thread.Sleep(500);
            Assert.True(new TCPIPClient((IPEndPoint)other.LocalEndpoint).Connect(30000));
            // Accepting the queued connection frees the backlog, so the pending connect can then
            // complete and return true.
            busy.Accept();
            Assert.True(pending.Result);
            other.Stop();
            busy.Close();
        }
    }
}
