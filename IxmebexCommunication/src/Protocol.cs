/*
 * Maps a device type, given either as a Type or as its simple name, to the protocol string that
 * device uses. The Type overload only takes the name and hands it to the string overload, whose
 * switch returns one fixed label, a comma-separated list of labels, or an empty string when no
 * case matches. Both flags change the result only for the time devices and ScoutAHRS; every other
 * name ignores them. No state is kept between calls, so the methods can be called in any order.
 */
using System;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Ixmebex known protocols, looked up by device type.
    /// </summary>
    public static class  Protocol
    {
        /// <summary>
        /// A null type gives an empty string. Otherwise the type's name, without its namespace, is
        /// used as the lookup key.
        /// </summary>
        public static string GetProtocolFromDeviceType(Type deviceType, bool bIsRanger2Mini, bool bPortAllocationPrimary = true)
        {
            // Only Type.Name is used, so two types with the same simple name in different
            // namespaces map to the same protocol; a type named TSS2 in any namespace gives
            // ":TSS2".
            return deviceType != null ? GetProtocolFromDeviceType(deviceType.Name, bIsRanger2Mini, bPortAllocationPrimary) : string.Empty;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any unlisted name returns string.Empty, so callers
        /// must handle that case.
        /// </summary>
        public static string GetProtocolFromDeviceType(string sDeviceType, bool bIsRanger2Mini, bool bPortAllocationPrimary = true)
        {
            // The switch has no default case, so starting from string.Empty is what makes an
            // unmatched name return an empty string.
            string sProtocol = string.Empty;

            // Several device names share one protocol through fall-through case labels. Changing a
            // single label moves only that name.
            switch (sDeviceType)
            {
                case "UTC":
                case "Send_NSH_Time":
                case "Receive_NSH_Time":
                    // Time devices use two ports. The primary port carries time messages and the
                    // secondary port carries the PPS trigger.
                    if (bPortAllocationPrimary)
                        sProtocol = "Time Message";
                    else
                        sProtocol = "PPS Trigger";
                    break;
                // Names with a single case return their own fixed label, and none of them read
                // either flag.
                case "PAN":
                    sProtocol = "PAN";
                    break;
                case "ScoutAHRS":
                    // The Ranger2Mini flag only affects ScoutAHRS. With the flag it returns only
                    // $PRDID; otherwise it returns both protocols, comma-separated.
                    sProtocol = bIsRanger2Mini ? "$PRDID" : ":TSS2,$PRDID";
                    break;
                case "Scout_GDT":
                case "Transceiver_ROVNAV5":
                case "GyroGDT":
                case "Transceiver_GDT":
                    // All four GDT-family names return this one label, so a caller cannot tell
                    // them apart from the result alone.
                    sProtocol = "5G Protocol";
                    break;
                case "RovNav6":
                case "GyroHPT":
                case "Transceiver_HPT":
                case "Transceiver_HPT_Lite":
                case "HPT3000":
                    // Likewise, five HPT-family names return the same label; for example,
                    // "HPT3000" and "GyroHPT" both give "6G Protocol".
                    sProtocol = "6G Protocol";
                    break;
                case "SON2":
                    // The returned strings keep their leading ':' or '$', so "SON2" gives ":SON2"
                    // rather than the bare name.
                    sProtocol = ":SON2";
                    break;
                case "TSS1":
                    sProtocol = ":TSS1";
                    break;
                case "TSS2":
                    sProtocol = ":TSS2";
                    break;
                case "TSS3":
                    sProtocol = ":TSS3";
                    break;
                case "PRDID":
                    sProtocol = "$PRDID";
                    break;
                case "PHOCT":
                    sProtocol = "$PHOCT";
                    break;
                case "OCTANS_STD1":
                    // Some results hold two protocols joined by a comma with no space, as here and
                    // for ERA and non-Ranger2Mini ScoutAHRS; a caller that needs single names has
                    // to split on the comma.
                    sProtocol = "$PHTRO,$HEHDT";
                    break;
                case "GPGGA":
                    sProtocol = "$GPGGA";
                    break;
                case "GPGLL":
                    sProtocol = "$GPGLL";
                    break;
                case "SSB":
                    // A protocol string need not look like its device name; "SSB" gives "$PSIMSSB"
                    // and "DepthSensor" gives "$SONDEP".
                    sProtocol = "$PSIMSSB";
                    break;
                case "DepthSensor":
                    sProtocol = "$SONDEP";
                    break;
                case "Compatt6":
                    sProtocol = "Responder Beacon";
                    break;
                case "NMEA":
                    sProtocol = "$HEHDT";
                    break;
                case "SGBrown_Ascii":
                    sProtocol = "SGBrownASCII";
                    break;
                case "Report_SSB__LBP":
                    sProtocol = "SSB_LBP";
                    break;
                case "Report_ATSASCII":
                    sProtocol = "ATSAASCII";
                    break;
                case "Report_TrackpointII":
                    sProtocol = "TrackpointII";
                    break;
                case "Report_PSONALL":
                    sProtocol = "$PSONALL";
                    break;
                case "Report_PSONUSBL":
                    sProtocol = "$PSONUSBL";
                    break;
                case "Report_PSONDP":
                    sProtocol = "$PSONDP";
                    break;
                case "Report_PSONLLD":
                    sProtocol = "$PSONLLD";
                    break;
                case "Report_PSONMEAS":
                    sProtocol = "$PSONMEAS";
                    break;
                case "Report_PSONMRAMS":
                    sProtocol = "$PSONMRAMS";
                    break;
                case "Report_GGA":
                    sProtocol = "GGA";
                    break;
                case "Report_418BCD":
                    sProtocol = "418BC Binary";
                    break;
                case "Report_HPR300P":
                    sProtocol = "HPR300P Binary";
                    break;
                // These three labels begin with upper-case "REPORT_", unlike the "Report_" labels
                // above, so a name must use that exact casing to match.
                case "REPORT_HPR309":
                    sProtocol = "HPR309 Binary";
                    break;
                case "REPORT_HPR418F":
                    sProtocol = "HPR418F Binary";
                    break;
                case "REPORT_HPR418D":
                    sProtocol = "HPR418D Binary";
                    break;
                case "EM1000":
                    sProtocol = "EM1000 Binary";
                    break;
                case "EM3000":
                    sProtocol = "EM3000 Binary";
                    break;
                case "SGBrown_Binary":
                    sProtocol = "SGBrown Binary";
                    break;
                case "RobertsonSKR82":
                    sProtocol = "SKR8 Binary";
                    break;
                case "RCD":
                    sProtocol = "RC<XML>";
                    break;
                case "SignalTower":
                    sProtocol = "SignalTower";
                    break;
                case "ERA":
                    sProtocol = "$RIB,$RIY";
                    break;
                case "Lodestar":
                    // The returned "Lodestar" is the same literal that
                    // LodestarController.GetAvailablePorts(string) accepts as its port type.
                    sProtocol = "Lodestar";
                    break;
                case "DeploymentMachine":
                    sProtocol = "Modbus";
                    break;
                case "PSXN":
                    sProtocol = "$PSXN";
                    break;
                case "SNTP":
                    sProtocol = "SNTP";
                    break;
            }

            // For example, "TSS3" returns ":TSS3", while "tss3" matches no label and returns
            // string.Empty.
            return sProtocol;
        }
    }
}
