/*
 * Tests the communications library against real ports: serial pseudo-terminal pairs, loopback UDP
 * and TCP, and an NSH hub entry saved and loaded as XML. Other tests check the byte-level helpers:
 * DLE framing, NMEA checksums, packet cutting, discovery messages, UDP setting strings and
 * wake-on-LAN packets. Factories use the NoTime provider, and receptions are queued by Receiver
 * and drained by Take. The SNTP test lives in its own collection because it moves the process-wide
 * time reference.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.NSH;
using Ixmebex.Time;
using Ixmebex.UID;
using Xunit;

namespace Generate2.Tests
{
    /// <summary>
    /// Communications library. Serial cases need socat and the pty ioctl stand-in
    /// (LD_PRELOAD); network cases run on loopback inside the test namespace.
    /// </summary>
    public class CommunicationTests
    {
        /// <summary>Records the time source it is offered; does nothing else.</summary>
        internal class NoTime : ITimeProvider
        {
            /// <summary>
            /// SetTimeSource writes this field; the SNTP test reads it to see which source the port
            /// declared.
            /// </summary>
            public ETimeSource Source;
            public bool HaveNshOrEsh { get; set; }
            public ETimeSource TimeSource => Source;
            /// <summary>
            /// These setters discard the value; only the time source is tracked.
            /// </summary>
            public int PCSystemTimeUpdateIntervalMinutes { set { } }
            public double MaximumTimeOffsetAcceptanceThresholdMs { set { } }
            public CommonTime GetApproximateCommonTime() => new CommonTime(DateTime.UtcNow);
            public bool IsTimeStable() => true;
            public bool IsNshOrEshTimeStable() => true;
            public void SetUTCSynchronisedFlag(bool b) { }
            public bool IsUTCSynchronised() => false;
            public void SetTimeSource(ETimeSource e) => Source = e;
            public void NewTimeOffsetHandler(long u, InstrumentTime i, CommonTime c, InstrumentTime t, bool b, PCInstrumentTime? p) { }
            public void RegisterTimeOriginator(long u, RequestTimeOffsetFromTimeOriginatorDelegate d) { }
            public void DeregisterTimeOriginator(long u) { }
            public void NSHTimeSetFromPC() { }
            public void NshOrEshSyncReceived() { }
            public void SetCommonTimeOriginator(long u) { }
            public void SetNshSyncStatusUtc(bool b) { }
            public void OverrideCommonTime(InstrumentTime a, long u, InstrumentTime i, CommonTime c) { }
        }

        /// <summary>
        /// A minimal device with a fixed name; Close records that it was called, so tests can see
        /// which devices the factory closed.
        /// </summary>
        class NamedDevice : CommunicationDevice
        {
            public readonly string Name;
            public bool Closed;
            public NamedDevice(string s) { Name = s; }
            public override string GetName() => Name;
            public override string GetPortType() => "Lodestar";
            /// <summary>
            /// The assignment's value is true, so Close always reports success.
            /// </summary>
            public override bool Close() => Closed = true;
        }

        /// <summary>Collects what a device receives.</summary>
        internal static BlockingCollection<ReceivedDataEventArgs> Receiver(ICommunicationDevice d)
        {
            var received = new BlockingCollection<ReceivedDataEventArgs>();
            // Each reception event is queued, so the test thread can wait on it with a timeout
            // instead of polling.
            d.SubscribeForReception((o, e) => received.Add((ReceivedDataEventArgs)e));
            return received;
        }

        /// <summary>
        /// Joins received chunks until at least nBytes characters arrive or 5 s pass with nothing;
        /// a shortfall returns the partial string, so the assert fails instead of hanging.
        /// </summary>
        static string Take(BlockingCollection<ReceivedDataEventArgs> received, int nBytes)
        {
            string s = string.Empty;
            ReceivedDataEventArgs e;
            while (s.Length < nBytes && received.TryTake(out e, 5000))
            {
                // ASCII decodes one character per byte, so the string length equals the number of
                // bytes received.
                s += Encoding.ASCII.GetString(e.DataPkt.GetBytes());
            }
            return s;
        }

        [Fact]
        public void FactoryAddsControllersListsSortedPortsAndSharesAPCSerialPort()
        {
            // ttyS8 before ttyS71 only in number order.
            string[] links = { "/dev/ttyS8", "/dev/ttyS71" };
            // Removes stale links so the wait loop below does not find links from an earlier run.
            Array.ForEach(links, File.Delete);
            // socat joins two pseudo-terminals back to back: bytes written to one link are read at
            // the other.
            Process socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=/dev/ttyS8 pty,raw,echo=0,link=/dev/ttyS71") { UseShellExecute = false });
            var factory = new CommunicationFactory(new NoTime(), false);
            try
            {
                // Waits at most 50 × 100 ms = 5 s for both links to appear.
                for (int i = 0; i < 50 && !links.All(File.Exists); i++)
                {
                    Thread.Sleep(100);
                }
                var hub = new NavControllerDeviceUID();
                // OutputControl.Initialize's three calls.
                factory.AddController(ControllerType.GENERATE, new DeviceUID());
                Assert.True(factory.AddController(ControllerType.NSH, hub));
                factory.AddController(ControllerType.TCP, new DeviceUID());
                Assert.IsType<NavigationSensorHub>(factory.GetCommunicatonsController(hub));
                // Controllers are named in the order they were added; the NSH name shows its
                // default address.
                Assert.Equal(new[] { "Serial Resource Provider", "NSH 192.168.179.1", "Ethernet Resource Provider" }, factory.GetAvailableControllers());

                List<string> ports = factory.GetAvailablePorts(true).Where(s => s.StartsWith("/dev/ttyS")).ToList();
                // Substring(9) drops "/dev/ttyS" and leaves the number, so the list must be in
                // numeric order: 8 before 71. A plain string sort would put "/dev/ttyS71" first.
                Assert.Equal(ports.OrderBy(s => int.Parse(s.Substring(9))), ports);
                Assert.Equal(new[] { "/dev/ttyS8", "/dev/ttyS71" }, ports.Where(s => s == "/dev/ttyS8" || s == "/dev/ttyS71"));

                ICommunicationDevice port = factory.GetDevice("/dev/ttyS8");
                Assert.IsType<StandardSerial>(port);
                // GetDeviceAddRef returns the same instance and adds a reference, so the count
                // becomes 2.
                Assert.Same(port, factory.GetDeviceAddRef("/dev/ttyS8"));
                Assert.Equal(2, port.ReferenceCount);
                Assert.Equal(1, port.TimestampOriginatorUID);
                ICommunicationDevice far = factory.GetDevice("/dev/ttyS71");
                var received = Receiver(far);
                port.BaudRate = 4800;
                far.BaudRate = 4800;
                port.Parity = Parity.None;
                port.Databits = 8;
                port.Stopbits = StopBits.One;
                // 13 bytes, so Take below stops once the whole sentence is joined, however it is
                // split.
                port.Transmit(Encoding.ASCII.GetBytes("$GPGGA,1*00\r\n"), InstrumentTime.MinValue);
                Assert.Equal("$GPGGA,1*00\r\n", Take(received, 13));

                // A PC time: sent when the PC clock reaches it.
                PCInstrumentTime at = PCInstrumentTime.Now + TimeSpan.FromMilliseconds(400);
                port.Transmit(Encoding.ASCII.GetBytes("later"), at);
                ReceivedDataEventArgs later;
                Assert.True(received.TryTake(out later, 30000));
                // Waits up to 30 s for the delayed bytes and allows 20 ms of clock granularity
                // before the scheduled time.
                Assert.True(later.PcTimeOfArrival.Value > at - TimeSpan.FromMilliseconds(20), "sent early");

                // The first release drops the count from 2 to 1 and returns false. The second
                // reaches 0, returns true and drops the port from the device list.
                Assert.False(factory.ReleaseDevice("/dev/ttyS8"));
                Assert.True(factory.ReleaseDevice("/dev/ttyS8"));
                Assert.DoesNotContain(port, factory.GetCommunicationDevices());
                // The far end was taken once, so one release frees it.
                Assert.True(factory.ReleaseDevice("/dev/ttyS71"));
            }
            finally
            {
                // Runs even after a failed assertion, so the ports are closed, socat is stopped
                // and the links are removed.
                factory.Close();
                socat.Kill();
                socat.WaitForExit();
                Array.ForEach(links, File.Delete);
            }
        }

        [Fact]
        public void FactorySavesAndLoadsAHubEntryAsXml()
        {
            var first = new CommunicationFactory(new NoTime(), false);
            var second = new CommunicationFactory(new NoTime(), false);
            var uid = new NavControllerDeviceUID();
            try
            {
                Assert.True(first.AddController(ControllerType.EthernetSerialHub, uid));
                XmlDocument doc = new XmlDocument();
                XmlElement root = doc.CreateElement("Comms");
                // Save writes an NSHs element under root, with one child per hub named after the
                // hub's full type name.
                first.Save(doc, root);
                XmlElement hub = (XmlElement)root["NSHs"].FirstChild;
                Assert.Equal("Ixmebex.NSH.NavigationSensorHub", hub.Name);
                // Point the entry at loopback, where nothing listens on port 1.
                hub.SetAttribute("IPAddress", "127.0.0.1");
                hub.SetAttribute("MgmtPort", "1");
                hub.SetAttribute("Name", "Hub 7");
                // Replaces the saved port list with one descriptor, so the reloaded hub offers
                // exactly the one Trigger port checked below.
                hub["HSHPorts"].RemoveAll();
                new NCUPortDescriptor("NSH\\7B", 4101, 4102, "Trigger", "", 2, 4800).Save(doc, hub["HSHPorts"]);

                Assert.True(second.Load(root["NSHs"]));
                INavigationController loaded = second.GetFirstNavigationController();
                ((NavigationSensorHub)loaded).UnInitialise();
                // The UID survives the XML round trip.
                Assert.Equal(uid, loaded.UID);
                Assert.Equal(new[] { "NSH\\7B" }, second.GetAvailablePorts("Trigger", false));

                XmlElement again = doc.CreateElement("Comms");
                second.Save(doc, again);
                // Saving the loaded hub gives identical XML, so each attribute edited above is
                // read back and written out again.
                Assert.Equal(hub.OuterXml, again["NSHs"].FirstChild.OuterXml);
            }
            finally
            {
                first.Close();
                second.Close();
            }
        }

        [Fact]
        public void HubEntryWithoutAnAddressKeepsTheDefaultAddress()
        {
            var hub = new NavigationSensorHub(null, new NoTime(), (o, e) => { }, false);
            XmlElement entry = new XmlDocument().CreateElement("Ixmebex.NSH.NavigationSensorHub");
            entry.SetAttribute("MgmtPort", "4000");
            hub.Load(entry);
            // The entry has no IPAddress attribute, so the hub keeps 192.168.179.1.
            Assert.Equal("NSH 192.168.179.1", hub.ToString());
        }

        [Theory]
        [InlineData("Unicast", "127.0.0.1")]
        [InlineData("Multicast", "239.7.7.7")]
        public void UdpPortsSendAndReceive(string sMode, string sAddress)
        {
            // Two free loopback ports: left listens on a and right listens on b.
            int a = Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback), b = Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback);
            var controller = new EthernetController();
            ICommunicationDevice left = controller.GetPort(EthernetHelpers.FormatUDPSettings((UDPTransferMode)Enum.Parse(typeof(UDPTransferMode), sMode), sAddress, b, UDPTransferMode.Unicast, "127.0.0.1", a), null);
            ICommunicationDevice right = controller.GetPort(string.Format("UDP//Unicast-127.0.0.1:{0};{1}-{2}:{3}", a, sMode, sAddress, b), null);
            try
            {
                Assert.IsType<UDPPort>(left);
                var atLeft = Receiver(left);
                var atRight = Receiver(right);
                Assert.True(left.Transmit(Encoding.ASCII.GetBytes("ping")));
                Assert.Equal("ping", Take(atRight, 4));
                Assert.True(right.Transmit(Encoding.ASCII.GetBytes("pong")));
                Assert.Equal("pong", Take(atLeft, 4));
            }
            finally
            {
                left.Close();
                right.Close();
            }
        }

        [Fact]
        public void TcpClientConnectsReportsLossAndReconnects()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A plain host:port string gives a TCP client, which connects on its own.
            var client = (AsynchronousNetworkClient)new EthernetController().GetPort("127.0.0.1:" + nPort, null);
            var states = new BlockingCollection<ConnectionStatus>();
            // Queues the client's Connected state on each connection change, so loss and recovery
            // can be awaited in order.
            client.SubscribeForIsConnected((o, e) => states.Add(((AsynchronousNetworkClient)o).Connected));
            var received = Receiver(client);
            try
            {
                // Reports open before the server has accepted the connection.
                Assert.True(client.IsOpen());
                TcpClient server = listener.AcceptTcpClient();
                PCInstrumentTime before = PCInstrumentTime.Now;
                server.GetStream().Write(Encoding.ASCII.GetBytes("hello"), 0, 5);
                ReceivedDataEventArgs e;
                Assert.True(received.TryTake(out e, 5000));
                Assert.Equal("hello", Encoding.ASCII.GetString(e.DataPkt.GetBytes()));
                // The packet's timestamp is taken on arrival, so it is no earlier than the moment
                // before the write.
                Assert.True((PCInstrumentTime)e.DataPkt.Timestamp >= before);

                // The count 3 sends only the first three bytes, "ack".
                Assert.True(client.Transmit(Encoding.ASCII.GetBytes("ack!"), 3));
                byte[] buffer = new byte[3];
                Assert.Equal(3, server.GetStream().Read(buffer, 0, 3));
                Assert.Equal("ack", Encoding.ASCII.GetString(buffer));

                server.Close();
                ConnectionStatus state;
                Assert.True(states.TryTake(out state, 5000));
                Assert.Equal(ConnectionStatus.Disconnected, state);
                // Transmit fails while disconnected.
                Assert.False(client.Transmit(new byte[1]));
                // The listener is still running, so the client reconnects; accepting and closing
                // at once is enough to raise Connected.
                listener.AcceptTcpClient().Close();
                Assert.True(states.TryTake(out state, 5000));
                Assert.Equal(ConnectionStatus.Connected, state);
            }
            finally
            {
                client.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void ByteStuffingSurvivesAFrameSplitAcrossCalls()
        {
            var formatter = new DataFormatters();
            List<byte> data = new List<byte> { 0x41, 0x10, 0x42, 0x03 };
            List<byte> stuffed = formatter.ByteStuffNoCrLf(data, false);
            // The frame opens with 10 02 and closes with 10 03. The 0x10 data byte is doubled, and
            // the 0x03 data byte passes unchanged because only 0x10 is escaped.
            Assert.Equal(new byte[] { 0x10, 0x02, 0x41, 0x10, 0x10, 0x42, 0x03, 0x10, 0x03 }, stuffed);
            // Each byte's timestamp holds its index, so the test can see which input byte a
            // frame's time came from.
            DataByte[] rx = stuffed.Select((b, i) => new DataByte(b, new InstrumentTime(i, 1))).ToArray();

            // Split between the two DLEs of the stuffed one.
            Assert.Empty(formatter.UnByteStuffEx(rx.Take(4).ToArray()));
            DataByte[] frame = formatter.UnByteStuffEx(rx.Skip(4).ToArray()).Single();
            Assert.Equal(data, frame.Select(d => d.Data));
            // The first data byte (index 2) carries time 0, the timestamp of the frame's opening
            // 10.
            Assert.Equal(new InstrumentTime(0, 1), frame[0].TimeStamp);
        }

        [Fact]
        public void ByteStuffingPassesOnAnEmptyFrameAndTheFrameAfterIt()
        {
            // 10 02 10 03 is an empty frame, and 10 02 41 10 03 is the frame "A".
            byte[] rx = { 0x10, 0x02, 0x10, 0x03, 0x10, 0x02, 0x41, 0x10, 0x03 };
            List<DataByte[]> frames = new DataFormatters().UnByteStuffEx(rx.Select(b => new DataByte(b, InstrumentTime.MinValue)).ToArray());
            Assert.Equal(new[] { "", "A" }, frames.Select(DataFormatters.GetStringFromDataByteArray));
        }

        [Fact]
        public void NmeaChecksumIsBuiltAndChecked()
        {
            string sBody = "$GPGLL,5130.00,N,00007.00,W,120000,A";
            // The returned string includes the leading asterisk.
            Assert.Equal("*3B", DataFormatters.GetNMEAChecksumString(sBody));
            Assert.True(DataFormatters.CheckNMEAChecksum(sBody + "*3B\r\n", "3B"));
            // Fails when the expected text is lower case and the sentence has no CRLF.
            Assert.False(DataFormatters.CheckNMEAChecksum(sBody + "*3B", "3b"));
            // A sentence without a checksum field fails.
            Assert.False(DataFormatters.CheckNMEAChecksum(sBody, "3B"));
        }

        [Fact]
        public void DataPacketCutsPacketsAtTerminatorsAndKeepsTheRest()
        {
            var packet = new DataPacket();
            Func<string, List<DataByte>> bytes = s => s.Select(c => new DataByte((byte)c, InstrumentTime.MinValue)).ToList();
            byte[] crlf = { 13, 10 };
            // Packets are cut after each CRLF with the terminator kept; the trailing "C" is held
            // inside the packet object.
            List<DataPacket> cut = packet.GetDataPacketFromBytes(bytes("A\r\nB\r\nC"), crlf);
            Assert.Equal(new[] { "A\r\n", "B\r\n" }, cut.Select(p => Encoding.ASCII.GetString(p.GetBytes())));
            // The held "C" is completed by the next call's CRLF.
            Assert.Equal("C\r\n", Encoding.ASCII.GetString(packet.GetDataPacketFromBytes(bytes("\r\n"), crlf).Single().GetBytes()));
        }

        [Fact]
        public void DataBufferCopiesABufferWithoutData()
        {
            // Copying a buffer built without data gives an empty list, not an error.
            Assert.Empty(new DataBuffer(new DataBuffer(true)).GetDataAsList());
        }

        [Fact]
        public void DataBufferListsTheBytesOfAShorterArraySetLater()
        {
            var buffer = new DataBuffer(new byte[] { 1, 2, 3 }, InstrumentTime.MinValue, 0, 0);
            buffer.SetData(new byte[] { 4 });
            // Only the new array's one byte is listed, not 2 and 3 left over from the longer
            // array.
            Assert.Equal(new byte[] { 4 }, buffer.GetDataAsList());
        }

        [Theory]
        [InlineData("Ixmebex", true)]
        [InlineData("Other", false)]
        public void DiscoveredDeviceDetailsDecodeAnIdentifyMessage(string sMaker, bool bValid)
        {
            var m = new List<byte> { 9, 9, 9, 0, 0, 0, 0 };   // 3 bytes before the message, type 0
            // Fixed-width text field, padded with NUL bytes.
            Action<string, int> text = (s, n) => m.AddRange(Encoding.ASCII.GetBytes(s.PadRight(n, '\0')));
            // Writes the low n bytes most significant first; for example, 8084 with n = 4 gives 00
            // 00 1F 94.
            Action<long, int> number = (v, n) => m.AddRange(BitConverter.GetBytes(v).Take(n).Reverse());
            text("1.0", 4);
            text(sMaker, 16);
            number(8084, 4);
            number(1110, 4);
            number(2, 4);
            number(0x0102030405060708, 8);
            number(77, 4);
            text("Lodestar 1", 32);
            // Subnet mask, then IP address, four bytes each, as the assertion reads them back.
            m.AddRange(new byte[] { 255, 255, 255, 0, 127, 0, 0, 1 });
            m.AddRange(new byte[12]);
            number(4000, 2);

            var details = new DiscoveredDeviceDetails();
            // The offset 3 skips the three leading 9 bytes.
            details.DecodeFromBytes(m.ToArray(), 3);
            // Only the maker text "Ixmebex" marks the message valid.
            Assert.Equal(bValid, details.IsMessageValid);
            if (bValid)
            {
                // The name is trimmed of its NUL padding. The receive count is 1 after a single
                // decode.
                Assert.Equal(new object[] { DiscoveredDeviceDetails.EDeviceTypes.Lodestar, DiscoveredDeviceDetails.EDeviceInstances_Lodestar.AHRSSubsea1km5Conn,
                    DiscoveredDeviceDetails.EDeviceStatus.CommandPortConnected, 0x0102030405060708L, 77u, "Lodestar 1", "255.255.255.0", "127.0.0.1", (ushort)4000, 1 },
                    new object[] { details.DeviceType, details.LodestarInstance, details.DeviceStatus, details.UniqueID, details.IxmebexUID, details.DeviceName.TrimEnd('\0'),
                    details.DeviceSubnetMask.ToString(), details.DeviceIPAddress.ToString(), details.TCPCommandPort, details.NumberOfIdentifyMessagesReceived });
            }
        }

        [Fact]
        public void UdpSettingsStringsRoundTrip()
        {
            string s = EthernetHelpers.FormatUDPSettings(UDPTransferMode.Multicast, "230.229.228.227", 30001, UDPTransferMode.Unicast, "127.0.0.1", 30002, "NSH\\1A");
            Assert.Equal("UDP//Multicast-230.229.228.227:30001;Unicast-127.0.0.1:30002;NSH\\1A", s);
            Assert.True(EthernetHelpers.IsUDPSettings(s));
            UDPSettings u = EthernetHelpers.DecodeUDPString(s);
            Assert.Equal(new object[] { UDPTransferMode.Multicast, "230.229.228.227", 30001, UDPTransferMode.Unicast, "127.0.0.1", 30002, "NSH\\1A" },
                new object[] { u.TransmitMode, u.TransmitIPAddress, u.TxPort, u.ReceiveMode, u.ReceiveIPAddress, u.RxPort, u.NSHPowerPort });
            // A settings string with no third field gives a null power port.
            Assert.Null(EthernetHelpers.DecodeUDPString("UDP//Broadcast-127.0.0.255:1;Unicast-127.0.0.1:2").NSHPowerPort);
            Assert.False(EthernetHelpers.IsUDPSettings("127.0.0.1:4000"));
            // The NetAddress prefix marks an address, and decoding strips it.
            Assert.True(EthernetHelpers.IsNetworkAddress("NetAddress:127.0.0.1:123"));
            Assert.Equal("127.0.0.1:123", EthernetHelpers.DecodeNetworkAddress("NetAddress:127.0.0.1:123"));
        }

        [Theory]
        [InlineData("00:11:22:33:44:ab", true)]
        [InlineData("0011.2233.44AB", false)]
        [InlineData("0011223344AB", true)]
        public void WakeOnLanPacketRepeatsTheMacAfterTheSyncBytes(string sMac, bool bStayInBootloader)
        {
            byte[] mac = { 0x00, 0x11, 0x22, 0x33, 0x44, 0xAB };
            // Six 0xFF bytes, the MAC repeated 16 times (102 bytes), then one byte set by the
            // flag: 0xFF to stay in the bootloader, else 0, for 103 bytes in all.
            IEnumerable<byte> expected = Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(b => b)).Concat(new[] { bStayInBootloader ? (byte)0xFF : (byte)0 });
            // Colon, dotted and bare hex forms of the MAC all give the same bytes, in upper or
            // lower case.
            Assert.Equal(expected, EthernetHelpers.GetWakeOnLanPacket(sMac, bStayInBootloader));
            // An empty MAC gives an empty packet.
            Assert.Empty(EthernetHelpers.GetWakeOnLanPacket(""));
        }

        [Theory]
        [InlineData("GPGLL", false, true, "$GPGLL")]
        [InlineData("ScoutAHRS", true, true, "$PRDID")]
        [InlineData("ScoutAHRS", false, true, ":TSS2,$PRDID")]
        [InlineData("Send_NSH_Time", false, true, "Time Message")]
        [InlineData("UTC", false, false, "PPS Trigger")]
        [InlineData("gpgll", false, true, "")]
        public void ProtocolLabelFollowsDeviceType(string sType, bool bMini, bool bPrimary, string sProtocol)
        {
            // Type names match case-sensitively, so "gpgll" gives "". For ScoutAHRS, the mini flag
            // changes the label.
            Assert.Equal(sProtocol, Protocol.GetProtocolFromDeviceType(sType, bMini, bPrimary));
        }

        /// <summary>
        /// Only the class name matches the device type; the namespace differs, so the overload
        /// looks at the name alone.
        /// </summary>
        class ScoutAHRS { }

        [Fact]
        public void ProtocolLabelFollowsTheDeviceClassName()
        {
            Assert.Equal("$PRDID", Protocol.GetProtocolFromDeviceType(typeof(ScoutAHRS), true));
        }

        [Fact]
        public void LodestarPassThroughAddsGetsRemovesAndClears()
        {
            var factory = new CommunicationFactory(new NoTime(), false);
            factory.AddController(ControllerType.LodestarController, new DeviceUID());
            var first = new NamedDevice("Lodestar A");
            var second = new NamedDevice("Lodestar B");
            factory.AddLodestarpassThroughCommunications(first);
            factory.AddLodestarpassThroughCommunications(second);
            // The Lodestar controller is the only one added, so Single finds it.
            ICommunicationsController lodestar = factory.GetControllers().Single();
            Assert.Equal(new[] { "Lodestar A", "Lodestar B" }, lodestar.GetAvailablePorts("Lodestar"));
            Assert.Same(second, factory.GetDevice("Lodestar B"));

            // A new object with the same name removes the first device, so removal matches by
            // name, not by reference.
            factory.RemoveLodestarPassthroughCommunications(new NamedDevice("Lodestar A"));
            Assert.Equal(new[] { "Lodestar B" }, lodestar.GetAvailablePorts());
            // Clearing closes the devices still listed (B). A was removed earlier and is not
            // closed.
            factory.ClearLodestarPassthroughCommunications();
            Assert.True(second.Closed);
            Assert.False(first.Closed);
            Assert.Empty(lodestar.GetAvailablePorts());
        }

        [Fact]
        public void LodestarDeviceAddedAgainIsListedOnce()
        {
            var lodestar = new LodestarController();
            var first = new NamedDevice("Lodestar A");
            var second = new NamedDevice("Lodestar B");
            lodestar.AddLodestarComms(first);
            lodestar.AddLodestarComms(second);
            // Adding the same device a second time does not list it twice.
            lodestar.AddLodestarComms(second);
            Assert.Equal(new[] { "Lodestar A", "Lodestar B" }, lodestar.GetAvailablePorts());
        }

        [Fact]
        public void LodestarPassThroughWithoutAControllerDoesNothing()
        {
            var factory = new CommunicationFactory(new NoTime(), false);
            var device = new NamedDevice("Lodestar A");
            // With no Lodestar controller, these calls change nothing and close nothing.
            factory.AddLodestarpassThroughCommunications(device);
            factory.RemoveLodestarPassthroughCommunications(device);
            factory.ClearLodestarPassthroughCommunications();
            Assert.False(device.Closed);
        }
    }

    /// <summary>The SNTP port sets the process-wide time reference, so it runs with the time tests.</summary>
    [Collection("TimeReference")]
    public class SntpPortTests
    {
        [Fact]
        public void SntpPortTakesTheOffsetOfALoopbackServer()
        {
            long nPcOffset = PCInstrumentTime.InitialCommonTimeOffsetTicks;
            long nShift = TimeSpan.FromHours(1).Ticks;
            // A host update first holds off the reference's own timer rounds, which would race this one.
            TimeReference.SNTPUpdate(nPcOffset, 600);
            var time = new CommunicationTests.NoTime();
            // Port 0 lets the system pick a free loopback port for the fake server.
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The NetAddress prefix gives an SNTP port, which sends its request as soon as it
                // is created.
                var port = (SNTPPort)new EthernetController().GetPort("NetAddress:127.0.0.1:" + ((IPEndPoint)server.Client.LocalEndPoint).Port, time);
                var received = CommunicationTests.Receiver(port);
                try
                {
                    IPEndPoint client = null;
                    // The request is the 48-byte NTP header.
                    byte[] request = server.Receive(ref client);
                    Assert.Equal(48, request.Length);
                    Assert.Equal(3, request[0] & 7);   // client mode

                    // The server's clock runs one hour ahead of the PC's common time.
                    byte[] reply = new byte[48];
                    // 0x24 sets mode 4 (server) in the low three bits and version 4 above them.
                    reply[0] = 0x24;
                    // Ticks since the NTP start of 1900, using the PC's common time plus one hour.
                    long nNtp = PCInstrumentTime.Now.Ticks + nPcOffset + nShift - new DateTime(1900, 1, 1).Ticks;
                    // The high 32 bits hold whole seconds and the low 32 the fraction: a remainder
                    // of 5,000,000 ticks (0.5 s) gives 0x80000000.
                    ulong nStamp = ((ulong)(nNtp / TimeSpan.TicksPerSecond) << 32) | (ulong)((nNtp % TimeSpan.TicksPerSecond << 32) / TimeSpan.TicksPerSecond);
                    // Reversed from the little-endian layout of BitConverter to the network byte
                    // order NTP uses.
                    byte[] stamp = BitConverter.GetBytes(nStamp).Reverse().ToArray();
                    // Offsets 32 and 40 are the NTP receive and transmit timestamps; both get the
                    // same time.
                    stamp.CopyTo(reply, 32);
                    stamp.CopyTo(reply, 40);
                    server.Send(reply, 48, client);

                    Assert.True(received.TryTake(out ReceivedDataEventArgs e, 5000));
                    // The raw reply is passed on to subscribers unchanged.
                    Assert.Equal(reply, e.DataPkt.GetBytes());
                    Assert.Equal(ETimeSource.SNTP, time.Source);
                    PCInstrumentTime now = PCInstrumentTime.Now;
                    long nError = TimeReference.CurrentTimeConverter.ConvertToCommonTime(now).Ticks - (now.Ticks + nPcOffset + nShift);
                    // The converted time must be within ±50 ms (TicksPerSecond / 20 = 500,000
                    // ticks) of the shifted server time.
                    Assert.InRange(nError, -TimeSpan.TicksPerSecond / 20, TimeSpan.TicksPerSecond / 20);
                }
                finally
                {
                    port.Close();
                    // Puts the plain PC offset back, so later tests in the collection do not see
                    // the one-hour shift.
                    TimeReference.SNTPUpdate(nPcOffset, 600);
                }
            }
        }
    }
}
