using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.NSH;
using Ixmebex.Time;
using Ixmebex.UID;
using Xunit;

namespace Generate2.Tests
{
    /// <summary>
    /// NSH client, driven through CommunicationFactory with the library's TimeProvider,
    /// against the hub stand-in that each test starts on a free port of 127.0.0.1 below 10000 (the
    /// hub's "management port" reply carries at most 4 digits). TimeReference is process-wide.
    /// </summary>
    [Collection("TimeReference")]
    public class NSHTests : IDisposable
    {
        /// <summary>
        /// The one controller the factory creates is keyed by this UID, and its Value is the
        /// originator used when the hub's instrument time is converted in the time-sync test.
        /// </summary>
        private readonly NavControllerDeviceUID m_Uid = new NavControllerDeviceUID();
        private readonly TimeProvider m_Tp = new TimeProvider();
        private readonly List<EventArgs> m_Events = new List<EventArgs>();
        private readonly List<string> m_Printed = new List<string>();
        private int m_nPort = new Random().Next(5000, 9900);
        private readonly CommunicationFactory m_Factory;
        private readonly NavigationSensorHub m_Nsh;
        private Process m_Hub;

        public NSHTests()
        {
            while (!StartHub())
            {
                m_nPort++;
            }
            m_Factory = new CommunicationFactory(m_Tp, false);
            // The same Record handler collects alarms, device events and connection notices into
            // one list. Count tells them apart by their EventArgs type.
            m_Factory.SubscribeTo_DeviceAlarms(Record, 0);
            m_Factory.SubscribeTo_DeviceEvents(Record, 0);
            m_Factory.SubscribeTo_NavControllerConnected(Record, 0);
            m_Factory.AddController(ControllerType.NSH, m_Uid);
            // The cast holds because the controller for m_Uid was added as ControllerType.NSH on
            // the line before.
            m_Nsh = (NavigationSensorHub)m_Factory.GetCommunicatonsController(m_Uid);
        }

        public void Dispose()
        {
            // Appending m_Nsh makes sure the test's own controller is uninitialised even if the
            // factory's list does not include it.
            foreach (NavigationSensorHub hub in m_Factory.GetAllNavigationControllers().Cast<NavigationSensorHub>().Concat(new[] { m_Nsh }))
            {
                hub.UnInitialise();
            }
            // The factory is closed only after every controller it handed out has been
            // uninitialised.
            m_Factory.Close();
            if (!m_Hub.HasExited)
            {
                m_Hub.Kill();
            }
            // Later tests start when TimeReference no longer counts the hub's last sync as recent.
            TimeReference.HaveNshOrEsh = true;
            Until(() => !TimeReference.IsTimeStable());
            // The flag goes back to false after the wait, leaving TimeReference with no hub for
            // the next test in the collection.
            TimeReference.HaveNshOrEsh = false;
        }

        [Fact]
        public void ConnectsPollsRaisesAlarmsAndEventsAndReconnects()
        {
            // The firmware version is written before connecting, so the client's version check on
            // connection sees 2.0.3.100. The firmware alarm awaited below carries this value.
            m_Hub.StandardInput.WriteLine("FIRMWARE 2.0.3.100");
            Connect();
            // A Good status together with an Ok 48 V supply shows that the first status poll has
            // been answered and decoded.
            Until(() => m_Nsh.GetStatus() == ControllerStatus.State.Good && m_Nsh.Get48VoltsPSUStatus() == PSUStatus.Ok);
            // The hub's clock must lie between 3 s behind and 1 s ahead of the provider's
            // approximate common time. The common time is rebuilt as a DateTime from its Ticks so
            // the two can be subtracted.
            Assert.InRange((m_Nsh.GetDateTime() - new DateTime(m_Tp.GetApproximateCommonTime().Ticks)).TotalSeconds, -3, 1);
            Assert.Equal(new[] { "0106", "0106", "0203", "0101", "SERIAL", "SERIAL", "TRIGGER", "PSU" }, m_Nsh.GetFPGAVersions());
            Assert.Equal(PSUStatus.TwentyFourVolts, m_Nsh.GetTcvr3PSUStatus());
            Assert.Equal(24.1, m_Nsh.GetTcvr3Voltage());
            // Alarm skips the first parameter, so only the version, the "NSH" name and the other
            // version are matched here.
            Until(() => Alarm(DeviceAlarms.NSHFirmwareVersion, DeviceAlarmState.Raise, "2.0.3.100", "NSH", "2.0.3.106") > 0);
            m_Nsh.RequestConnectionsStatus();
            // The count is read only after the reply to RequestConnectionsStatus is decoded, so
            // Until retries until it arrives.
            Until(() => m_Nsh.GetActiveConnections() == 1);

            m_Hub.StandardInput.WriteLine("48V FAILED");
            m_Hub.StandardInput.WriteLine("TEMP FAILED");
            // Both failures are injected before the single wait. The wait needs the temperature
            // supply status plus both events, each with an empty last parameter.
            Until(() => m_Nsh.GetTempPSUStatus() == PSUStatus.Failed && Event(DeviceEvents.ePSUFailed48v, "") && Event(DeviceEvents.eNSHOverheated, ""));
            m_Hub.StandardInput.WriteLine("48V OK");
            // Recovery raises the same 48 V event again, now with " (Resolved)" as its last
            // parameter.
            Until(() => Event(DeviceEvents.ePSUFailed48v, " (Resolved)"));

            // Counts are taken before the kill, so the waits below look only for alarms raised or
            // cleared after it.
            int nRaised = Alarm(DeviceAlarms.ConnectionToNCUFailed, DeviceAlarmState.Raise);
            int nCleared = Alarm(DeviceAlarms.ConnectionToNCUFailed, DeviceAlarmState.Clear);
            m_Hub.Kill();
            Until(() => Alarm(DeviceAlarms.ConnectionToNCUFailed, DeviceAlarmState.Raise) > nRaised && m_Nsh.Get48VoltsPSUStatus() == PSUStatus.Unknown, 30);
            // The restart reuses m_nPort, so the client reconnects to the address it already
            // holds. That brings the clear alarm and Good status awaited next.
            StartHub();
            Until(() => Alarm(DeviceAlarms.ConnectionToNCUFailed, DeviceAlarmState.Clear) > nCleared && m_Nsh.GetStatus() == ControllerStatus.State.Good, 30);
        }

        [Fact]
        public void TimeDateAndNegativeSyncOffsetAreSetAndPsontmsReachesTheTimeProvider()
        {
            Connect();
            DateTime day = new DateTime(2024, 3, 5, 6, 7, 8);
            // The readback keeps advancing with the hub's clock, so it is accepted anywhere in the
            // 5 s after the set moment rather than compared exactly.
            m_Nsh.SetDateTime(new CommonTime(day));
            Until(() => m_Nsh.GetDateTime() >= day && m_Nsh.GetDateTime() < day.AddSeconds(5));
            // SetTime changes only the time of day, so the check accepts any time from 21:00 on.
            m_Nsh.SetTime("21:00:00");
            Until(() => m_Nsh.GetTime().TimeOfDay >= TimeSpan.FromHours(21));
            // The offset is read straight back with no polling, so the getter answers from the
            // value just set.
            m_Nsh.SetSyncOffset(-20);
            Assert.Equal(-20, m_Nsh.GetSyncOffset());

            // Locked to GPS the hub reports "PTP Master (UTC)" after its offset: the source becomes UTC.
            m_Hub.StandardInput.WriteLine("GPS ON");
            Until(() => m_Tp.TimeSource == ETimeSource.UTC);
            // Ask uses a connection of the test's own. The tms reply is comma-separated: field 1
            // is the hub's time in seconds and field 2 is UTC seconds since the Unix epoch.
            string[] tms = Ask("tms").Split(',');
            // Seconds times 1e7 gives 100 ns ticks. For example, 1.5 s becomes 15,000,000 ticks.
            long nHubTicks = (long)(double.Parse(tms[1], CultureInfo.InvariantCulture) * 1e7);
            // Adding the epoch's DateTime ticks turns Unix seconds into ticks on the same scale as
            // CommonTime.
            long nUtcTicks = (long)(double.Parse(tms[2], CultureInfo.InvariantCulture) * 1e7) + new DateTime(1970, 1, 1).Ticks;
            // The hub's time, tagged with m_Uid.Value as its originator, must convert to within 1
            // ms of the UTC the hub reported. This shows the provider has taken the hub's time
            // offset.
            Until(() => Math.Abs(m_Tp.ConvertToCommonTime(new InstrumentTime(nHubTicks, m_Uid.Value)).Ticks - nUtcTicks) < TimeSpan.TicksPerMillisecond);
        }

        [Fact]
        public void NetworkSettingsAreSetAndReadBackAndTheHubReboots()
        {
            Connect();
            m_Nsh.SetNetMask("255.255.0.0");
            Until(() => m_Nsh.GetNetMask() == "255.255.0.0");
            m_Nsh.SetIPAddressAndPort("127.0.0.1", m_nPort);
            Until(() => m_Nsh.GetIPAddress() == "127.0.0.1" && m_Nsh.GetMgmtPort() == m_nPort);

            // Connection notices are counted before the reboot so that only later ones are
            // compared.
            int nConnected = Count<NavControllerConnectedEventArgs>(e => true);
            m_Nsh.RequestReBoot();
            // The wait needs "rebooting" printed, at least two connection notices more than
            // before, and the link up again.
            Until(() => Printed("rebooting") && Count<NavControllerConnectedEventArgs>(e => true) > nConnected + 1 && m_Nsh.IsConnected());
        }

        [Fact]
        public void PortListGivesSerialAndTriggerPortsAndGetPortSendsThroughTheHub()
        {
            Connect();
            // Port names are "NSH\" plus a number and a letter. The Serial list holds 1A to 2B and
            // the Trigger list holds 3A and 3B.
            Assert.Equal(new[] { @"NSH\1A", @"NSH\1B", @"NSH\2A", @"NSH\2B" }, m_Nsh.GetAvailablePorts("Serial"));
            Assert.Equal(new[] { @"NSH\3A", @"NSH\3B" }, m_Nsh.GetAvailablePorts("Trigger"));
            // GetDevice hands out the hub port as an ICommunicationDevice, and ReleaseDevice
            // returns it at the end of the test.
            ICommunicationDevice port = m_Factory.GetDevice(@"NSH\2A");
            Assert.True(port.Transmit(Encoding.ASCII.GetBytes("$GPZDA\r\n")));
            // The baud rate is changed after the transmit. The port descriptor is then polled
            // until it reports 115200.
            port.BaudRate = 115200;
            Until(() => Printed(@"NSH\2A data: 24 47 50 5A 44 41 0D 0A | $GPZDA.."));
            Until(() => m_Nsh.GetNCUPortDescriptor(@"NSH\2A").BaudRate == 115200);
            m_Factory.ReleaseDevice(@"NSH\2A");
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FirmwareAndFpgaUploadByXModem(bool bFpga)
        {
            Connect();
            // Holds 0xFF bytes, which the hub link doubles.
            byte[] image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            // The byte sum is truncated to 16 bits. This value is passed as the checksum, and nSum
            // + 1 is used for the refused load.
            ushort nSum = (ushort)image.Sum(b => b);
            List<double> progress = new List<double>();
            List<FPGAUpdateStatus> stages = new List<FPGAUpdateStatus>();
            // One delegate covers both upload kinds. The callbacks run on the upload's thread, so
            // the lists are locked both there and in the checks.
            Func<ushort, bool> upload = n => bFpga
                ? m_Nsh.UpdateFPGA(image, n, (o, e) => { lock (stages) stages.Add(e.Status); }, "U2")
                : m_Nsh.UpdateFirmware(image, n, (o, e) => { lock (progress) progress.Add(e.PercentageComplete); });
            // The upload runs on the thread pool; a second one cannot start while it does.
            Assert.True(upload(nSum));
            Assert.False(upload(nSum));
            if (bFpga)
            {
                FPGAUpdateStatus[] all = { FPGAUpdateStatus.XModem, FPGAUpdateStatus.CRC, FPGAUpdateStatus.Erase, FPGAUpdateStatus.Program, FPGAUpdateStatus.Verify };
                // Every stage must appear at least once, in any order, and the last one reported
                // must be Idle.
                Until(() => { lock (stages) return all.All(stages.Contains) && stages.Last() == FPGAUpdateStatus.Idle; });
            }
            else
            {
                Until(() => Printed("Software Load accepted"));
                lock (progress)
                {
                    // Each 128-byte XModem block adds 128/1000 of the image, 12.8 %. The eighth
                    // block would make 102.4 % and is reported as 100.
                    Assert.Equal(new double[] { 12.8, 25.6, 38.4, 51.2, 64, 76.8, 89.6, 100 }, progress.Select(p => Math.Round(p, 1)));
                }
            }
            Assert.True(upload((ushort)(nSum + 1)));
            Until(() => Printed("Load refused"));
        }

        [Fact]
        public void AReplyWhoseDecodingThrowsIsNotDecodedAgainWithTheNext()
        {
            // Handed to the reply handler as the hub link hands them over; the link logs what the handler throws.
            MethodInfo handler = typeof(NavigationSensorHub).GetMethod("ReceivedNCUReply", BindingFlags.NonPublic | BindingFlags.Instance);
            // The first reply has no number before "Active connections" and makes decoding throw.
            // The second carries 3.
            foreach (string sReply in new[] { " Active connections\r\n>", "3 Active connections\r\n>" })
            {
                // Each character becomes one DataByte with no time, the form in which the hub link
                // hands over a reply.
                var packet = new DataPacket(sReply.Select(c => new DataByte((byte)c, InstrumentTime.MinValue)).ToList());
                try
                {
                    // Reflection wraps whatever the handler throws in TargetInvocationException,
                    // and that is swallowed here.
                    handler.Invoke(m_Nsh, new object[] { null, new ReceivedDataEventArgs(packet) });
                }
                catch (TargetInvocationException)
                {
                }
            }
            // A count of 3 shows the second reply was decoded on its own rather than joined to the
            // text that failed.
            Assert.Equal(3, m_Nsh.GetActiveConnections());
        }

        private void Connect()
        {
            m_Nsh.Connect(IPAddress.Loopback, m_nPort);
            Until(() => Count<NavControllerConnectedEventArgs>(e => true) > 0);
        }

        /// <summary>
        /// Called from the factory's threads with a batch of events. The lock keeps AddRange apart
        /// from Count's reads.
        /// </summary>
        private void Record(object sender, IList<EventArgs> events)
        {
            lock (m_Events)
            {
                m_Events.AddRange(events);
            }
        }

        private int Count<T>(Func<T, bool> match)
        {
            lock (m_Events)
            {
                return m_Events.OfType<T>().Count(match);
            }
        }

        private int Alarm(DeviceAlarms eAlarm, DeviceAlarmState eState, params string[] sParams)
        {
            // The first parameter is skipped and the rest must equal sParams in order. With no
            // sParams, only alarms with at most one parameter match.
            return Count<DeviceAlarmEventArgs>(a => a.AlarmType == eAlarm && a.AlarmState == eState && a.Params.Skip(1).SequenceEqual(sParams));
        }

        private bool Event(DeviceEvents eEvent, string sSuffix)
        {
            // Only the last parameter is compared with sSuffix, so an empty suffix and "
            // (Resolved)" tell a failure from its recovery.
            return Count<DeviceEventEventArgs>(e => e.EventID == (int)eEvent && e.Params.Last() == sSuffix) > 0;
        }

        /// <summary>
        /// Starts the stand-in on m_nPort; false when that port is taken.
        /// </summary>
        private bool StartHub()
        {
            lock (m_Printed)
            {
                m_Printed.Clear();
            }
            string sExe = Path.Combine(Path.GetDirectoryName(typeof(NSHTests).Assembly.Location), "NSHStandIn.exe");
            m_Hub = Process.Start(new ProcessStartInfo("mono", "\"" + sExe + "\" " + m_nPort) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Data is null when the output stream ends and is stored as empty, so Contains never
            // meets a null line.
            m_Hub.OutputDataReceived += (o, e) => { lock (m_Printed) m_Printed.Add(e.Data ?? string.Empty); };
            m_Hub.BeginOutputReadLine();
            // The wait ends at either the listening line or the process exit. HasExited then
            // decides the result.
            Until(() => Printed("listening") || m_Hub.HasExited);
            return !m_Hub.HasExited;
        }

        private bool Printed(string sText)
        {
            lock (m_Printed)
            {
                return m_Printed.Any(l => l.Contains(sText));
            }
        }

        /// <summary>
        /// The stand-in's reply to a command on a management connection of the test's own.
        /// </summary>
        private string Ask(string sCommand)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", m_nPort))
            {
                // AutoFlush sends the command at once. The command ends with a carriage return
                // only.
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                writer.Write(sCommand + "\r");
                string sReply = string.Empty;
                // The reply is read byte by byte up to and including the prompt ">".
                while (!sReply.EndsWith(">"))
                {
                    sReply += (char)client.GetStream().ReadByte();
                }
                return sReply;
            }
        }

        /// <summary>
        /// Polls every 50 ms for up to nSeconds, then evaluates once more inside Assert.True, so a
        /// timeout fails the test.
        /// </summary>
        internal static void Until(Func<bool> condition, int nSeconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < nSeconds)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}
