using System;
using System.ComponentModel;
using System.Linq;

namespace Generate2
{
    #region eBaudRates

    /// <summary>
    /// Underlying values run 0 to 10 and are not the baud rates themselves. The rate is read from
    /// the Description text, e.g. BAUD9600 is 6 but describes "9600".
    /// </summary>
    public enum eBaudRates
    {
        [Description("110")]
        BAUD110,
        [Description("300")]
        BAUD300,
        [Description("600")]
        BAUD600,
        [Description("1200")]
        BAUD1200,
        [Description("2400")]
        BAUD2400,
        [Description("4800")]
        BAUD4800,
        [Description("9600")]
        BAUD9600,
        [Description("19200")]
        BAUD19200,
        [Description("38400")]
        BAUD38400,
        [Description("57600")]
        BAUD57600,
        [Description("115200")]
        BAUD115200
    }

    #endregion

    #region ePortSettings

    /// <summary>
    /// Each Description reads data bits, parity, stop bits. Values are positional, so N_8_1 stays 0
    /// only while it remains first.
    /// </summary>
    public enum ePortSettings
    {
        /// <summary>Retained for reverse compatibility</summary>
        [Description("8,None,1")]
        N_8_1,
        [Description("7,Odd,2")]
        O_7_2,
        [Description("8,Odd,2")]
        O_8_2
    }


    #endregion

    #region eNetworkType

    /// <summary>
    /// The Description text matches the member name for every entry.
    /// </summary>
    public enum eNetworkType
    {
        [Description("Client")]
        Client,
        [Description("Server")]
        Server,
        [Description("Broadcast")]
        Broadcast,
        [Description("Unicast")]
        Unicast,
        [Description("Multicast")]
        Multicast

    }

    #endregion

    /// <summary>
    /// None is 0, so a default-initialised TelegramTypes means no telegram. Every later member is
    /// numbered by position.
    /// </summary>
    public enum TelegramTypes
    {
        None = 0,
        ///<summary>DRIX Dinsight NMEA compliant ping solution message.</summary>
        PRDID,
        ///<Comb Steering Angle message</summary>
        HCHDM,
        ///<Comb True Heading message</summary>
        HEHDT,
        TSS1,
        EM1000,
        EM3000,
        ///<Simrad long depth telegram ASCII.</summary>
        SKR82,
        ///<Simrad telegram type '1' for sounder data type 'D'.</summary>
        SGB,
        //Simrad datagram type '1' for sounder data type 'L' (200 lines per transect and 6 samples per line).
        SGB_ASCII6,
        //Simrad datagram type '1' for sounder data type 'J' (200 lines per transect  and 10 samples per line).
        SGB_ASCII10,
        ///<Innerspace 462 sounder message.</summary>
        PISCES,
        ///<Offshore Wildcat fathometer depth message</summary>
        SONDEP,
        ///<Offshore Wildcat fathometer depth message with preceding $PSONDEP</summary>
        PSONDEP,
        ///<Discovery Sensors, Inc. Acoustic Velocity Sensor, Doppler, Serial (SIROV) message</summary>
        PSSIROV,
        ///<Return Depth in Feet, Meters and Fathoms</summary>
        DBS,
        ///<Simple GPS message.</summary>
        GGA,
        ///<Legacy Applanix POSPac ZDA like message type.</summary>
        UTC_TRIMBLE,
        UTC_000,
        ///<Teledyne/ODOM MB/Bathy2000 message second variant</summary>
        PSXN10,
        ///<Teledyne/ODOM MB/Bathy2000 message first variant</summary>
        PSXN23,
        ///<ZDA Time & Date message from GPS.</summary>
        ZDA,
        ///<GLL Geographic Position Lat/Long. from GPS.</summary>
        GLL,
        ///<RDI Self contained DVL TRs, BBs, NBs standard 85 byte output. Also XD Sensor</summary>
        DVLSONDV,
        ///<RDI Self contained NB DVL Enhanced 91 byte output. Also XD Sensor</summary>
        DVLASONDV,
        ///<RDI Subscription DVL like TRs, BBs, NBs output with PD4 DVL Output Data Format</summary>
        DVLPD4,
        ///<RDI Subscription DVL like TRs, BBs, NBs output with PD5 DVL Output Data Format</summary>
        DVLPD5,
        ///<Applanix Mini Delph message</summary>
        MDL2,
        ///<Applanix Mini Delph first variant message</summary>
        CDL1,
        ///<Teledyne/ODOM Digilog message</summary>
        DIGILOG,
        MERIDIAN,
        ///<Applanix Pos containing Motion and datum shift info</summary>
        MINIPOS1,
        ///<Surface Depth, Draft and 2D SV message</summary>
        SDDPT,
        TSS2,
        TSS3,
        ///<Legacy Applanix AllPos proprietary ASCII message</summary>
        PSONALL,
        VTG,
        ///<Velocity message</summary>
        VTGONLY,
        ///<User documented plotter type 1 message</summary>
        PSON1,
        ///<User documented plotter type 2 message</summary>
        PSON2,
        ///<Standard Octans message. Second variant</summary>
        OCTANS_STD1,
        ///<Reliable Instruments SON-2 / INSNAV message.</summary>
        SON2_INSNAV,
        ///<DSPL Octans Surface Vessel message.</summary>
        PHOCT,
        ///<Applanix SBET type message</summary>
        SSB,
        ///<Proprietary Eon ERA message</summary>
        ERA,
        ///<User Defined message.</summary>
        CUSTOM,
        ///<Proprietary Applanix AllPos Inertial Trajectory message</summary>
        PSONSUR,
        ///<Proprietary Zeno Octans pass thru to Dynamic Port for CNAV/Starfire RTK heading.</summary>
        PASHRTSS,
        ///<Zeno Octans Gyrocompass Heave Data pass through to Dynamic Port.</summary>
        PASHRTB,
        ///<XSONIC XDEPTH Message</summary>
        XDEPTH,
        ///<Applanix Post Processed Data.</summary>
        XPOS,
        REPLAY,
        GGA_HDT,
        PPS,
        JAVAD_ATT,
        LNAV,
        LNAVUTC,
        NAV,
        NAVQUAL,
        DXMAT,
        MIDASSVX2DEPTH,
        SOLSTICE,
        RMC, // NMEA0183 v3 & v4 Recommended Minimum Data Message.
        PSONPD,  // Ixmebex PD0 format
        DBT, //Depth below Transducer (NMEA0183 V1.50, 1992)
        PSONLOBS,
        PANZHRP,
        HNAV, // Hickey and Assoc.
        WINSON,
        /// <summary>
        /// This is a sentinel after the last real type. New types go before it, because inserting
        /// earlier shifts the value of every type that follows.
        /// </summary>
        end
    }

    /// <summary>
    /// Implementers create any new nodes through the supplied document and attach them under
    /// element. The returned bool reports whether saving succeeded.
    /// </summary>
    internal interface IConnectionSettings
    {
        /// <summary>
        /// If port has been opened or not
        /// </summary>
        bool Connected { get; set; }

        /// <summary>
        /// Saves settings.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="document"></param>
        /// <returns></returns>
        bool Save(System.Xml.XmlElement element, System.Xml.XmlDocument document);
    }


    /// <summary>
    /// Collection of strings to indicated the supplied telegram settings.
    /// </summary>
    static class PortTypeConstants
    {
        /// <summary>No data pipe.</summary>
        public const string NONE = "None";
        /// <summary>
        /// These values are matched as exact strings, so changing the text or its casing breaks any
        /// comparison against them.
        /// </summary>
        public const string TCP = "TCP";
        public const string UDP = "UDP";
        public const string SERIAL = "Serial";
        public const string TRIGGER = "Trigger";
    }

    /// <summary>
    /// TSS1 Flags - control which data is entered into the TSS string
    /// </summary>
    public enum TSSFlags
    {
        Unaided,
        GPSAided,
        Custom
    }

    #region DVLMode

    public enum DVLMode
    {
        BottomLock,
        BottomSearching,
        WaterTrack,
        WaterBottomToggle,
        BadData
    }

    #endregion

    #region DVLTelegramMode

    public enum DVLTelegramMode
    {
        Binary,
        ASCII
    }

    #endregion

    #region GPSFixQuality

    /// <summary>
    /// Each member's underlying value equals the fix quality digit in its Description, from 0 to 8.
    /// The members must stay in this order for that to hold.
    /// </summary>
    public enum GPSFixQuality
    {
        [Description("0 = Fix not available or invalid")]
        FixNotAvailable,
        [Description("1 = GPS SPS Mode, fix valid")]
        GPSSPSMode,
        [Description("2 = Differential GPS, SPS Mode, fix valid")]
        DifferentialGPS,
        [Description("3 = GPS PPS Mode, fix valid")]
        GPSPPSMode,
        [Description("4 = Real Time Kinematic, Integer")]
        RTKInteger,
        [Description("5 = Real Time Kinematic, Float")]
        RTKFloat,
        [Description("6 = Estimated (dead reckoning) Mode")]
        Estimated,
        [Description("7 = Manual Input Mode")]
        Manual,
        [Description("8 = Simulator Mode")]
        Simulate
    }

    #endregion

    #region GPSFlags

    /// <summary>
    /// The underlying values run None 0, VTGGGA 1, VTG 2, GGA 3.
    /// </summary>
    public enum GPSFlags
    {
        None,
        VTGGGA,
        VTG,
        GGA
    }

    #endregion
}
