using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Ixmebex.Communication;
using Ixmebex.Helpers;
using Xunit;
using static Generate2.Tests.NSHTests;

namespace Generate2.Tests
{
    /// <summary>
    /// The hub link under Xvfb: OutputControl built as Form1 builds it, against the hub
    /// stand-in on 127.0.0.1:4000 (the port Initialize connects to); then the slot rules of
    /// TelegramConfig's scheduled path.
    /// </summary>
    public class HubLinkTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        readonly List<string> m_Printed = new List<string>();
        Process m_Hub;

        static T F<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);

        static Simulation NewSimulation() => new Simulation(new LatLong(), new FixedSine(), new FixedSine(), new FixedSine(), new FixedSine(), null);

        [Fact]
        public void OutputControlKeepsTimeWithTheHubAndSendsItsRowsAtTheirSlots()
        {
            Properties.Settings.Default.NSHAddress = "127.0.0.1";
            OutputControl output = new OutputControl();
            StartHub();
            output.Initialize();
            output.SetSimulation(NewSimulation());
            GenerateTimeProvider tp = F<GenerateTimeProvider>(output, "m_timeProvider");
            Multimedia.Timer tms = F<Multimedia.Timer>(output, "m_mmTmsTimer");
            CommunicationFactory comms = F<CommunicationFactory>(output, "m_communication");
            try
            {
                // A .gen file's rows, loaded as at start, before the hub has listed its ports: they connect when it does.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(@"<Outputs><TelegramConfig Type='GGA' SerialName='NSH\1A' SerialBaud='BAUD19200' TelegramRate='5' /><TelegramConfig Type='PPS' SerialName='NSH\3A' IsTrigger='true' TelegramRate='1' /></Outputs>");
                output.Import(doc.DocumentElement);
                Until(() => tms.IsRunning);
                Until(() => Math.Abs(HubSeconds() - (PCInstrumentTime.Now.Ticks - tp.LatestDifference) / 1e7) < 0.05);
                TriggerConfigurationForm trigger = new TriggerConfigurationForm(new TelegramConfig(NewSimulation(), comms, tp), comms);
                Assert.Equal(new[] { @"NSH\3A", @"NSH\3B" }, F<ComboBox>(trigger, "m_TriggerCombo").Items.Cast<string>());
                Until(() => Sent(@"NSH\1A").Length >= 8 && Sent(@"NSH\3A").Length >= 2);
                AssertSlots(Sent(@"NSH\1A"), 0.2, tp);
                AssertSlots(Sent(@"NSH\3A"), 1, null);

                // The Serial dialog's change of framing reopens the port.
                ((TelegramConfig)F<XPTable.Models.TableModel>(output, "tableModel1").Rows[0].Tag).SetPortSettings(ePortSettings.O_8_2);
                Until(() => Lines(@"NSH\1A settings: 19200,8,O,2").Any());
                int nSent = Sent(@"NSH\1A").Length;
                Until(() => Sent(@"NSH\1A").Length > nSent + 3);

                // A stopped hub stops the TMS timer; back with its clock restarted, the row's framing is
                // sent again and the slots follow the new clock.
                m_Hub.Kill();
                Until(() => !tms.IsRunning, 30);
                StartHub();
                Until(() => tms.IsRunning && Sent(@"NSH\1A").Length >= 5 && Lines(@"NSH\1A settings: 19200,8,O,2").Any(), 30);
                Until(() => Math.Abs(HubSeconds() - (PCInstrumentTime.Now.Ticks - tp.LatestDifference) / 1e7) < 0.05);
                AssertSlots(Sent(@"NSH\1A"), 0.2, tp);

                output.Close();
                int nControl = Lines("control:").Length;
                Thread.Sleep(1500);
                Assert.Equal(nControl, Lines("control:").Length);
            }
            finally
            {
                F<Ixmebex.NSH.NavigationSensorHub>(output, "m_nsh").UnInitialise();
                comms.Close();
                m_Hub.Kill();
            }
        }

        [Theory]
        [InlineData(0, "1000.2 1000.4 1000.6 1000.8 1001 1001.2 1001.4 1001.6 500.2 500.4 500.6 500.8 501")]
        [InlineData(250, "1000.25 1000.45 1000.65 1000.85 1001.05 1001.25 1001.45 500.25 500.45 500.65 500.85 501.05")]
        public void SlotsAreWholePeriodsOfTheHubClockSentOnceAndChosenAfreshWhenItStepsBack(double dLatencyMs, string sSlots)
        {
            GenerateTimeProvider tp = new GenerateTimeProvider();
            TelegramConfig config = new TelegramConfig(TelegramTypes.GGA, NewSimulation(), new CommunicationFactory(tp, false), tp) { Latency = dLatencyMs };
            HubPort port = new HubPort(tp);
            typeof(TelegramConfig).GetField("m_commDevice", Any).SetValue(config, port);
            MethodInfo tick = typeof(TelegramConfig).GetMethod("mmTimer_Tick", Any);
            // The hub's clock at 1000 s (twice), at 1000.5 s, then back at 500 s; 5 Hz, 100 ms ahead.
            foreach (double dHub in new[] { 1000, 1000, 1000.5, 500 })
            {
                tp.NewTimeOffsetHandler(port.TimestampOriginatorUID, new InstrumentTime((long)(dHub * 1e7), port.TimestampOriginatorUID), new CommonTime(DateTime.UtcNow), InstrumentTime.MinValue, true);
                tick.Invoke(config, new object[] { null, EventArgs.Empty });
            }
            Assert.Equal(sSlots, string.Join(" ", port.Sent.Select(s => (s.Item1.Ticks / 1e7m).ToString("0.##", Inv))));
            // Each carries the UTC of its whole-period slot, the latency earlier.
            Assert.All(port.Sent, s => Assert.StartsWith("$GPGGA," + (s.Item3 - TimeSpan.FromMilliseconds(dLatencyMs)).ToString("HHmmss.ff", Inv) + ",", s.Item2));
        }

        /// <summary>A hub port that records what the scheduled path hands it, with the UTC of that hub time.</summary>
        class HubPort : StandardSerial
        {
            public readonly List<Tuple<InstrumentTime, string, DateTime>> Sent = new List<Tuple<InstrumentTime, string, DateTime>>();
            readonly GenerateTimeProvider m_tp;
            public HubPort(GenerateTimeProvider tp) : base(@"NSH\1A", 9600) { m_tp = tp; }
            public override long TimestampOriginatorUID => 42;
            public override bool Transmit(byte[] bytes, InstrumentTime time)
            {
                Sent.Add(Tuple.Create(time, Encoding.ASCII.GetString(bytes), m_tp.ConvertNSHTimeToUTC(time)));
                return true;
            }
        }

        /// <summary>
        /// Each telegram left the hub within 50 ms of a whole period of its clock, no slot twice;
        /// a GGA carries the UTC of its slot.
        /// </summary>
        static void AssertSlots(Tuple<double, string>[] sent, double dPeriod, GenerateTimeProvider tp)
        {
            double[] slots = sent.Select(s => Math.Round(s.Item1 / dPeriod) * dPeriod).ToArray();
            Assert.All(sent.Zip(slots, (s, slot) => s.Item1 - slot), d => Assert.InRange(d, -0.05, 0.05));
            Assert.Equal(slots.Length, slots.Distinct().Count());
            for (int i = 0; tp != null && i < slots.Length; i++)
            {
                DateTime utc = tp.ConvertNSHTimeToUTC(new InstrumentTime((long)Math.Round(slots[i] * 1e7), tp.LatestNSHTime.Originator));
                Assert.StartsWith("$GPGGA," + utc.ToString("HHmmss.ff", Inv) + ",", sent[i].Item2);
            }
        }

        /// <summary>What the stand-in printed as sent from a port: hub seconds and text.</summary>
        Tuple<double, string>[] Sent(string sPort)
        {
            return Lines(sPort + " out at ").Select(l => l.Substring(l.IndexOf(" out at ") + 8))
                .Select(l => Tuple.Create(double.Parse(l.Substring(0, l.IndexOf(':')), Inv), l.Substring(l.IndexOf(" | ") + 3))).ToArray();
        }

        string[] Lines(string sText)
        {
            lock (m_Printed)
            {
                return m_Printed.Where(l => l.Contains(sText)).ToArray();
            }
        }

        void StartHub()
        {
            lock (m_Printed)
            {
                m_Printed.Clear();
            }
            string sExe = Path.Combine(Path.GetDirectoryName(typeof(HubLinkTests).Assembly.Location), "NSHStandIn.exe");
            m_Hub = Process.Start(new ProcessStartInfo("mono", "\"" + sExe + "\" 4000") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            m_Hub.OutputDataReceived += (o, e) => { lock (m_Printed) m_Printed.Add(e.Data ?? string.Empty); };
            m_Hub.BeginOutputReadLine();
            Until(() => Lines("listening").Any() || m_Hub.HasExited);
            Assert.False(m_Hub.HasExited);
        }

        /// <summary>The hub's clock, from its $PSONTMS reply on a connection of the test's own.</summary>
        static double HubSeconds()
        {
            using (TcpClient client = new TcpClient("127.0.0.1", 4000))
            {
                NetworkStream stream = client.GetStream();
                stream.Write(Encoding.ASCII.GetBytes("tms\r"), 0, 4);
                string sReply = string.Empty;
                while (!sReply.EndsWith(">"))
                {
                    sReply += (char)stream.ReadByte();
                }
                return double.Parse(sReply.Split(',')[1], Inv);
            }
        }
    }
}
