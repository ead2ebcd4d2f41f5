/*
 * Turns one instant of simulated state into the bytes of one output telegram. GenerateTelegram
 * formats the NMEA position, course, time, heading and depth sentences itself. It passes every
 * attitude type to AttitudeTelegram, and every navigation, time, custom and replay type to
 * NavigationTelegram, returning their bytes unchanged. The NMEA sentences are built from small
 * formatters that all use the invariant culture, so decimal points are dots whatever the locale,
 * and each sentence gets its checksum and CR LF from Nmea.
 */
using System;
using System.Globalization;
using System.Text;
using Ixmebex.Communication;

namespace Generate2
{
    /// <summary>
    /// Builds the bytes of each telegram type from the simulated values. Each family of formats
    /// has its own methods; GenerateTelegram picks by type.
    /// </summary>
    public static partial class TelegramGenerator
    {
        /// <summary>
        /// Every number and date here is formatted with this culture, because a current culture
        /// with comma decimals would split the comma-separated fields.
        /// </summary>
        private static readonly CultureInfo m_invariant = CultureInfo.InvariantCulture;

        // FAA mode indicator of NMEA 0183 v4.1 for each GPSFixQuality, in its value order.
        private const string m_FixModes = "NADPRFEMS";

        /// <summary>
        /// Multiplying m/s by this gives knots, since 1 m/s is 3600 / 1852, about 1.944 knots.
        /// </summary>
        private const double m_dKnotsPerMs = 3600.0 / 1852.0;

        /// <summary>
        /// True for the types that carry only time, which are sent once a second.
        /// </summary>
        public static bool IsTimeTelegram(TelegramTypes eType)
        {
            switch (eType)
            {
                case TelegramTypes.ZDA:
                case TelegramTypes.UTC_TRIMBLE:
                case TelegramTypes.UTC_000:
                case TelegramTypes.PPS:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The telegram of the given type, or null for a type that sends nothing. Angles are in
        /// degrees, distances in metres (depth positive down), velocities in m/s; timeInMessage
        /// is UTC.
        /// </summary>
        public static byte[] GenerateTelegram(TelegramTypes eType, double dPitch, double dRoll, double dHeading, double dDepth,
            double dWaterDepth, double dLat, double dLong, string sZone, double dEastVel, double dNorthVel, double dDepthVel,
            double dConvergence, double dCMG, double dSpeed, GPSFixQuality gpsQuality, Simulation sim, DateTime timeInMessage,
            TelegramSettings telegramSettings)
        {
            string sTelegram;
            // The types formatted here set sTelegram and fall through to the ASCII encoding at the
            // end; the attitude and navigation families return their own bytes directly.
            switch (eType)
            {
                case TelegramTypes.GGA:
                    sTelegram = Gga(timeInMessage, dLat, dLong, dDepth, gpsQuality);
                    break;
                case TelegramTypes.GLL:
                    // GLL's field order differs from GGA: the position comes first, then time,
                    // status and mode.
                    sTelegram = Nmea("GPGLL", LatLong(dLat, dLong), Time(timeInMessage), Status(gpsQuality), Mode(gpsQuality));
                    break;
                case TelegramTypes.RMC:
                    // Speed over ground in knots and course made good come before the date; the
                    // magnetic variation and its direction are left empty.
                    sTelegram = Nmea("GPRMC", Time(timeInMessage), Status(gpsQuality), LatLong(dLat, dLong), Number(dSpeed * m_dKnotsPerMs, "0.00"),
                        Number(Angle(dCMG), "0.00"), timeInMessage.ToString("ddMMyy", m_invariant), "", "", Mode(gpsQuality));
                    break;
                case TelegramTypes.VTG:
                    // A GGA follows the VTG in the same telegram; VTGONLY sends the VTG alone.
                    sTelegram = Vtg(dCMG, dSpeed, gpsQuality) + Gga(timeInMessage, dLat, dLong, dDepth, gpsQuality);
                    break;
                case TelegramTypes.VTGONLY:
                    sTelegram = Vtg(dCMG, dSpeed, gpsQuality);
                    break;
                case TelegramTypes.ZDA:
                    // The local zone hours and minutes are both 00, because the time is UTC.
                    sTelegram = Nmea("GPZDA", Time(timeInMessage), timeInMessage.ToString("dd,MM,yyyy", m_invariant), "00", "00");
                    break;
                case TelegramTypes.HEHDT:
                    sTelegram = Hdt(dHeading);
                    break;
                case TelegramTypes.HCHDM:
                    // The heading is sent as given and marked M; no variation is applied.
                    sTelegram = Nmea("HCHDM", Number(Angle(dHeading), "0.00"), "M");
                    break;
                case TelegramTypes.GGA_HDT:
                    // The appended HDT uses the talker GP instead of HE.
                    sTelegram = Gga(timeInMessage, dLat, dLong, dDepth, gpsQuality) + Hdt(dHeading, "GP");
                    break;
                case TelegramTypes.DBS:
                    // Depth below the surface is the water depth itself.
                    sTelegram = Nmea("SDDBS", DepthUnits(dWaterDepth));
                    break;
                case TelegramTypes.DBT:
                    // The transducer is on the vehicle, at its depth.
                    sTelegram = Nmea("SDDBT", DepthUnits(dWaterDepth - dDepth));
                    break;
                case TelegramTypes.SDDPT:
                    // Depth below the transducer and the transducer's offset below the surface.
                    sTelegram = Nmea("SDDPT", Number(dWaterDepth - dDepth, "0.0"), Number(dDepth, "0.0"));
                    break;
                case TelegramTypes.TSS1:
                case TelegramTypes.TSS2:
                case TelegramTypes.TSS3:
                case TelegramTypes.MERIDIAN:
                case TelegramTypes.EM1000:
                case TelegramTypes.EM3000:
                case TelegramTypes.PASHRTSS:
                case TelegramTypes.PASHRTB:
                case TelegramTypes.PRDID:
                case TelegramTypes.PHOCT:
                case TelegramTypes.OCTANS_STD1:
                case TelegramTypes.JAVAD_ATT:
                case TelegramTypes.PANZHRP:
                case TelegramTypes.SON2_INSNAV:
                case TelegramTypes.PSON1:
                case TelegramTypes.PSON2:
                case TelegramTypes.SKR82:
                case TelegramTypes.SGB:
                case TelegramTypes.SGB_ASCII6:
                case TelegramTypes.SGB_ASCII10:
                case TelegramTypes.PISCES:
                case TelegramTypes.SONDEP:
                case TelegramTypes.PSONDEP:
                case TelegramTypes.PSXN10:
                case TelegramTypes.PSXN23:
                case TelegramTypes.MDL2:
                case TelegramTypes.CDL1:
                case TelegramTypes.DIGILOG:
                case TelegramTypes.MIDASSVX2DEPTH:
                case TelegramTypes.XDEPTH:
                    // These bytes are returned as they are, without the ASCII encoding below.
                    return AttitudeTelegram(eType, dPitch, dRoll, dHeading, dDepth, dWaterDepth, dLat, dLong, dDepthVel, dCMG, dSpeed,
                        gpsQuality, timeInMessage, telegramSettings);
                case TelegramTypes.DVLSONDV:
                case TelegramTypes.DVLASONDV:
                case TelegramTypes.DVLPD4:
                case TelegramTypes.DVLPD5:
                case TelegramTypes.PSSIROV:
                case TelegramTypes.PSONPD:
                case TelegramTypes.XPOS:
                case TelegramTypes.MINIPOS1:
                case TelegramTypes.PSONALL:
                case TelegramTypes.PSONSUR:
                case TelegramTypes.PSONLOBS:
                case TelegramTypes.SSB:
                case TelegramTypes.ERA:
                case TelegramTypes.LNAV:
                case TelegramTypes.LNAVUTC:
                case TelegramTypes.NAV:
                case TelegramTypes.NAVQUAL:
                case TelegramTypes.DXMAT:
                case TelegramTypes.SOLSTICE:
                case TelegramTypes.HNAV:
                case TelegramTypes.WINSON:
                case TelegramTypes.UTC_TRIMBLE:
                case TelegramTypes.UTC_000:
                case TelegramTypes.PPS:
                case TelegramTypes.CUSTOM:
                case TelegramTypes.REPLAY:
                    // Only this family is also given the Simulation and the velocities, the zone
                    // and the convergence.
                    return NavigationTelegram(eType, dPitch, dRoll, dHeading, dDepth, dWaterDepth, dLat, dLong, sZone, dEastVel, dNorthVel,
                        dDepthVel, dConvergence, dCMG, dSpeed, gpsQuality, sim, timeInMessage, telegramSettings);
                default:
                    // Unknown types give null, not an empty array.
                    return null;
            }
            // ASCII is enough because every field built here uses only digits, letters and
            // punctuation.
            return Encoding.ASCII.GetBytes(sTelegram);
        }

        #region NMEA 0183

        /// <summary>
        /// "$" + the fields joined by commas + "*" + the XOR checksum of the characters between
        /// "$" and "*" in two hex digits + CR LF.
        /// </summary>
        private static string Nmea(params string[] fields)
        {
            // For example, the fields GPHDT, 123.45 and T give "$GPHDT,123.45,T" before the
            // checksum suffix.
            string sSentence = "$" + string.Join(",", fields);
            return sSentence + DataFormatters.GetNMEAChecksumString(sSentence) + "\r\n";
        }

        /// <summary>
        /// The integer value of the fix quality is the GGA quality field, and Mode uses the same
        /// value as an index. The altitude is minus the depth, so a depth of 12.5 m gives -12.50.
        /// </summary>
        private static string Gga(DateTime time, double dLat, double dLong, double dDepth, GPSFixQuality gpsQuality)
        {
            // 10 satellites, HDOP 1.0, antenna altitude above the geoid (minus the depth), geoid
            // separation 0; no differential age or station.
            return Nmea("GPGGA", Time(time), LatLong(dLat, dLong), ((int)gpsQuality).ToString(m_invariant), "10", "1.0",
                Number(-dDepth, "0.00"), "M", "0.0", "M", "", "");
        }

        private static string Vtg(double dCMG, double dSpeed, GPSFixQuality gpsQuality)
        {
            // This sends the true course, an empty magnetic course, and then the speed in knots
            // and in km/h (m/s × 3.6); 1 m/s gives 1.94 N and 3.60 K.
            return Nmea("GPVTG", Number(Angle(dCMG), "0.00"), "T", "", "M", Number(dSpeed * m_dKnotsPerMs, "0.00"), "N",
                Number(dSpeed * 3.6, "0.00"), "K", Mode(gpsQuality));
        }

        /// <summary>
        /// The talker defaults to HE, giving HEHDT.
        /// </summary>
        private static string Hdt(double dHeading, string sTalker = "HE")
        {
            return Nmea(sTalker + "HDT", Number(Angle(dHeading), "0.00"), "T");
        }

        private static string Time(DateTime time)
        {
            // The time uses the 24-hour clock to hundredths of a second, so 14:05:09 gives
            // 140509.00.
            return time.ToString("HHmmss.ff", m_invariant);
        }

        /// <summary>
        /// "ddmm.mmmmm,N,dddmm.mmmmm,E" (four fields).
        /// </summary>
        private static string LatLong(double dLat, double dLong)
        {
            // The numbers are unsigned and the signs go into the hemisphere letters, so longitude
            // -1.20 gives 00112.00000,W.
            return DegreesMinutes(dLat, 2) + (dLat < 0 ? ",S," : ",N,") + DegreesMinutes(dLong, 3) + (dLong < 0 ? ",W" : ",E");
        }

        private static string DegreesMinutes(double dDegrees, int nDegreeDigits)
        {
            // Rounded as a whole number of minutes first, so 59.999999' never prints as 60'.
            double dMinutes = Math.Round(Math.Abs(dDegrees) * 60.0, 5);
            int nDegrees = (int)(dMinutes / 60.0);
            // Latitude 50.78 gives 3046.8 minutes, which is 50 degrees and 46.8 minutes, printed
            // "5046.80000". Longitudes use three degree digits.
            return nDegrees.ToString(new string('0', nDegreeDigits), m_invariant) + Number(dMinutes - nDegrees * 60.0, "00.00000");
        }

        /// <summary>
        /// A depth in feet, metres and fathoms: "f.f,f,m.m,M,F.F,F" (six fields).
        /// </summary>
        private static string DepthUnits(double dMetres)
        {
            // Feet are metres / 0.3048 and fathoms are metres / 1.8288, so 10 m gives
            // 32.8,f,10.0,M,5.5,F.
            return Number(dMetres / 0.3048, "0.0") + ",f," + Number(dMetres, "0.0") + ",M," + Number(dMetres / 1.8288, "0.0") + ",F";
        }

        private static string Status(GPSFixQuality gpsQuality)
        {
            // Every fix quality except FixNotAvailable counts as valid, A.
            return gpsQuality == GPSFixQuality.FixNotAvailable ? "V" : "A";
        }

        private static string Mode(GPSFixQuality gpsQuality)
        {
            // The integer value of the enum indexes m_FixModes, so it must stay within 0 to 8 and
            // keep the order of the letters.
            return m_FixModes[(int)gpsQuality].ToString();
        }

        #endregion

        /// <summary>
        /// An angle rounded to the 0.01 degree that telegrams show and brought into [0, 360).
        /// </summary>
        private static double Angle(double dDegrees)
        {
            // Rounding before the wrap keeps 359.996 from printing as 360.00: it rounds to 360.00,
            // which % 360 turns into 0. Adding 360 and taking % again maps negatives, so -10
            // becomes 350.
            return (Math.Round(dDegrees, 2) % 360.0 + 360.0) % 360.0;
        }

        private static string Number(double dValue, string sFormat)
        {
            // Format strings such as "0.00" round to that many places.
            return dValue.ToString(sFormat, m_invariant);
        }
    }
}
