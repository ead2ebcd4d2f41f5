/*
 * Checks the telegram generator's output exactly for attitude, motion and depth types, all built
 * from one fixed set of inputs at a fixed UTC time. Make builds a telegram with either default
 * settings or with every setting these types read changed. Nmea frames the expected bodies, and
 * results are compared as ASCII text, or as bytes for the binary types. Two tests go further: one
 * has TelegramConfig send a TSS1 telegram from a Simulation over UDP, and one feeds a SON2
 * telegram into a Simulation and reads back the attitude it recovers.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Ixmebex.Communication;
using Xunit;

namespace Generate2.Tests
{
    /// <summary>
    /// The attitude, motion and depth telegrams. Pitch -10.5, roll 20.25, heading 123.456,
    /// depth 12.3, water depth 100, depth rate -0.5, course 90 at 2 m/s; the Simulation and
    /// TelegramConfig cases need a display (Xvfb) and the UDP case the loopback namespace.
    /// </summary>
    public class TelegramAttitudeTests
    {
        /// <summary>
        /// The time appears in the telegrams as 030405.678, or cut to 030405.67 where only
        /// hundredths are sent.
        /// </summary>
        static readonly DateTime m_time = new DateTime(2024, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc);

        static byte[] Make(TelegramTypes eType, bool bAlt, double dHeading = 123.456)
        {
            // bAlt: every setting these types read changed from its default.
            TelegramSettings settings = !bAlt ? new TelegramSettings() : new TelegramSettings
            {
                PRDIDNoHeading = true, AHRSSettled = true, PHOCTValidUTC = false, XDEPTHSD = 0.25, TSSSettings = TSSFlags.Custom,
                TSSStatusChar = 'h', TSSHeadingStatusChar = 'f', JAVADParameters = new JavadParams { PitchRMS = 0.2, ABFixed = false }
            };
            // Pitch, roll, heading, depth and water depth come first. 90 and 2 near the end are
            // the course and speed given in the summary.
            return TelegramGenerator.GenerateTelegram(eType, -10.5, 20.25, dHeading, 12.3, 100, 50.5, -1.25, "30U", 0.3, 0.4, -0.5, 0, 90, 2,
                GPSFixQuality.RTKFloat, null, m_time, settings);
        }

        /// <summary>Each "|"-separated body as "$body*hh" CR LF, hh the XOR of the body.</summary>
        static string Nmea(string sBodies)
        {
            // The checksum is the XOR of every body character as two upper-case hex digits. For
            // example, the body "A" gives 0x41, written "41".
            return string.Concat(sBodies.Split('|').Select(b => "$" + b + "*" + b.Aggregate(0, (x, c) => x ^ c).ToString("X2") + "\r\n"));
        }

        static Simulation NewSimulation()
        {
            // Every motion pattern is a FixedSine and the position is a default LatLong, so only
            // settings such as AmplitudeOffset move the values.
            return new Simulation(new LatLong(), new FixedSine(), new FixedSine(), new FixedSine(), new FixedSine(), null);
        }

        [Fact]
        public void TelegramConfigSendsTss1FromTheSimulationOnUdp()
        {
            // Binding to port 0 lets the system choose a free port. The port is read back from
            // LocalEndPoint to become the telegram's destination.
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // If no datagram arrives, Receive throws after 3 s instead of blocking the test.
                receiver.Client.ReceiveTimeout = 3000;
                GenerateTimeProvider timeProvider = new GenerateTimeProvider();
                // Fixed patterns at 0 with offset scale 1: the row's offset makes pitch, roll, heading and depth 2.
                TelegramConfig config = new TelegramConfig(TelegramTypes.TSS1, NewSimulation(), new CommunicationFactory(timeProvider, false), timeProvider)
                {
                    AmplitudeOffset = 2
                };
                Assert.True(config.CreatePort(new NetworkSettings(IPAddress.Loopback, IPAddress.Loopback,
                    ((IPEndPoint)receiver.Client.LocalEndPoint).Port, eNetworkType.Unicast)));
                IPEndPoint from = null;
                // Only the first datagram is checked. Disconnect then stops the config from
                // sending more.
                byte[] received = receiver.Receive(ref from);
                config.Disconnect();
                Assert.Equal(":000000 -0200G 0200  0200\r\n", Encoding.ASCII.GetString(received));
            }
        }

        [Theory]
        [InlineData(GPSFlags.None, "")]
        [InlineData(GPSFlags.VTGGGA, "$GPVTG$GPGGA")]
        [InlineData(GPSFlags.GGA, "$GPGGA")]
        public void Son2FeedsTheSimulationsLodestarInput(GPSFlags eFlags, string sFollowing)
        {
            // A heading of 359.9996 is sent as 000000 in the first line, after the roll 020250 and
            // the pitch -010500, which carry 20.25 and -10.5 in thousandths.
            byte[] son2 = TelegramGenerator.GenerateTelegram(TelegramTypes.SON2_INSNAV, -10.5, 20.25, 359.9996, 12.3, 100, 50.5, -1.25, "30U", 0, 0, 0, 0,
                90, 2, GPSFixQuality.RTKFloat, null, m_time, new TelegramSettings { GPSSettings = eFlags });
            string[] lines = Encoding.ASCII.GetString(son2).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(":030405678 020250-010500 000000 0", lines[0]);
            // The first six characters of each following line name its sentence. GPSSettings
            // decides which sentences follow the SON2 line.
            Assert.Equal(sFollowing, string.Concat(lines.Skip(1).Select(l => l.Substring(0, 6))));

            Simulation sim = NewSimulation();
            // With EnableLSITL set, ReceiveData takes the telegram in as the simulation's input.
            sim.EnableLSITL = true;
            sim.ReceiveData(son2);
            double dPitch, dRoll, dHeading, d, dCMG;
            string sZone;
            // Only pitch, roll and heading are kept. Every other out parameter is written into the
            // shared d.
            sim.GetValues(m_time, out dPitch, out d, out dRoll, out d, out dHeading, out d, out d, out d, out d, out d, out d, out d, out d,
                out d, out dCMG, out d, out sZone);
            // The heading reads 0, matching the rounded telegram rather than the 359.9996 it was
            // built from.
            Assert.Equal(new[] { -10.5, 20.25, 0 }, new[] { dPitch, dRoll, dHeading });
        }

        [Theory]
        [InlineData(TelegramTypes.TSS2, true, ":000000 -1230h 1990 -1050 12346f\r\n")]
        [InlineData(TelegramTypes.TSS3, false, ":000000 -1230G 1990 -1050 12346G  0050\r\n")]
        [InlineData(TelegramTypes.MERIDIAN, false, ":000000 -1230G 1990 -1050\r\n", "HEHDT,123.46,T")]
        public void TssFamilyCarriesHeaveStatusTssRollPitchAndHeading(TelegramTypes eType, bool bAlt, string sExpected, string sNmea = null)
        {
            // MERIDIAN appends a framed heading sentence to its TSS-style line, so the expected
            // text joins both parts.
            Assert.Equal(sExpected + (sNmea == null ? "" : Nmea(sNmea)), Encoding.ASCII.GetString(Make(eType, bAlt)));
        }

        [Theory]
        [InlineData(TelegramTypes.EM1000, 0x00)]
        [InlineData(TelegramTypes.EM3000, 0x90)]
        public void EmBinaryAttitudeIsLittleEndianHundredths(TelegramTypes eType, int nStatus)
        {
            byte[] em = Make(eType, false);
            // After the two leading bytes come little-endian 16-bit values in hundredths: roll
            // 20.25 becomes 2025, pitch -10.5 becomes -1050, and heading 123.456 becomes 12346
            // after rounding, read unsigned.
            Assert.Equal(new int[] { nStatus, 0x90, 2025, -1050, -1230, 12346 }, new int[] { em[0], em[1], BitConverter.ToInt16(em, 2),
                BitConverter.ToInt16(em, 4), BitConverter.ToInt16(em, 6), BitConverter.ToUInt16(em, 8) });
        }

        /// <summary>
        /// Headings wrap into 0 to 360: -0.5 is sent as 359.5, and 359.96 is sent as 000.0 rather
        /// than 360.0.
        /// </summary>
        [Theory]
        [InlineData(TelegramTypes.SGB_ASCII6, 123.456, "123.3\r\n")]
        [InlineData(TelegramTypes.SGB_ASCII10, -0.5, "359.5\r\n")]
        [InlineData(TelegramTypes.SGB_ASCII10, 359.96, "000.0\r\n")]
        [InlineData(TelegramTypes.SKR82, 123.456, "D3-04")]
        [InlineData(TelegramTypes.SGB, 359.95, "00-00")]
        public void GyroHeadingsCountWholeSteps(TelegramTypes eType, double dHeading, string sExpected)
        {
            byte[] telegram = Make(eType, false, dHeading);
            // SKR82 and SGB are binary, so they are compared as hyphen-separated hex bytes. The
            // other types are compared as ASCII.
            Assert.Equal(sExpected, eType == TelegramTypes.SKR82 || eType == TelegramTypes.SGB ? BitConverter.ToString(telegram) : Encoding.ASCII.GetString(telegram));
        }

        /// <summary>
        /// The bAlt cases show the settings at work: PRDIDNoHeading empties the heading field,
        /// PHOCTValidUTC false turns the T after the time into F, and XDEPTHSD adds 0.25 to XDEPTH.
        /// </summary>
        [Theory]
        [InlineData(TelegramTypes.PASHRTSS, false, "PASHR,030405.678,123.46,T,19.90,-10.50,-12.30,,,,2,")]
        [InlineData(TelegramTypes.PASHRTB, false, "PASHR,030405.678,123.46,T,20.25,-10.50,-12.30,,,,2,")]
        [InlineData(TelegramTypes.PRDID, false, "PRDID,-10.50,20.25,123.46,V")]
        [InlineData(TelegramTypes.PRDID, true, "PRDID,-10.50,20.25,,A")]
        [InlineData(TelegramTypes.PHOCT, false, "PHOCT,01,030405.678,T,00,123.460,T,+20.250,T,-10.500,T,-12.300,T,-12.300,+0.000,+0.000,+0.500,+1.669,-1.103,+0.000")]
        [InlineData(TelegramTypes.PHOCT, true, "PHOCT,01,030405.678,F,00,123.460,T,+20.250,T,-10.500,T,-12.300,T,-12.300,+0.000,+0.000,+0.500,+1.669,-1.103,+0.000")]
        [InlineData(TelegramTypes.OCTANS_STD1, false, "PHTRO,10.50,P,20.25,T|HEHDT,123.46,T")]
        [InlineData(TelegramTypes.JAVAD_ATT, true, "GPATT,030405.67,123.46,-10.50,20.25,0.10,0.20,0.10,0,1,1")]
        [InlineData(TelegramTypes.PANZHRP, false, "PANZHRP,123.46,20.25,-10.50")]
        [InlineData(TelegramTypes.PSXN10, false, "PSXN,10,,0.353429,-0.183260,12.30")]
        [InlineData(TelegramTypes.PSXN23, false, "PSXN,23,20.25,-10.50,123.46,12.30")]
        [InlineData(TelegramTypes.PSON2, false, "PSON2,030405.67,5030.00000,N,00115.00000,W,123.46,20.25,-10.50,12.30")]
        [InlineData(TelegramTypes.PISCES, false, "PISCES,87.70")]
        [InlineData(TelegramTypes.PSONDEP, false, "PSONDEP,12.30")]
        [InlineData(TelegramTypes.XDEPTH, true, "XDEPTH,12.30,0.25")]
        public void NmeaAttitudeAndDepthSentences(TelegramTypes eType, bool bAlt, string sBodies)
        {
            // Each case lists only bodies, and Nmea adds the "$", the checksum and CR LF to each
            // before the comparison.
            Assert.Equal(Nmea(sBodies), Encoding.ASCII.GetString(Make(eType, bAlt)));
        }
    }
}
