/*
 * Checks the generator's DVL, position, time and custom telegrams, all built by Make from one set
 * of inputs. A case can shift the time by whole seconds or change the fix quality and water depth.
 * Binary PD ensembles are decoded field by field at fixed offsets, and their ASCII form is turned
 * back into bytes first. Text telegrams are read as Latin-1 and compared with bodies framed by
 * Nmea. The last test checks the rate TelegramConfig keeps for time telegrams.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace Generate2.Tests
{
    /// <summary>
    /// The DVL, position and navigation, time and custom telegrams. Pitch 1.5,
    /// roll -2.25, heading 370.5, depth 12.34, water depth 100.5, at 0 N 3 E (zone 31N: northing 0,
    /// easting 500000), east 0.3, north -0.4 and depth rate -0.5 m/s, course 90 at 0.5 m/s, RTK float.
    /// </summary>
    public class TelegramNavigationTests
    {
        static readonly DateTime m_time = new DateTime(2024, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc);

        /// <summary>
        /// nSecond replaces the 5 seconds of m_time, so nSecond 6 makes the telegram one second
        /// later.
        /// </summary>
        static byte[] Make(TelegramTypes eType, TelegramSettings settings, int nSecond = 5, GPSFixQuality eQuality = GPSFixQuality.RTKFloat,
            double dWaterDepth = 100.5)
        {
            return TelegramGenerator.GenerateTelegram(eType, 1.5, -2.25, 370.5, 12.34, dWaterDepth, 0, 3, "31N", 0.3, -0.4, -0.5, 0, 90, 0.5,
                eQuality, null, m_time.AddSeconds(nSecond - 5), settings ?? new TelegramSettings());
        }

        static string Text(byte[] telegram)
        {
            // Code page 28591 (Latin-1) maps every byte to one character, so bytes such as 0xFF
            // survive as text.
            return Encoding.GetEncoding(28591).GetString(telegram);
        }

        /// <summary>"$body*hh" CR LF, hh the XOR of the body.</summary>
        static string Nmea(string sBody)
        {
            return "$" + sBody + "*" + sBody.Aggregate(0, (x, c) => x ^ c).ToString("X2") + "\r\n";
        }

        [Theory]
        [InlineData(TelegramTypes.DVLPD4, DVLTelegramMode.Binary)]
        [InlineData(TelegramTypes.DVLPD5, DVLTelegramMode.Binary)]
        [InlineData(TelegramTypes.DVLPD5, DVLTelegramMode.ASCII)]
        public void PdEnsembleDecodes(TelegramTypes eType, DVLTelegramMode eFormat)
        {
            byte[] pd = Make(eType, new TelegramSettings { DVLTelegramFormat = eFormat });
            if (eFormat == DVLTelegramMode.ASCII)
            {
                Assert.EndsWith("\r\n", Text(pd));
                // The ASCII form is two hex digits per byte followed by CR LF. For length 2N + 2,
                // Length / 2 - 1 gives N pairs to parse back into bytes.
                pd = Enumerable.Range(0, pd.Length / 2 - 1).Select(i => Convert.ToByte(Text(pd).Substring(2 * i, 2), 16)).ToArray();
            }
            bool bPd5 = eType == TelegramTypes.DVLPD5;
            // Bytes before the checksum: 86 for PD5 and 45 for PD4. The array adds a 2-byte
            // checksum after them.
            int nCount = bPd5 ? 86 : 45;
            Func<int, int> s16 = i => BitConverter.ToInt16(pd, i);
            Assert.Equal(nCount + 2, pd.Length);
            // The header is 0x7D, then the format byte (1 for PD5), the count as a 16-bit value,
            // and byte 4.
            Assert.Equal(new[] { 0x7D, bPd5 ? 1 : 0, nCount, 0xE3 }, new[] { pd[0], pd[1], s16(2), pd[4] });
            // Bottom velocities (mm/s), four vertical ranges (cm), status; water velocities bad in bottom lock.
            Assert.Equal(new[] { 300, -400, 500, 0, 8816, 8816, 8816, 8816 }, Enumerable.Range(0, 8).Select(i => s16(5 + 2 * i)));
            Assert.Equal(new[] { 0, -32768, -32768, -32768, -32768 }, new[] { pd[21], s16(22), s16(24), s16(26), s16(28) });
            // Bytes 35 to 38 hold the time of m_time: 3, 4, 5 and 67 hundredths, from
            // 03:04:05.678.
            Assert.Equal(new[] { 3, 4, 5, 67 }, pd.Skip(35).Take(4).Select(b => (int)b));
            Assert.Equal(new[] { 1500, 0 }, new[] { s16(41), s16(43) });
            // The checksum is the sum of the first nCount bytes kept to 16 bits, stored
            // little-endian straight after them.
            Assert.Equal(pd.Take(nCount).Sum(b => (int)b) & 0xFFFF, BitConverter.ToUInt16(pd, nCount));
            // For PD5, depth 12.34 m gives 123 dm, and heading 370.5 wraps to 10.5, giving 1050
            // hundredths.
            if (bPd5)
            {
                // Salinity, depth (dm), pitch, roll, heading (0.01 degree), distance made good (dm) twice.
                Assert.Equal(new[] { 35, 123, 150, -225, 1050 }, new[] { pd[45], s16(46), s16(48), s16(50), s16(52) });
                Assert.Equal(new[] { 5000000, 0, -123, 0, 5000000, 0, -123, 0 }, Enumerable.Range(0, 8).Select(i => BitConverter.ToInt32(pd, 54 + 4 * i)));
            }
        }

        [Theory]
        [InlineData(DVLMode.BottomSearching, 0xAA, -32768)]
        [InlineData(DVLMode.WaterTrack, 0xAA, 300)]
        [InlineData(DVLMode.BadData, 0xFF, -32768)]
        public void PdModeMarksBottomAndWaterData(DVLMode eMode, int nStatus, int nWaterEast)
        {
            // Each mode changes the bottom east velocity, the first range, the status byte and the
            // water east velocity. -32768 marks a value as bad.
            byte[] pd = Make(TelegramTypes.DVLPD4, new TelegramSettings { DVLDataMode = eMode });
            Assert.Equal(new[] { -32768, 0, nStatus, nWaterEast }, new int[] { BitConverter.ToInt16(pd, 5), BitConverter.ToUInt16(pd, 13), pd[21], BitConverter.ToInt16(pd, 22) });
        }

        [Fact]
        public void PdRangeTheFieldCannotHoldIsSentAsNoBottom()
        {
            // A 1500.5 m water depth is 150050 cm, more than an unsigned 16-bit field's 65535.
            byte[] pd = Make(TelegramTypes.DVLPD4, null, dWaterDepth: 1500.5);
            // Bottom lock still, but the four vertical ranges say no bottom found rather than wrap.
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { (int)pd[21] }.Concat(Enumerable.Range(0, 4).Select(i => (int)BitConverter.ToUInt16(pd, 13 + 2 * i))));
        }

        /// <summary>
        /// WaterBottomToggle picks by second: at second 6 it sends bottom data and at second 5
        /// water data.
        /// </summary>
        [Theory]
        [InlineData(DVLMode.BottomLock, 5, "B,A,0.300,-0.400,0.500,88.16")]
        [InlineData(DVLMode.BottomSearching, 5, "B,V,,,,")]
        [InlineData(DVLMode.WaterTrack, 5, "W,A,0.300,-0.400,0.500,")]
        [InlineData(DVLMode.WaterBottomToggle, 6, "B,A,0.300,-0.400,0.500,88.16")]
        [InlineData(DVLMode.WaterBottomToggle, 5, "W,A,0.300,-0.400,0.500,")]
        [InlineData(DVLMode.BadData, 5, ",V,,,,")]
        public void SondvCarriesWhatTheDataModeMakesValid(DVLMode eMode, int nSecond, string sFields)
        {
            // The time field is built from nSecond, for example 030406.67 for second 6, matching
            // the shifted telegram time.
            Assert.Equal(Nmea("DVLSONDV,0304" + nSecond.ToString("00") + ".67," + sFields), Text(Make(TelegramTypes.DVLSONDV, new TelegramSettings { DVLDataMode = eMode }, nSecond)));
        }

        /// <summary>
        /// Heading 370.5 appears as 10.50, wrapped below 360. 0 N 3 E appear in degrees and minutes
        /// as 0000.00000,N and 00300.00000,E.
        /// </summary>
        [Theory]
        [InlineData(TelegramTypes.DVLASONDV, "DVLASONDV,030405.67,B,A,0.300,-0.400,0.500,88.16,10.50,1.50,-2.25,12.34")]
        [InlineData(TelegramTypes.PSSIROV, "PSSIROV,030405.67,0.300,-0.400,0.500,88.16")]
        [InlineData(TelegramTypes.XPOS, "XPOS,030405.67,0000.00000,N,00300.00000,E,12.34,1.50,0.75,45.0,0.25")]
        [InlineData(TelegramTypes.LNAV, "LNAV,0000.00000,N,00300.00000,E,12.34,10.50,1.50,-2.25,0.300,-0.400,-0.500")]
        [InlineData(TelegramTypes.NAVQUAL, "NAVQUAL,030405.67,0000.00000,N,00300.00000,E,12.34,10.50,90.00,0.500,5")]
        [InlineData(TelegramTypes.DXMAT, "DXMAT,030405.67,31N,0.00,500000.00,12.34,10.50")]
        [InlineData(TelegramTypes.SSB, "PSIMSSB,030405.67,B01,A,,U,N,M,0.00,500000.00,12.34,,N,,")]
        public void PositionAndNavigationSentences(TelegramTypes eType, string sBody)
        {
            // XPOSMajor, XPOSMinor, XPOSDir and XDEPTHSD appear only in the XPOS case: 1.50, 0.75,
            // 45.0 and 0.25.
            TelegramSettings settings = new TelegramSettings { XPOSMajor = 1.5, XPOSMinor = 0.75, XPOSDir = 45, XDEPTHSD = 0.25 };
            Assert.Equal(Nmea(sBody), Text(Make(eType, settings)));
        }

        /// <summary>
        /// 03:04:05.678 is named as the nearest second, 03:04:06. The Trimble form also changes its
        /// digit with the fix quality.
        /// </summary>
        [Theory]
        [InlineData(TelegramTypes.UTC_TRIMBLE, GPSFixQuality.RTKFloat, "UTC 24.01.02 03:04:06 4A\r\n")]
        [InlineData(TelegramTypes.UTC_TRIMBLE, GPSFixQuality.FixNotAvailable, "UTC 24.01.02 03:04:06 1A\r\n")]
        [InlineData(TelegramTypes.UTC_000, GPSFixQuality.RTKFloat, "UTC 24.01.02 03:04:06.000\r\n")]
        [InlineData(TelegramTypes.PPS, GPSFixQuality.RTKFloat, "\u00FF")]
        public void TimeTelegramsNameTheNearestSecond(TelegramTypes eType, GPSFixQuality eQuality, string sExpected)
        {
            Assert.Equal(sExpected, Text(Make(eType, null, 5, eQuality)));
        }

        /// <summary>
        /// With dynamic fields off the text is sent unchanged. With them on, known names between
        /// the delimiters are replaced in either case and unknown ones are kept. The NMEA flag adds
        /// "*hh" before any existing CR LF, or with a new CR LF.
        /// </summary>
        [Theory]
        [InlineData("A<DEPTH>B\r\n", false, false, "<>", "A<DEPTH>B\r\n")]
        [InlineData("A<depth>B<FOO>\r\n", false, true, "<>", "A12.34B<FOO>\r\n")]
        [InlineData("$XX,[HEADING],[LAT]\r\n", true, true, "[]", "$XX,10.50,0.0000000*04\r\n")]
        [InlineData("XX,1", true, false, "<>", "XX,1*1D\r\n")]
        public void CustomStringWithDynamicFieldsAndNmea(string sCustom, bool bNmea, bool bDynamic, string sDelimiter, string sExpected)
        {
            TelegramSettings settings = new TelegramSettings
            {
                CustomString = Encoding.ASCII.GetBytes(sCustom), CustomStringNMEA = bNmea, CustomStringDynamic = bDynamic, CustomStringDelimiter = sDelimiter
            };
            Assert.Equal(sExpected, Text(Make(TelegramTypes.CUSTOM, settings)));
        }

        [Theory]
        [InlineData(TelegramTypes.UTC_TRIMBLE, 1)]
        [InlineData(TelegramTypes.UTC_000, 1)]
        [InlineData(TelegramTypes.PPS, 1)]
        [InlineData(TelegramTypes.PSONLOBS, 5)]
        public void TimeTelegramsAreHeldAtOneHertz(TelegramTypes eType, double dRate)
        {
            // Reading and setting the rate needs no simulation, factory or time provider, so all
            // three are passed as null.
            TelegramConfig config = new TelegramConfig(eType, null, null, null);
            double dFirst = config.TelegramRate;
            // A near-zero rate is requested so the assertion can show the setter keeps the type's
            // fixed rate.
            config.TelegramRate = 0.0001;
            config.Disconnect();
            // PSONLOBS is not a time telegram, yet its rate also stays 5, so the rate check covers
            // it too.
            Assert.Equal(dRate == 1, TelegramGenerator.IsTimeTelegram(eType));
            Assert.Equal(new[] { dRate, dRate }, new[] { dFirst, config.TelegramRate });
        }
    }
}
