using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Generate2
{
    /// <summary>
    /// The DVL, position and navigation, time, custom and replay telegrams.
    /// </summary>
    public static partial class TelegramGenerator
    {
        // Latin-1 maps each byte to the char of the same number and back.
        internal static readonly Encoding m_Latin1 = Encoding.GetEncoding(28591);

        // The types whose layout no published description gives: each follows the plainest NMEA
        // sentence, addressed by the type's name and carrying these named values in this order.
        private static readonly Dictionary<TelegramTypes, string> m_NavigationFields = new Dictionary<TelegramTypes, string>
        {
            { TelegramTypes.DVLSONDV, "TIME,DVLREF,DVLSTATUS,VE,VN,VU,ALT" },
            { TelegramTypes.DVLASONDV, "TIME,DVLREF,DVLSTATUS,VE,VN,VU,ALT,HEADING,PITCH,ROLL,DEPTH" },
            { TelegramTypes.PSSIROV, "TIME,VE,VN,VU,ALT" },
            { TelegramTypes.PSONPD, "TIME,VE,VN,VU,ALT,HEADING,PITCH,ROLL,DEPTH" },
            { TelegramTypes.XPOS, "TIME,POSITION,DEPTH,XPOSMAJOR,XPOSMINOR,XPOSDIR,DEPTHSD" },
            { TelegramTypes.MINIPOS1, "TIME,POSITION,DEPTH,HEADING,PITCH,ROLL,EASTVEL,NORTHVEL,DEPTHVEL,ZONE,CONVERGENCE" },
            { TelegramTypes.PSONALL, "TIME,POSITION,DEPTH,HEADING,PITCH,ROLL,QUALITY" },
            { TelegramTypes.PSONSUR, "TIME,POSITION,DEPTH,HEADING,PITCH,ROLL,EASTVEL,NORTHVEL,DEPTHVEL" },
            { TelegramTypes.PSONLOBS, "TIME,DATE,POSITION,DEPTH" },
            { TelegramTypes.ERA, "TIME,POSITION,DEPTH,HEADING" },
            { TelegramTypes.LNAV, "POSITION,DEPTH,HEADING,PITCH,ROLL,EASTVEL,NORTHVEL,DEPTHVEL" },
            { TelegramTypes.LNAVUTC, "TIME,POSITION,DEPTH,HEADING,PITCH,ROLL,EASTVEL,NORTHVEL,DEPTHVEL" },
            { TelegramTypes.NAV, "TIME,POSITION,DEPTH,HEADING,CMG,SPEED" },
            { TelegramTypes.NAVQUAL, "TIME,POSITION,DEPTH,HEADING,CMG,SPEED,QUALITY" },
            { TelegramTypes.DXMAT, "TIME,ZONE,NORTHING,EASTING,DEPTH,HEADING" },
            { TelegramTypes.SOLSTICE, "TIME,POSITION,DEPTH,ALTITUDE,HEADING,PITCH,ROLL,EASTVEL,NORTHVEL,DEPTHVEL" },
            { TelegramTypes.HNAV, "TIME,POSITION,DEPTH,HEADING,SPEED" },
            { TelegramTypes.WINSON, "TIME,DATE,POSITION,DEPTH,HEADING,CMG,SPEED,QUALITY" }
        };

        /// <summary>
        /// The telegram of a DVL, position and navigation, time, custom or replay type, from
        /// GenerateTelegram's arguments.
        /// </summary>
        private static byte[] NavigationTelegram(TelegramTypes eType, double dPitch, double dRoll, double dHeading, double dDepth,
            double dWaterDepth, double dLat, double dLong, string sZone, double dEastVel, double dNorthVel, double dDepthVel,
            double dConvergence, double dCMG, double dSpeed, GPSFixQuality gpsQuality, Simulation sim, DateTime timeInMessage,
            TelegramSettings telegramSettings)
        {
            DVLMode eMode = telegramSettings.DVLDataMode;
            // Toggling tracks the bottom in even seconds and the water in odd ones.
            bool bBottom = eMode == DVLMode.BottomLock || (eMode == DVLMode.WaterBottomToggle && timeInMessage.Second % 2 == 0);
            bool bWater = eMode == DVLMode.WaterTrack || (eMode == DVLMode.WaterBottomToggle && !bBottom);
            double dAltitude = dWaterDepth - dDepth;
            double dNorthing, dEasting;
            GeodesyLib.GeodesyLib.ConvertLLtoUTM(GeodesyLib.Ellipsoids.WGS84, dLat, dLong, out dNorthing, out dEasting, sZone);
            // The time telegrams name the whole second nearest their time.
            DateTime second = new DateTime((timeInMessage.Ticks + TimeSpan.TicksPerSecond / 2) / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond);

            switch (eType)
            {
                case TelegramTypes.DVLPD4:
                case TelegramTypes.DVLPD5:
                    byte[] ensemble = Pd(eType == TelegramTypes.DVLPD5, bBottom, bWater, eMode, dPitch, dRoll, dHeading, dDepth,
                        dAltitude, dEastVel, dNorthVel, dDepthVel, dNorthing, dEasting, timeInMessage);
                    // RDI's hex-ASCII output sends each byte as two hex digits and ends the ensemble with CR LF.
                    return telegramSettings.DVLTelegramFormat == DVLTelegramMode.Binary ? ensemble
                        : Encoding.ASCII.GetBytes(BitConverter.ToString(ensemble).Replace("-", "") + "\r\n");
                case TelegramTypes.UTC_TRIMBLE:
                    // Trimble's time tag "UTC yy.mm.dd hh:mm:ss ab": a the fix (1 time only, 4 3D and clock), b the
                    // satellites tracked (A, the 10 of GGA).
                    return Encoding.ASCII.GetBytes(second.ToString("'UTC 'yy.MM.dd HH:mm:ss ", m_invariant) +
                        (gpsQuality == GPSFixQuality.FixNotAvailable ? "1" : "4") + "A\r\n");
                case TelegramTypes.UTC_000:
                    // Follows the Trimble tag's date and time, with the milliseconds (000) in place of ab.
                    return Encoding.ASCII.GetBytes(second.ToString("'UTC 'yy.MM.dd HH:mm:ss.fff", m_invariant) + "\r\n");
                case TelegramTypes.PPS:
                    // One byte: the trigger port pulses once for it (on a serial line its start bit is the pulse).
                    return new byte[] { 0xFF };
                case TelegramTypes.REPLAY:
                    return sim.NextReplayMessage;
            }

            // The values by name, in the sentences above and in a custom string's dynamic fields.
            Func<double, string> dvlVelocity = d => bBottom || bWater ? Number(d, "0.000") : "";
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "TIME", Time(timeInMessage) }, { "DATE", timeInMessage.ToString("ddMMyy", m_invariant) },
                { "LAT", Number(dLat, "0.0000000") }, { "LONG", Number(dLong, "0.0000000") }, { "POSITION", LatLong(dLat, dLong) },
                { "ZONE", sZone }, { "NORTHING", Number(dNorthing, "0.00") }, { "EASTING", Number(dEasting, "0.00") },
                { "DEPTH", Number(dDepth, "0.00") }, { "WATERDEPTH", Number(dWaterDepth, "0.00") }, { "ALTITUDE", Number(dAltitude, "0.00") },
                { "HEADING", Number(Angle(dHeading), "0.00") }, { "PITCH", Number(dPitch, "0.00") }, { "ROLL", Number(dRoll, "0.00") },
                { "EASTVEL", Number(dEastVel, "0.000") }, { "NORTHVEL", Number(dNorthVel, "0.000") }, { "DEPTHVEL", Number(dDepthVel, "0.000") },
                { "CMG", Number(Angle(dCMG), "0.00") }, { "SPEED", Number(dSpeed, "0.000") }, { "CONVERGENCE", Number(dConvergence, "0.000") },
                { "QUALITY", ((int)gpsQuality).ToString(m_invariant) },
                { "XPOSMAJOR", Number(telegramSettings.XPOSMajor, "0.00") }, { "XPOSMINOR", Number(telegramSettings.XPOSMinor, "0.00") },
                { "XPOSDIR", Number(telegramSettings.XPOSDir, "0.0") }, { "DEPTHSD", Number(telegramSettings.XDEPTHSD, "0.00") },
                // The DVL's reference (B bottom, W water, none for bad data), status, and its earth velocities (up
                // positive) and altitude where its mode makes them valid, else empty fields.
                { "DVLREF", bBottom || eMode == DVLMode.BottomSearching ? "B" : bWater ? "W" : "" },
                { "DVLSTATUS", bBottom || bWater ? "A" : "V" },
                { "VE", dvlVelocity(dEastVel) }, { "VN", dvlVelocity(dNorthVel) },
                { "VU", dvlVelocity(-dDepthVel) }, { "ALT", bBottom ? Number(dAltitude, "0.00") : "" }
            };

            string sTelegram;
            switch (eType)
            {
                case TelegramTypes.CUSTOM:
                    sTelegram = m_Latin1.GetString(telegramSettings.CustomString);
                    if (telegramSettings.CustomStringDynamic)
                    {
                        string sDelimiter = telegramSettings.CustomStringDelimiter;
                        sTelegram = Regex.Replace(sTelegram, Regex.Escape(sDelimiter.Substring(0, 1)) + "(.*?)" + Regex.Escape(sDelimiter.Substring(1)),
                            m => values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] : m.Value);
                    }
                    if (telegramSettings.CustomStringNMEA)
                    {
                        // The checksum covers what follows a leading '$'; an ending CR LF moves after it.
                        sTelegram = sTelegram.TrimEnd('\r', '\n');
                        sTelegram = Nmea(sTelegram.TrimStart('$')).Substring(sTelegram.StartsWith("$") ? 0 : 1);
                    }
                    return m_Latin1.GetBytes(sTelegram);
                case TelegramTypes.SSB:
                    // Simrad's transponder position: time, code, status, no error, UTM grid, north up, measured,
                    // northing, easting, depth; no accuracy or additional values.
                    sTelegram = Nmea("PSIMSSB", values["TIME"], "B01", Status(gpsQuality), "", "U", "N", "M", values["NORTHING"],
                        values["EASTING"], values["DEPTH"], "", "N", "", "");
                    break;
                default:
                    sTelegram = Nmea(new[] { eType.ToString() }.Concat(m_NavigationFields[eType].Split(',').Select(s => values[s])).ToArray());
                    break;
            }
            return Encoding.ASCII.GetBytes(sTelegram);
        }

        /// <summary>
        /// RDI's PD4 (or PD5) DVL output, little-endian, in earth coordinates: velocities in mm/s
        /// (-32768 when bad), vertical ranges in cm (0 when bad), ending in the 16-bit sum of its bytes.
        /// </summary>
        private static byte[] Pd(bool bPd5, bool bBottom, bool bWater, DVLMode eMode, double dPitch, double dRoll, double dHeading,
            double dDepth, double dAltitude, double dEastVel, double dNorthVel, double dDepthVel, double dNorthing, double dEasting,
            DateTime time)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // East, north, up and error velocity.
            Action<bool> velocities = bValid =>
            {
                foreach (double d in new[] { dEastVel, dNorthVel, -dDepthVel, 0 })
                {
                    writer.Write(bValid ? (short)Math.Round(d * 1000) : short.MinValue);
                }
            };

            // Id, PD4 or PD5, the byte count (set below); earth coordinates, tilts used, four beams, 600 kHz.
            writer.Write(new byte[] { 0x7D, (byte)(bPd5 ? 1 : 0), 0, 0, 0xE3 });
            velocities(bBottom);
            // A range the field cannot hold is sent as "no bottom found".
            double dRange = Math.Round(dAltitude * 100);
            for (int i = 0; i < 4; i++)
            {
                writer.Write((ushort)(bBottom && dRange <= ushort.MaxValue ? dRange : 0));
            }
            // Bottom status: good, or low echo amplitude on every beam, with low correlation for bad data.
            writer.Write((byte)(bBottom ? 0 : eMode == DVLMode.BadData ? 0xFF : 0xAA));
            velocities(bWater);
            // Reference layer start and end (dm) and status: no layer set, good.
            writer.Write(new byte[5]);
            writer.Write(new byte[] { (byte)time.Hour, (byte)time.Minute, (byte)time.Second, (byte)(time.Millisecond / 10) });
            // Built-in test result (none), speed of sound (m/s), temperature (0.01 degree C, not simulated).
            writer.Write((ushort)0);
            writer.Write((ushort)1500);
            writer.Write((short)0);
            if (bPd5)
            {
                // Salinity (ppt), depth (dm), pitch, roll and heading (0.01 degree).
                writer.Write((byte)35);
                writer.Write((ushort)Math.Round(dDepth * 10));
                writer.Write((short)Math.Round(dPitch * 100));
                writer.Write((short)Math.Round(dRoll * 100));
                writer.Write((ushort)Math.Round(Angle(dHeading) * 100));
                // Distance made good (dm) over the bottom, then through the water (east, north, up, error): the
                // grid position in the zone, so its change is the track between ensembles.
                for (int i = 0; i < 8; i++)
                {
                    writer.Write((int)Math.Round(new[] { dEasting, dNorthing, -dDepth, 0 }[i % 4] * 10));
                }
            }
            byte[] data = stream.ToArray();
            data[2] = (byte)data.Length;
            return data.Concat(BitConverter.GetBytes((ushort)data.Sum(b => b))).ToArray();
        }
    }
}
