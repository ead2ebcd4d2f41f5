using System;
using System.Text;

namespace Generate2
{
    /// <summary>
    /// The attitude, motion and depth telegrams. Pitch is positive bow up, roll positive port up,
    /// depth positive down; heave is the depth counted positive up unless a format says otherwise.
    /// </summary>
    public static partial class TelegramGenerator
    {
        /// <summary>
        /// The telegram of one of this family's types, or null for any other type.
        /// </summary>
        private static byte[] AttitudeTelegram(TelegramTypes eType, double dPitch, double dRoll, double dHeading, double dDepth,
            double dWaterDepth, double dLat, double dLong, double dDepthVel, double dCMG, double dSpeed, GPSFixQuality gpsQuality,
            DateTime time, TelegramSettings settings)
        {
            string sHeading = Number(Angle(dHeading), "0.00");
            string sPitch = Number(dPitch, "0.00");
            string sRoll = Number(dRoll, "0.00");
            string sDepth = Number(dDepth, "0.00");
            // A sounder on the vehicle measures the water below it.
            string sAltitude = Number(dWaterDepth - dDepth, "0.00");
            string sTelegram;
            switch (eType)
            {
                case TelegramTypes.TSS1:
                case TelegramTypes.TSS2:
                case TelegramTypes.TSS3:
                case TelegramTypes.MERIDIAN:
                    sTelegram = Tss(eType, dPitch, dRoll, dHeading, dDepth, dDepthVel, settings);
                    break;
                case TelegramTypes.EM1000:
                case TelegramTypes.EM3000:
                    // EM attitude: status byte (0 for EM1000, 0x90 valid for EM3000), 0x90, then roll,
                    // pitch (0.01 degree), heave (cm) and heading (0.01 degree) as 16-bit words, LSB first.
                    return Words(new byte[] { (byte)(eType == TelegramTypes.EM3000 ? 0x90 : 0), 0x90 },
                        dRoll * 100, dPitch * 100, -dDepth * 100, Steps(dHeading, 100));
                case TelegramTypes.SKR82:
                case TelegramTypes.SGB:
                    // No public layout known: the heading as one 16-bit word of gyro steps (1/10 degree
                    // for the Robertson, 1/6 for the SG Brown), LSB first as the EM formats lay words.
                    return Words(new byte[0], Steps(dHeading, eType == TelegramTypes.SGB ? 6 : 10));
                case TelegramTypes.SGB_ASCII6:
                case TelegramTypes.SGB_ASCII10:
                    // SG Brown ASCII heading "ddd.s", its last digit counting sixths or tenths of a degree.
                    int nPerDegree = eType == TelegramTypes.SGB_ASCII6 ? 6 : 10;
                    long nSteps = Steps(dHeading, nPerDegree);
                    sTelegram = (nSteps / nPerDegree).ToString("000") + "." + nSteps % nPerDegree + "\r\n";
                    break;
                case TelegramTypes.PASHRTSS:
                case TelegramTypes.PASHRTB:
                    // $PASHR attitude: UTC, heading, T, roll (TSS or Tate-Bryan), pitch, heave (m), roll,
                    // pitch and heading accuracy (none simulated), GPS aiding (0 none, 1 GPS, 2 RTK), IMU status.
                    sTelegram = Nmea("PASHR", time.ToString("HHmmss.fff", m_invariant), sHeading, "T",
                        Number(eType == TelegramTypes.PASHRTSS ? TssRoll(dRoll, dPitch) : dRoll, "0.00"), sPitch, Number(-dDepth, "0.00"),
                        "", "", "", (gpsQuality == GPSFixQuality.FixNotAvailable ? 0 : gpsQuality == GPSFixQuality.RTKInteger ||
                        gpsQuality == GPSFixQuality.RTKFloat ? 2 : 1).ToString(), "");
                    break;
                case TelegramTypes.PRDID:
                    // $PRDID pitch, roll, heading (empty when left out); then the AHRS state (A settled, V settling).
                    sTelegram = Nmea("PRDID", sPitch, sRoll, settings.PRDIDNoHeading ? "" : sHeading, settings.AHRSSettled ? "A" : "V");
                    break;
                case TelegramTypes.PHOCT:
                    // $PHOCT version 01: UTC with its status, latency (ms), heading, roll, pitch and heave
                    // each with its status (T valid), heave, surge, sway (m), their speeds (m/s), heading rate.
                    double dDrift = (dCMG - dHeading) * Math.PI / 180.0;
                    sTelegram = Nmea("PHOCT", "01", time.ToString("HHmmss.fff", m_invariant), settings.PHOCTValidUTC ? "T" : "F", "00",
                        Number(Angle(dHeading), "000.000"), "T", Signed3(dRoll), "T", Signed3(dPitch), "T", Signed3(-dDepth), "T",
                        Signed3(-dDepth), Signed3(0), Signed3(0), Signed3(-dDepthVel), Signed3(dSpeed * Math.Cos(dDrift)),
                        Signed3(dSpeed * Math.Sin(dDrift)), Signed3(0));
                    break;
                case TelegramTypes.OCTANS_STD1:
                    // $PHTRO: pitch with M (bow up) or P (bow down), roll with T (port up) or B (port down).
                    sTelegram = Nmea("PHTRO", Number(Math.Abs(dPitch), "0.00"), dPitch < 0 ? "P" : "M",
                        Number(Math.Abs(dRoll), "0.00"), dRoll < 0 ? "B" : "T") + Hdt(dHeading);
                    break;
                case TelegramTypes.JAVAD_ATT:
                    // No public layout known: UTC, heading, pitch, roll, their RMS, AB, AC, AD fixed (1) or float (0).
                    JavadParams javad = settings.JAVADParameters;
                    sTelegram = Nmea("GPATT", Time(time), sHeading, sPitch, sRoll, Number(javad.HeadingRMS, "0.00"),
                        Number(javad.PitchRMS, "0.00"), Number(javad.RollRMS, "0.00"), Flag(javad.ABFixed), Flag(javad.ACFixed),
                        Flag(javad.ADFixed));
                    break;
                case TelegramTypes.PANZHRP:
                    // No public layout known: heading, roll, pitch.
                    sTelegram = Nmea("PANZHRP", sHeading, sRoll, sPitch);
                    break;
                case TelegramTypes.PSXN10:
                    // Seatex $PSXN,10: token (none), roll, pitch (radians), heave (m, positive down).
                    sTelegram = Nmea("PSXN", "10", "", Number(dRoll * Math.PI / 180.0, "0.000000"), Number(dPitch * Math.PI / 180.0, "0.000000"),
                        sDepth);
                    break;
                case TelegramTypes.PSXN23:
                    // Seatex $PSXN,23: roll, pitch, heading (degrees), heave (m, positive down).
                    sTelegram = Nmea("PSXN", "23", sRoll, sPitch, sHeading, sDepth);
                    break;
                case TelegramTypes.SON2_INSNAV:
                    // SON2: ":" UTC hhmmssfff, roll and pitch (sign or space, 0.001 degree), heading
                    // (0.001 degree), the estimated variance (none simulated); then the GPS data chosen.
                    sTelegram = ":" + time.ToString("HHmmssfff", m_invariant) + Signed(dRoll * 1000, 6) + Signed(dPitch * 1000, 6) + " "
                        + Steps(dHeading, 1000).ToString("000000") + " 0\r\n" + Gps(time, dLat, dLong, dDepth, dCMG, dSpeed, gpsQuality, settings);
                    break;
                case TelegramTypes.PSON1:
                case TelegramTypes.PSON2:
                    // User-documented plotter sentences, no public layout: UTC, (type 2: the position,)
                    // heading, roll, pitch, depth; then the GPS data chosen.
                    sTelegram = Nmea(eType.ToString(), Time(time) + (eType == TelegramTypes.PSON2 ? "," + LatLong(dLat, dLong) : ""),
                        sHeading, sRoll, sPitch, sDepth) + Gps(time, dLat, dLong, dDepth, dCMG, dSpeed, gpsQuality, settings);
                    break;
                case TelegramTypes.PISCES:
                case TelegramTypes.DIGILOG:
                    // Sounders, no public layout known: a sentence of the type's name with the metres below the vehicle.
                    sTelegram = Nmea(eType.ToString(), sAltitude);
                    break;
                case TelegramTypes.SONDEP:
                case TelegramTypes.PSONDEP:
                case TelegramTypes.MDL2:
                case TelegramTypes.CDL1:
                case TelegramTypes.MIDASSVX2DEPTH:
                    // Depth sensors, no public layout known: a sentence of the type's name with the depth (m).
                    sTelegram = Nmea(eType.ToString(), sDepth);
                    break;
                case TelegramTypes.XDEPTH:
                    // No public layout known: depth and its standard deviation (m).
                    sTelegram = Nmea("XDEPTH", sDepth, Number(settings.XDEPTHSD, "0.00"));
                    break;
                default:
                    return null;
            }
            return Encoding.ASCII.GetBytes(sTelegram);
        }

        /// <summary>
        /// TSS1: ":", horizontal and vertical acceleration in hex (none simulated), heave (cm), status,
        /// roll (TSS convention) and pitch (0.01 degree). TSS2 adds the heading (0.01 degree) and its
        /// status, TSS3 then the heave rate (cm/s); MERIDIAN is TSS1 then $HEHDT.
        /// </summary>
        private static string Tss(TelegramTypes eType, double dPitch, double dRoll, double dHeading, double dDepth, double dDepthVel,
            TelegramSettings settings)
        {
            bool bCustom = settings.TSSSettings == TSSFlags.Custom;
            char cStatus = bCustom ? settings.TSSStatusChar : "UG"[(int)settings.TSSSettings];
            string sTss = ":000000 " + Signed(-dDepth * 100, 4) + cStatus + Signed(TssRoll(dRoll, dPitch) * 100, 4) + " " + Signed(dPitch * 100, 4);
            if (eType == TelegramTypes.TSS2 || eType == TelegramTypes.TSS3)
            {
                sTss += " " + Steps(dHeading, 100).ToString("00000") + (bCustom ? settings.TSSHeadingStatusChar : cStatus);
            }
            if (eType == TelegramTypes.TSS3)
            {
                sTss += " " + Signed(-dDepthVel * 100, 4);
            }
            return sTss + "\r\n" + (eType == TelegramTypes.MERIDIAN ? Hdt(dHeading) : "");
        }

        /// <summary>
        /// The GPS sentences that GPSSettings chooses to follow a telegram: VTG and GGA, VTG, GGA or none.
        /// </summary>
        private static string Gps(DateTime time, double dLat, double dLong, double dDepth, double dCMG, double dSpeed,
            GPSFixQuality gpsQuality, TelegramSettings settings)
        {
            GPSFlags eFlags = settings.GPSSettings;
            return (eFlags == GPSFlags.VTGGGA || eFlags == GPSFlags.VTG ? Vtg(dCMG, dSpeed, gpsQuality) : "")
                + (eFlags == GPSFlags.VTGGGA || eFlags == GPSFlags.GGA ? Gga(time, dLat, dLong, dDepth, gpsQuality) : "");
        }

        /// <summary>
        /// The roll of the TSS (Hippy) convention, asin(sin roll cos pitch), from Tate-Bryan angles in degrees.
        /// </summary>
        private static double TssRoll(double dRoll, double dPitch)
        {
            return Math.Asin(Math.Sin(dRoll * Math.PI / 180.0) * Math.Cos(dPitch * Math.PI / 180.0)) * 180.0 / Math.PI;
        }

        /// <summary>
        /// A heading in whole steps of 1/n degree, in [0, 360n).
        /// </summary>
        private static long Steps(double dHeading, int nPerDegree)
        {
            long nTurn = 360L * nPerDegree;
            return ((long)Math.Round(dHeading * nPerDegree) % nTurn + nTurn) % nTurn;
        }

        /// <summary>
        /// "-" or " " then the rounded magnitude in n digits, held at the largest that n digits show.
        /// </summary>
        private static string Signed(double dValue, int nDigits)
        {
            double dRounded = Math.Round(dValue);
            return (dRounded < 0 ? "-" : " ") + Math.Min(Math.Abs(dRounded), Math.Pow(10, nDigits) - 1).ToString(new string('0', nDigits), m_invariant);
        }

        private static string Signed3(double dValue)
        {
            return Number(dValue, "+0.000;-0.000");
        }

        private static string Flag(bool bValue)
        {
            return bValue ? "1" : "0";
        }

        /// <summary>
        /// The header then each value rounded to a 16-bit word (signed, or unsigned up to 65535), LSB first.
        /// </summary>
        private static byte[] Words(byte[] header, params double[] values)
        {
            byte[] bytes = new byte[header.Length + 2 * values.Length];
            header.CopyTo(bytes, 0);
            for (int i = 0; i < values.Length; i++)
            {
                int nWord = (int)Math.Round(Math.Max(-32768, Math.Min(65535, values[i])));
                bytes[header.Length + 2 * i] = (byte)nWord;
                bytes[header.Length + 2 * i + 1] = (byte)(nWord >> 8);
            }
            return bytes;
        }
    }
}
