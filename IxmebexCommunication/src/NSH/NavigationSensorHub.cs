/*
 * Manages one sensor hub, or an ESH when the ESH flag is set, over a plain-text TCP management
 * session. It sends short CR-terminated commands, buffers the reply text until it ends with '>',
 * and matches each complete reply against a set of patterns to update cached network, firmware,
 * FPGA, port, power-supply and clock state. After each connection, InitialiseNSH pushes the PC
 * time, sync offset and tracking mode and reads settings back; a periodic timer then keeps
 * polling. Time-bearing replies feed the ITimeProvider, and CheckConnection judges link health
 * from the age of the last matched reply. XModem image loads take over the link, and
 * CanSendCommands blocks other commands meanwhile.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.UID;
using Ixmebex.Time;
using Ixmebex.ApplicationSettings;

namespace Ixmebex.NSH
{
    public class NavigationSensorHub : MarshalByRefObject, INavigationController, ICommunicationsController, ITimeSync
    {
        /// <summary>
        /// Minimum firmware versions. DecodeNCUReply compares the reported version with the one for
        /// the current unit kind and raises the NSHFirmwareVersion alarm when the reported version
        /// is lower.
        /// </summary>
        private const string m_sNSHFirmwareVersionRequired = "2.0.3.106";
        private const string m_sESHFirmwareVersionRequired = "4.0.0";
        /// <summary>
        /// Selects ESH behaviour throughout: fixed address and port, common-time-only registration,
        /// staggered polling, 'ESH\' port names and an extra fixed trigger descriptor.
        /// </summary>
        private bool m_bIsRanger2MiniWithESH = false;
        private bool m_bCanProvidePTPTime = true;
        /// <summary>
        /// True means the unit reports its own instrument clock, so the time provider is given the
        /// 'tms' callback; false gives it the 'datetime ms' callback instead.
        /// RegisterWithTimeProvider reads this flag, so it must be set before that call.
        /// </summary>
        private bool m_bHasOwnInstrumentTime = true;
        /// <summary>
        /// Times of the last ESH PSU and clock status requests, used by DateTimeUpdate to space
        /// them out; MinValue makes the PSU request due on the first tick.
        /// </summary>
        private PCInstrumentTime m_lastEshPsuStatus = PCInstrumentTime.MinValue;
        private PCInstrumentTime m_lastEshClockStatus = PCInstrumentTime.MinValue;
        /// <summary>
        /// Last state decided by CheckConnection and returned by GetStatus. It stays Unknown until
        /// one of the request methods that calls CheckConnection has run.
        /// </summary>
        private ControllerStatus.State m_LastControllerStatus = ControllerStatus.State.Unknown;

        //Wait handle to tell the reconnect thread that the port list has been received
        AutoResetEvent m_PortListReceivedEvent = new AutoResetEvent(false);
        
        #region Enumerations
        /// <summary>
        /// Result of CompareFirmwareVersion, read as the first version relative to the second.
        /// </summary>
        private enum ComparisonResult
        {
            LessThan,
            GreaterThan,
            Equal
        };
        #endregion

        #region NSH response regular expressions
        /// <summary>
        /// Matches a '$PSONTMS' sentence: instrument time in seconds, UTC seconds that
        /// DecodeNCUReply adds to m_PTPTimeZero, a numeric time source and a V or A validity
        /// letter. It is static and compiled because it runs on every complete reply.
        /// </summary>
        private static Regex m_PSONTMSRegEx = new Regex(
               @"\$PSONTMS,(?<NSHTime>[-+]?[0-9]*\.?[0-9]+),(?<UTCTime>[-+]?[0-9]*\.?[0-9]+),(?<TimeSource>\d*),(?<Validity>[VA])", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

        private static Regex m_SyncOffsetRegEx = new Regex(@"(sync\soffset\sis\s)(?<Offset>(-?\d*))ms",
            RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Port descriptors last parsed from a 'port' reply or loaded from XML. DecodeNCUReply
        /// replaces the list as a whole and Load refills it, both under the write lock; the readers
        /// in this class take m_NCUPortListLock for reading.
        /// </summary>
        public List<NCUPortDescriptor> m_NCUPortList = new List<NCUPortDescriptor>();

        /// <summary>
        /// Text of the reply being assembled by ReceivedNCUReply; it is emptied when a complete
        /// reply is handed to DecodeNCUReply.
        /// </summary>
        private string m_Buffer = "";
        /// <summary>
        /// Timestamp of the packet that started the current reply, passed to DecodeNCUReply as the
        /// arrival time that PSONTMS offsets are measured against.
        /// </summary>
        private InstrumentTime m_FirstByteTime = InstrumentTime.MinValue;

        #endregion

        #region Private Member Variables

        /// <summary>
        /// Rolling window of the last ten ESH offsets, each being common-time ticks minus PC ticks
        /// from a 'datetime ms' reply; the largest is used as the current offset.
        /// </summary>
        private List<long> m_lastEshTimeOffsets = new List<long>();

        /// <summary>
        /// PC time of the last reply that matched any decoder pattern. CheckConnection treats the
        /// link as failed once this is ten seconds or more old.
        /// </summary>
        private PCInstrumentTime m_lastReplyTime = PCInstrumentTime.MinValue;

        /// <summary>
        /// Progress callback for an FPGA update. UpdateFPGA sets it, and the FPGA timer, the stage
        /// scanner in ReceivedNCUReply and the XModem packet handler call it.
        /// </summary>
        private EventHandler<FPGAUpdateStatusEventArgs> m_FPGAStatusEventHandler;

        /// <summary>
        /// When a connect was last started; CheckConnection waits ten seconds after it before
        /// reconnecting again.
        /// </summary>
        private PCInstrumentTime m_lastReconnectTime = PCInstrumentTime.MinValue;
        /// <summary>
        /// PC time at which the last time-bearing reply was decoded, passed to the time provider
        /// with each new offset.
        /// </summary>
        private PCInstrumentTime m_TimeMsgReceived = PCInstrumentTime.MinValue;

        /// <summary>
        /// Cleared by the constructor's bDisableWatchdog. When set, InitialiseNSH sends 'watchdog
        /// on' after each connection.
        /// </summary>
        private bool m_bEnableWatchdog = true;

        private ITimeProvider m_TimeProvider;
        /// <summary>
        /// XModem engine that sends through Transmit(byte[], int) and receives the raw reply bytes
        /// while m_bXModemMode is set.
        /// </summary>
        private XModem m_XModem;
        /// <summary>
        /// While true, received bytes go to the XModem engine instead of the text buffer, and
        /// CanSendCommands is false. It is set before the load command is sent and cleared in the
        /// transmit thread's finally block.
        /// </summary>
        bool m_bXModemMode = false;
        /// <summary>
        /// Stage of an FPGA update as reported by the unit. Any value other than Idle routes
        /// received text to the stage scanner and blocks other commands.
        /// </summary>
        FPGAUpdateStatus m_FPGAMode = FPGAUpdateStatus.Idle;

        private string m_sUTCStringPort = string.Empty;
        private string m_sTriggerPort = string.Empty;

        //Flag indicating we wish to have this instance of the device re-configured in the event of a reboot
        private bool m_bConfigDataItem = false;
        #region Status members

        private NavControllerDeviceUID m_InstanceUID = null;
        private string m_Name = string.Empty; //Name of the NSH
        private string m_NCUfirmware = string.Empty; //Current NSH firmware
        /// <summary>
        /// Sync offset in ms, sent as 'sync offset n'. The constructor loads it from settings and
        /// folds it into -500..500; SetSyncOffset persists each new value.
        /// </summary>
        private int m_nSyncOffset = 0;

        // FPGA Information
        private string m_FPGAU2firmware = string.Empty; //FPGA U2 version
        private string m_FPGAU3firmware = string.Empty; //FPGA U3 version
        private string m_FPGAU26firmware = string.Empty;    //FPGA U26 version
        private string m_FPGAU63firmware = string.Empty;    //FPGA U63 version
        /// <summary>
        /// Word that follows each FPGA version in the 'fpga' reply. GetFPGAVersions returns the
        /// four versions first and these four types after them.
        /// </summary>
        private string m_FPGAU2Type = string.Empty;
        private string m_FPGAU3Type = string.Empty;
        private string m_FPGAU26Type = string.Empty;
        private string m_FPGAU63Type = string.Empty;

        // PSU Status: 48v|24v|5v|3v3|Temp|Tcvr3|Tcvr4|Tcvr5
        private PSUStatus m_48vPSUStatus = PSUStatus.Unknown;
        private PSUStatus m_24vPSUStatus = PSUStatus.Unknown;
        private PSUStatus m_5vPSUStatus = PSUStatus.Unknown;
        private PSUStatus m_3v3PSUStatus = PSUStatus.Unknown;
        private PSUStatus m_TempPSUStatus = PSUStatus.Unknown;
        private PSUStatus m_Tcvr3PSUStatus = PSUStatus.Unknown;
        private PSUStatus m_Tcvr4PSUStatus = PSUStatus.Unknown;
        private PSUStatus m_Tcvr5PSUStatus = PSUStatus.Unknown;
        /// <summary>
        /// Transceiver supply readings. Double.MinValue means none has been parsed yet, and
        /// DecodeTcvrPwrSupplyStatus overwrites a reading only when a new one differs.
        /// </summary>
        private double m_dTcvr3Voltage = Double.MinValue;
        private double m_dTcvr3Current = Double.MinValue;
        private double m_dTcvr4Voltage = Double.MinValue;
        private double m_dTcvr4Current = Double.MinValue;
        private double m_dTcvr5Voltage = Double.MinValue;
        private double m_dTcvr5Current = Double.MinValue;

        private int m_nActiveConnections = 0;               // Number of active connections

        /// <summary>
        /// IPAddress.None until a 'net' reply or Load supplies a mask. A failed TryParse in Load
        /// leaves the field null, which GetNetMask checks for.
        /// </summary>
        private IPAddress m_NetMaskIPAddress = IPAddress.None;      // NSH Network Mask
        /// <summary>
        /// Target that Connect() uses. Connect() does nothing when the address is IPAddress.None or
        /// the port is -1, and Load sets -1 when no port was saved.
        /// </summary>
        private IPAddress m_IPAddress = IPAddress.Parse("192.168.179.1");           // NSH IP Address
        private int m_ManagementPort = 4000;                // Management port

        /// <summary>
        /// Last time read from the unit. 'datetime ms' replies give a full date and time; plain
        /// time text gives only a time of day.
        /// </summary>
        private DateTime m_EshCommonTime = new DateTime(2000, 1, 1);    // NSH Time
        private DateTime m_NCUDate = new DateTime(2000, 1, 1);          // NCU Date

        #region NCU response regular expressions
        /// <summary>
        /// Reply patterns that DecodeNCUReply tries on every complete reply. They are used without
        /// RegexOptions, so matching is case-sensitive.
        /// </summary>
        private string m_sIPAddressRegEx = @"ncu\sip\saddress\s(?<IPAddress>\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})";
        private string m_sNetMaskRegEx = @"nsh\snetwork\smask\s(?<NetMask>\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})";
        private string m_sMgmtPortRegEx = @"management\sport\s(?<MgmtPort>\d{1,4})";
        private string m_sTimeRegEx = @"(?<Time>(\d*):(\d*):(\d*))";
        private string m_sDateRegEx = @"(?<Date>(\d*)/(\d*)/(\d*))";
        /// <summary>
        /// Matches 'The current date/time is d/m/y h:m:s.f' from 'datetime ms'; the seconds must
        /// contain a decimal point to match.
        /// </summary>
        private string m_sDateTimeWithMsRegEx = @"The current date/time is (?<Day>\d+)/(?<Month>\d+)/(?<Year>\d+) (?<Hour>\d+):(?<Minute>\d+):(?<Second>(\d+\.\d+))";
        /// <summary>
        /// Any of the four clock states makes the reply a clock-status reply; DecodeNCUReply then
        /// checks which phrase is present.
        /// </summary>
        private string m_sClockStatusRegEx = @"(Manual Time Sync|Synchronised to GPS using 1PPS Signal|Free wheeling after GPS sync|Clock Not Set)";
        /// <summary>
        /// Matches a three-line 'Sync' reply. The atomic groups accept any of the four CR/LF orders
        /// as a line end, and the PtpMode group decides the UTC sync status.
        /// </summary>
        private string m_sSyncRegex = @"sync is (?<SyncType>\S+)(?>\n\r|\r\n|\n|\r)sync offset is (?<SyncOffset>-?\d+)ms(?>\n\r|\r\n|\n|\r)PTP (?<PtpMode>(?>Not Synced|Synced|Master \(UTC\)|Master))(?>\n\r|\r\n|\n|\r)";
        /// <summary>
        /// Matches one 'serial port' line: port such as 3A, with any path before it skipped, then
        /// the type, baud/data/parity/stop settings, an optional UTC position letter, trigger slot
        /// text, and the TCP data and control port numbers. Type is one non-space character
        /// followed by characters from the bracketed set.
        /// </summary>
        private string m_sSerialPortsRegex =
            @"serial\sport\s(.*/)?(?<Port>\d+[AB])\s+(?<Type>[^\s][serial|transceiver|utc|simutc]*)\s*(?<Baudrate>\d+),(?<Databits>\d+),(?<Parity>\w+),(?<Stopbits>\d+)\s*(?<UTCPosition>[a|A|b|B]?)\s*(?<TriggerSlot>.*)\s*tcp\sserver\sdata\s*(?<DataPort>\d*)\s*control\s*(?<Control>\d*).*";
        /// <summary>
        /// Matches one 'trigger port' line with cycle time, pulse width, a three-letter flag and
        /// the data and control ports. It has no Baudrate, UTCPosition or TriggerSlot groups, so
        /// ParseTriggerPortList falls back to defaults for those.
        /// </summary>
        private string m_sTriggerPortsRegex =
            @"trigger\sport\s(.*/)?(?<Port>\d+[AB])\s*(?<Type>trigger|simutc)\s*c(?<CycleTime>\d*)\s*w(?<PulseWidth>\d*)\s*(?<Unknown>[fr]n[rn])\s*tcp\sserver\sdata\s*(?<DataPort>\d*)\s*control\s*(?<Control>\d*).*";
        /// <summary>
        /// Takes the version after 'Firmware:' or 'SOFTWARE:'. A version needs four parts to match.
        /// </summary>
        private string m_sFirmWareRegEx = @"((Firmware|SOFTWARE)\s?:\s?)(?<Firmware>(\d*.\d*.\d*\.\d*))";
        /// <summary>
        /// Each FPGA line gives a hex version and an optional type word. U2 and U3 expect two
        /// spaces before the colon and U26 and U63 one, so the exact spacing of the reply matters.
        /// </summary>
        private string m_sFPGAU2RegEx = @"(FPGA\sU2\s\s:\s)(?<FPGAU2>([\dA-Fa-f]*))\s*(?<Type>(\S*))";
        private string m_sFPGAU3RegEx = @"(FPGA\sU3\s\s:\s)(?<FPGAU3>([\dA-Fa-f]*))\s*(?<Type>(\S*))";
        private string m_sFPGAU26RegEx = @"(FPGA\sU26\s:\s)(?<FPGAU26>([\dA-Fa-f]*))\s*(?<Type>(\S*))";
        private string m_sFPGAU63RegEx = @"(FPGA\sU63\s:\s)(?<FPGAU63>([\dA-Fa-f]*))\s*(?<Type>(\S*))";
        /// <summary>
        /// Number before 'Active connections' in a 'status' reply.
        /// </summary>
        private string m_sConnectionStatusRegEx = @"(?<Active>(\d*))\sActive\sconnections";
        /// <summary>
        /// Each supply pattern captures the word after its label; DecodeNCUReply acts only on
        /// FAILED and OK.
        /// </summary>
        private string m_s48vPSUStatusRegEx = @"(\s*48V:\s)(?<Status>(\w*))";
        private string m_s24vPSUStatusRegEx = @"(\s*24V:\s)(?<Status>(\w*))";
        private string m_s5vPSUStatusRegEx = @"(\s*5V:\s)(?<Status>(\w*))";
        private string m_s3v3PSUStatusRegEx = @"(\s*3V3:\s)(?<Status>(\w*))";
        private string m_sTempPSUStatusRegEx = @"(\s*TEMP:\s)(?<Status>(\w*))";
        /// <summary>
        /// Transceiver lines may add '[&lt;volts&gt;V &lt;amps&gt;' after the status word. Those
        /// numbers are optional groups that stay empty when absent.
        /// </summary>
        private string m_sTcvr3PSUStatusRegEx = @"(\s*TCVR3:\s(?<Status>(\w*))(\s\[(?<Voltage>([0-9]*\.[0-9]*))V\s(?<Current>([0-9]*\.[0-9]*)))?)";
        private string m_sTcvr4PSUStatusRegEx = @"(\s*TCVR4:\s(?<Status>(\w*))(\s\[(?<Voltage>([0-9]*\.[0-9]*))V\s(?<Current>([0-9]*\.[0-9]*)))?)";
        private string m_sTcvr5PSUStatusRegEx = @"(\s*TCVR5:\s(?<Status>(\w*))(\s\[(?<Voltage>([0-9]*\.[0-9]*))V\s(?<Current>([0-9]*\.[0-9]*)))?)";
        #endregion
        #endregion
        #endregion

        #region Communication Classes
        /// <summary>
        /// Management session. Each Connect() call replaces it with a new NCUDataPort, and
        /// Disconnect closes it.
        /// </summary>
        private AsynchronousNetworkClient m_NCUConnection = null;
        #endregion

        #region System Timers
        private NonReEntrantTimer m_TimeDateUpdateTimer = null;             // Timer to check the NSH date/time
        private bool m_bUseUpdateTimer;                                     // Flag controlling if this timer should be enabled
        #endregion System Timers

        #region Events

        #region NavControllerDelegates
        /// <summary>
        /// Property-change, state and connected events for listeners, subscribed through the
        /// SubscribeTo_ methods.
        /// </summary>
        private SuperDelegate m_NavControllerPropertyChangedDelegate = new SuperDelegate("m_NavControllerPropertyChangedDelegate");
        private SuperDelegate m_NavControllerStateChanged = new SuperDelegate("m_NavControllerStateChanged");
        private SuperDelegate m_NavControllerConnectedEvent = new SuperDelegate("m_NavControllerConnectedEvent");

        /// <summary>
        /// Guards m_NCUPortList: writers swap or refill the list, and readers copy or scan it.
        /// </summary>
        private LevelledReaderWriterLockSlim m_NCUPortListLock = new LevelledReaderWriterLockSlim(2, "m_NCUPortListLock");
        #endregion

        #region Devicedelegates
        /// <summary>
        /// Created in Initialise. Alarms and events are both fired while holding the write lock of
        /// m_DeviceAlarmDelegateLock.
        /// </summary>
        public SuperDelegate m_DeviceEventDelegate;
        public SuperDelegate m_DeviceAlarmDelegate;
        private LevelledReaderWriterLockSlim m_DeviceAlarmDelegateLock = new LevelledReaderWriterLockSlim(5, "m_DeviceAlarmDelegateLock");
        #endregion Device delegates
        #endregion Events

        /// <summary>
        /// Drives FPGA progress reports once the unit starts its CRC stage; FPGATimerDelegate
        /// counts its ticks up to 180.
        /// </summary>
        private NonReEntrantTimer m_FPGAUpdateTimer = new NonReEntrantTimer();
        private int m_nFPGATimerTicksElapsed = 0;
        #region Constructor / Destructor

        private bool m_bRequiresPermanentPower = false;

        /// <summary>
        /// Ticks of the Unix epoch. PSONTMS UTC seconds are added to this to form a CommonTime.
        /// </summary>
        private long m_PTPTimeZero;

        public NavigationSensorHub(NavControllerDeviceUID InstanceUID, ITimeProvider itp, BaseSuperDelegate connectedHandler, bool bIsRanger2MiniWithESH, bool bDisableWatchdog = false)
        {
            // The NSH Time is synchronised to the PC. The NSH must be connected after the time server.
            ApplicationSerializer serializer = ApplicationSerializer.Open(false);
            // A null serializer leaves the sync offset at 0. int.Parse throws if the stored
            // setting is not an integer.
            if (serializer != null)
            {
                m_nSyncOffset = int.Parse(serializer.GetSettingsData(
                    "DeviceManager",
                    "NSHTimeSyncOffset"
                ));

                // ensure the time is between -500 and 500
                int newOffset = m_nSyncOffset;
                // Folds the stored offset into -500..500 in whole-second steps, e.g. 1300 becomes
                // 300, -700 becomes 300, 500 stays 500 and 501 becomes -499. The folded value is
                // saved back only if it changed.
                while (newOffset > 500)
                {
                    newOffset -= 1000;
                }
                while (newOffset < -500)
                {
                    newOffset += 1000;
                }

                if (newOffset != m_nSyncOffset)
                {
                    m_nSyncOffset = newOffset;
                    serializer.SaveSettingsData(
                        "DeviceManager",
                        "NSHTimeSyncOffset", 
                        m_nSyncOffset.ToString()
                    );
                }
            }
            m_bIsRanger2MiniWithESH = bIsRanger2MiniWithESH;
            // ESH mode overrides the defaults before Initialise and RegisterWithTimeProvider run,
            // because registration reads HasOwnInstrumentTime.
            if (m_bIsRanger2MiniWithESH)
            {
                m_IPAddress = IPAddress.Parse(EthernetHelpers.s__sESHIpAddress);
                m_ManagementPort = 4000; // Always use telnet port, because the telnet portocol is not relevant, since 
                                         // TCP streams management messages in plain ASCII text.
                CanProvidePTPTime = true;
                HasOwnInstrumentTime = false;
            }
            // Subscribed before any connection exists, so the first FireReConnectEvent already
            // reaches this handler.
            SubscribeTo_NavControllerConnected(connectedHandler, 0);
            Initialise(InstanceUID, itp);
            // Read only when InitialiseNSH runs after a connection, so setting it here after
            // Initialise is early enough.
            m_bEnableWatchdog = !bDisableWatchdog;
            RegisterWithTimeProvider(InstanceUID, itp);
            // The FPGA timer is wired here but starts only when the unit reports 'CRC Checking'.
            m_FPGAUpdateTimer.Elapsed += FPGATimerDelegate;
            m_FPGAUpdateTimer.Interval = 1000;

            DateTime epoch = new DateTime(1970, 01, 01, 0, 0, 0, DateTimeKind.Utc);
            m_PTPTimeZero = epoch.Ticks;
        }

        /// <summary>
        /// Registers the callback the time provider uses to ask for a time reply: 'tms' for units
        /// with their own instrument time, and 'datetime ms' for units that only report common
        /// time. It also names this unit the common-time originator. A null UID skips registration;
        /// Load calls this again once it has read a UID.
        /// </summary>
        private void RegisterWithTimeProvider(NavControllerDeviceUID instanceUID, ITimeProvider itp)
        {
            if (instanceUID != null)
            {
                if (HasOwnInstrumentTime)
                {
                    itp.RegisterTimeOriginator(instanceUID.Value, RequestTimeOffsetDelegate);
                }
                else
                {
                    itp.RegisterTimeOriginator(instanceUID.Value, RequestCommonTimeDelegate);
                }
                itp.SetCommonTimeOriginator(instanceUID.Value);
            }
        }

        /// <summary>
        /// Callbacks handed to the time provider. The replies they trigger come back through
        /// DecodeNCUReply, not as return values.
        /// </summary>
        public void RequestTimeOffsetDelegate()
        {
            RequestTimeOffset();
        }

        public void RequestCommonTimeDelegate()
        {
            RequestDateTimeWithMilliseconds();
        }

        /// <summary>
        /// Removes this unit's time registration; UID and the time provider must both be set, or
        /// this throws.
        /// </summary>
        public void Delete()
        {
            // deregister the time origniator if there is one
            m_TimeProvider.DeregisterTimeOriginator(UID.Value);
        }

        /// <summary>
        /// Builds the XModem engine on the byte Transmit, the alarm and event delegates, and the
        /// update timer. The timer is not started until Connect(IPAddress, int) succeeds.
        /// </summary>
        private void Initialise(NavControllerDeviceUID InstanceUID, ITimeProvider itp)
        {
            m_XModem = new XModem(new XModem.Transmit(Transmit));

            m_TimeProvider = itp;

            // Initialise Superdelegates
            m_DeviceAlarmDelegate = new SuperDelegate("m_DeviceAlarmDelegate");
            m_DeviceEventDelegate = new SuperDelegate("m_DeviceEventDelegate");

            // Get the NavUnit ID and build the NavUnitAddress class
            m_InstanceUID = InstanceUID;

            m_TimeDateUpdateTimer = new NonReEntrantTimer(1000);
            m_TimeDateUpdateTimer.Elapsed += new ElapsedEventHandler(DateTimeUpdate);
        }

        /// <summary>
        /// Sends a watchdog override while the session can still carry it, then clears
        /// m_bUseUpdateTimer so the next timer tick stops the timer instead of polling.
        /// </summary>
        public void UnInitialise()
        {
            WatchdogOverride(120);

            m_bUseUpdateTimer = false;
        }

        public bool CanProvidePTPTime
        {
            get
            {
                return m_bCanProvidePTPTime;
            }
            set
            {
                m_bCanProvidePTPTime = value;
            }
        }

        public bool HasOwnInstrumentTime
        {
            get
            {
                return m_bHasOwnInstrumentTime;
            }
            set
            {
                m_bHasOwnInstrumentTime = value;
            }
        }

        /// <summary>
        /// Sends the watchdog override first, while the session is still open, then unsubscribes
        /// the reply handler, closes the session and marks the time provider as not synchronised to
        /// UTC.
        /// </summary>
        public void Disconnect()
        {            
            //Stop the NCU watchdog
            WatchdogOverride(120);
            TimeReference.ResetFirstPTPUpdateTime();
            if (m_NCUConnection != null)
            {
                m_NCUConnection.UnSubscribeForReception(new ReceiveData(ReceivedNCUReply));
                Console.WriteLine("NC Disconnect");
                m_NCUConnection.Close();
            }
            m_TimeProvider.SetNshSyncStatusUtc(false);
            m_TimeProvider.SetUTCSynchronisedFlag(false);
        }

        /// <summary>
        /// Progress tick for the FPGA stages after the image is sent. Each tick adds one, e.g. tick
        /// 90 reports 100*90/180 = 50 percent; after 180 ticks the timer stops and reports Idle
        /// with error value 1000. Exceptions, including one from an unset handler, are logged.
        /// </summary>
        private void FPGATimerDelegate(object sender, ElapsedEventArgs e)
        {
            try
            {
                m_nFPGATimerTicksElapsed++;

                if (m_nFPGATimerTicksElapsed > 180)
                {
                    m_FPGAUpdateTimer.Stop();
                    m_FPGAMode = FPGAUpdateStatus.Idle;
                    FPGAUpdateStatusEventArgs timerEvArgs = new FPGAUpdateStatusEventArgs(m_FPGAMode, 100, 1000, null);
                    m_FPGAStatusEventHandler(this, timerEvArgs);
                }
                else
                {
                    FPGAUpdateStatusEventArgs timerEvArgs;
                    // Once the unit has reported completion, the mode is back to Idle and 100
                    // percent is reported.
                    if (m_FPGAMode == FPGAUpdateStatus.Idle)
                    {
                        timerEvArgs = new FPGAUpdateStatusEventArgs(m_FPGAMode, 100, 0, null);
                    }
                    else
                    {
                        timerEvArgs = new FPGAUpdateStatusEventArgs(m_FPGAMode, (100 * m_nFPGATimerTicksElapsed / 180.0), 0, null);
                    }
                    m_FPGAStatusEventHandler(this, timerEvArgs);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        /// <summary>
        /// Commands are held back while an XModem transfer or FPGA update owns the link, because
        /// their text would mix with the binary stream or the stage messages.
        /// </summary>
        private bool CanSendCommands
        {
            get 
            {
                return (!m_bXModemMode && m_FPGAMode == FPGAUpdateStatus.Idle);
            }
        }

        #endregion Constructor / Destructor

        #region Event Handlers

        /// <summary>
        /// Time Date update event called by the update timer.
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void DateTimeUpdate(object o, EventArgs e)
        {
            // make sure we should be running this timer - it can start again on its own and we don't want it to
            if (!m_bUseUpdateTimer)
            {
                //stop the timer
                m_TimeDateUpdateTimer.Stop();
                return;
            }

            try
            {
                if(m_TimeDateUpdateTimer != null) // could have been disposed of on another thread
                {
                    // Stops the timer while the requests and sleeps run, so ticks cannot pile up;
                    // the Start at the end resumes it. An exception skips that Start, and the
                    // catch only logs it.
                    m_TimeDateUpdateTimer.Stop();

                    // ESH: a PSU request every 20 seconds, and a clock request every 20 seconds
                    // that also waits until 10 seconds after the last PSU request, so the two
                    // alternate. E.g. PSU at t=0, clock first at about t=11, next PSU at about
                    // t=21 and next clock at about t=31.
                    if (m_bIsRanger2MiniWithESH)
                    {
                        PCInstrumentTime now = PCInstrumentTime.Now;
                        if (now > m_lastEshPsuStatus + TimeSpan.FromSeconds(20))
                        {
                            m_lastEshPsuStatus = now;
                            RequestEshPsuStatusTcvrOn(60);
                        }
                        if (now > m_lastEshClockStatus + TimeSpan.FromSeconds(20) && now > m_lastEshPsuStatus + TimeSpan.FromSeconds(10))
                        {
                            m_lastEshClockStatus = now;
                            RequestClockStatus();
                        }
                    }
                    else
                    {
                        // Other units ask for time, PSU status and sync status on every tick, with
                        // 100 ms sleeps between the commands.
                        RequestTime();
                        Thread.Sleep(100);
                        RequestPSUStatus();
                        Thread.Sleep(100);
                        RequestSyncStatus();
                    }
                    Thread.Sleep(100);
                    // Both unit kinds refresh the port list on each tick, and each port reply also
                    // sets m_PortListReceivedEvent.
                    RequestPortList();
                    m_TimeDateUpdateTimer.Start();
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }
        #endregion Event Handlers

        #region Commands
        public ControllerStatus.State GetStatus()
        {
            return m_LastControllerStatus;
        }

        /// <summary>
        /// Returning null gives this remoted object an unlimited lease, so remoting does not
        /// disconnect it while idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
        #endregion Commands


        /// <summary>
        /// Is the NSH connected to the PC. This is true if a connection has ever been made.
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            bool bResult = false;

            // True only while the current session object reports Connected, so it is false before
            // the first Connect and after Disconnect.
            if (m_NCUConnection != null)
            {
                // has an initial connection been made
                if (m_NCUConnection.Connected == ConnectionStatus.Connected)
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Always stores the address and port, but connects only if not already connected, so a
        /// call while connected just changes the stored target and returns false. After a started
        /// connect, it enables and starts the status timer.
        /// </summary>
        public bool Connect(IPAddress Address, int nPort)
        {
            bool bResult = false;

            m_ManagementPort = nPort;
            m_IPAddress = Address;
            if (!IsConnected())
            {
                m_lastReconnectTime = PCInstrumentTime.Now;
                bResult = Connect();

                // enable the status update thread if it is not already enabled.
                // We need to keep this going so we have a connected system at all times
                if ((m_TimeDateUpdateTimer != null) && bResult)
                {
                    m_bUseUpdateTimer = true;
                    m_TimeDateUpdateTimer.Start();
                }
            }

            return bResult;
        }


        /// <summary>
        /// Attempt a connection to the NCU. Called from the constructor and the re-connect timer event
        /// </summary>
        public bool Connect()
        {
            bool bResult = false;
            // -1 is the port Load sets when none was saved. Each call creates and subscribes a new
            // NCUDataPort. True only means a connect was started; ConnectedEvent runs when it
            // completes.
            if ((m_IPAddress != IPAddress.None) && (m_ManagementPort != -1))
            {
                m_NCUConnection = new NCUDataPort(false, m_TimeProvider);
                m_NCUConnection.SubscribeForReception(new ReceiveData(ReceivedNCUReply));
                m_NCUConnection.SubscribeForIsConnected(new Connected(ConnectedEvent));

                // Start Connection
                m_NCUConnection.Connect(m_IPAddress, m_ManagementPort, false);
                Console.WriteLine("NC CONNECT");
                bResult = true;
            }

            return bResult;
        }

        public bool RequiresPermanentPower
        {
            get
            {
                return m_bRequiresPermanentPower;
            }

            set
            {
                m_bRequiresPermanentPower = value;
            }
        }

        /// <summary>
        /// Wait-callback form of the connect call on the current session object.
        /// </summary>
        private void ConnectThread(Object o)
        {
            m_NCUConnection.Connect(m_IPAddress, m_ManagementPort, false);
        }

        /// <summary>
        /// Sends 'watchdog on', so the unit's watchdog runs again after an override.
        /// </summary>
        private void TurnWatchdogOn()
        {
            Transmit("watchdog on\r");
        }

        /// <summary>
        /// Sends 'watchdog override n', where the byte limits n to 0-255. This class uses 120 on
        /// disconnect and uninitialise, 30 before a firmware load and 250 before an FPGA load.
        /// </summary>
        private void WatchdogOverride(byte nDuration)
        {
            Transmit(
                String.Format("watchdog override {0}\r", nDuration));
        }

        /// <summary>
        /// Called when a connection first gets made to the NCU or reconnected
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void ConnectedEvent(object o, EventArgs e)
        {
            //Create a work item so that the system that sends this 
            //event (DeviceConnectedManager) is free to process other events.
            ThreadPool.QueueUserWorkItem(new WaitCallback(InitialiseNSH), null);
            
        }

        /// <summary>
        /// Runs on a pool thread after each connect. It first sets the unit's clock from the PC,
        /// then requests offset, ports, network settings, version, date and PSU status, pushes the
        /// stored sync offset, requests the time and turns sync tracking on, with short sleeps
        /// between commands. Any command is dropped silently while CanSendCommands is false.
        /// </summary>
        private void InitialiseNSH(object o)
        {
            m_TimeMsgReceived = PCInstrumentTime.Now;
            if (m_TimeProvider != null)
            {
                // add a small delay otherwise the DTSmeans that cant get the unit to sync to UTC
                Thread.Sleep(200);
                CommonTime it;
                if (m_bIsRanger2MiniWithESH)
                {
                    // we need to eliminate time differences resulting from the OS on the ESH because we don't have
                    // control over how long it takes before the first command is issued
                    Thread.Sleep(3000);
                    it = new CommonTime(DateTime.UtcNow);
                }
                else
                {
                    // Other units take the provider's approximate common time at once.
                    it = m_TimeProvider.GetApproximateCommonTime();
                }
                SetDateTime( it );
            }
            //request the time etc. and store the result
            Thread.Sleep(200);
            RequestTimeOffset();
            Thread.Sleep(200);
            RequestPortList();
            Thread.Sleep(100);
            RequestNetworkSettings();
            Thread.Sleep(100);
            RequestVersionInfo();
            Thread.Sleep(100);
            RequestDate();
            Thread.Sleep(100);
            RequestPSUStatus();
            Thread.Sleep(100);
            SetSyncOffset(m_nSyncOffset); 
            Thread.Sleep(100);
            RequestTime();
            Thread.Sleep(100);
            SetSyncTrack(true);

            // Blocks until DecodeNCUReply parses a port list or 1000 ms pass; a timeout is not
            // treated as an error. The event auto-resets, so a port reply that arrived before this
            // wait still releases it immediately.
            m_PortListReceivedEvent.WaitOne(1000);

            // Set the watchdog to enable auto connection and restore 
            if (m_bEnableWatchdog)
            {
                TurnWatchdogOn();
            }

            Thread.Sleep(100);
            // Good is fired first, then the reconnect notifications; listeners see both on every
            // connection.
            m_NavControllerStateChanged.Fire(this, new ControllerStatus(m_InstanceUID, ControllerStatus.State.Good));
            FireReConnectEvent();
        }

        /// <summary>
        /// Tells listeners that every property may have changed, reports ReConnected and passes the
        /// session's interface name. m_NCUConnection must already be set.
        /// </summary>
        public void FireReConnectEvent()
        {
            m_NavControllerPropertyChangedDelegate.Fire(this, new NavControllerPropertyUpdateEventArgs(m_InstanceUID, NavControllerPropertyField.All));
            m_NavControllerStateChanged.Fire(this, new ControllerStatus(m_InstanceUID, ControllerStatus.State.ReConnected));
            m_NavControllerConnectedEvent.Fire(this, new NavControllerConnectedEventArgs(m_NCUConnection.GetInterfaceName()));
        }


        #region Data Processing and Decoding
        /// <summary>
        /// Routes each received packet by mode. In XModem mode the raw bytes go to the engine;
        /// during an FPGA update the text is scanned for stage keywords; otherwise it is appended
        /// to m_Buffer until the buffer ends with '&gt;', and then the whole buffer is decoded as
        /// one reply. A reply split across packets is joined, and a packet that ends mid-reply
        /// waits for the next one.
        /// </summary>
        private void ReceivedNCUReply(object o, EventArgs e)
        {
            ReceivedDataEventArgs ep = e as ReceivedDataEventArgs;

            if (ep != null)
            {
                DataPacket DataPkt = ep.DataPkt;

                if (DataPkt != null)
                {
                    if (m_bXModemMode)
                    {
                        m_XModem.ReceiveBytes(DataPkt.GetBytes());
                    }
                    else if(m_FPGAMode != FPGAUpdateStatus.Idle)
                    {
                        String sText = Encoding.Default.GetString(DataPkt.GetBytes());

                        // Stage keywords move m_FPGAMode forward. 'CRC Checking' also starts the
                        // progress timer at tick 5, about 3 percent, and 'Completed Successfully'
                        // returns to Idle, which reopens normal command and reply handling. Text
                        // without a keyword keeps the current stage, and each packet reports that
                        // stage with -1 as the percent.
                        if (sText.Contains("CRC Checking"))
                        {
                            m_FPGAMode = FPGAUpdateStatus.CRC;
                            m_nFPGATimerTicksElapsed = 5;
                            m_FPGAUpdateTimer.Start();
                        }
                        else if (sText.Contains("Erase"))
                        {
                            m_FPGAMode = FPGAUpdateStatus.Erase;
                        }
                        else if (sText.Contains("Programming UROW"))
                        {
                            m_FPGAMode = FPGAUpdateStatus.Program;
                        }
                        else if (sText.Contains("Verifying Array"))
                        {
                            m_FPGAMode = FPGAUpdateStatus.Verify;
                        }
                        else if (sText.Contains("Completed Successfully"))
                        {
                            m_FPGAMode = FPGAUpdateStatus.Idle;
                            m_FPGAUpdateTimer.Stop();
                        }
                        FPGAUpdateStatusEventArgs ev = new FPGAUpdateStatusEventArgs(m_FPGAMode, -1, 0, null);
                        m_FPGAStatusEventHandler(this, ev);
                    }
                    else
                    {
                        // The first packet of a reply fixes that reply's arrival time.
                        if (m_Buffer.Length == 0)
                        {
                            m_FirstByteTime = DataPkt.Timestamp;
                        }

                        // Add Received Bytes to the string
                        m_Buffer += Encoding.Default.GetString(DataPkt.GetBytes());

                        // has the reply completed
                        if (m_Buffer.EndsWith(">"))
                        {
                            // reset the string and decode the message, so a reply whose
                            // decoding throws is not decoded again with the next one
                            string sReply = m_Buffer;
                            m_Buffer = "";
                            DecodeNCUReply(sReply, m_FirstByteTime);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests the whole reply against every pattern in turn, so one reply can update several
        /// fields, and each match refreshes m_lastReplyTime. Properties that changed are OR-ed into
        /// one flag set and fired once at the end, so listeners get a single update per reply.
        /// </summary>
        void DecodeNCUReply(string sReply, InstrumentTime timeOfArrival)
        {
            PCInstrumentTime nowPC = PCInstrumentTime.Now;

            NavControllerPropertyField nNavControllerPropertiesToFire = NavControllerPropertyField.None;

            #region IP Address
            // IPAddress.TryParse writes straight into the field, and the IP property is flagged
            // only when the captured text parses as an address.
            if (Regex.IsMatch(sReply, m_sIPAddressRegEx))
            {
                m_lastReplyTime = nowPC;
                if (IPAddress.TryParse(
                          Regex.Match(sReply, m_sIPAddressRegEx).Groups["IPAddress"].ToString(), out m_IPAddress))
                {
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.IP;
                }
            }

            #endregion IP Address
            #region NetMask Address
            if (Regex.IsMatch(sReply, m_sNetMaskRegEx))
            {
                m_lastReplyTime = nowPC;
                if (IPAddress.TryParse(
                          Regex.Match(sReply, m_sNetMaskRegEx).Groups["NetMask"].ToString(), out m_NetMaskIPAddress))
                {
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.NetMask;
                }
            }

            #endregion NetMask Address
            #region Management Port
            // The pattern allows at most four digits, so a management port above 9999 is not
            // matched.
            if (Regex.IsMatch(sReply, m_sMgmtPortRegEx))
            {
                m_lastReplyTime = nowPC;
                if (int.TryParse(
                          Regex.Match(sReply, m_sMgmtPortRegEx).Groups["MgmtPort"].ToString(), out m_ManagementPort))
                {
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.MgmtPort;
                }
            }
            #endregion Management Port
            #region clockstatus
            // Only 'Synchronised to GPS using 1PPS Signal' marks the unit and the provider as
            // UTC-synchronised. Manual sync, free-wheeling and 'Clock Not Set' clear both flags.
            if (Regex.IsMatch(sReply, m_sClockStatusRegEx))
            {
                m_lastReplyTime = nowPC;
                if (sReply.Contains("Manual Time Sync"))
                {
                    m_TimeProvider.SetNshSyncStatusUtc(false);
                    m_TimeProvider.SetUTCSynchronisedFlag(false);
                }
                else if (sReply.Contains("Synchronised to GPS using 1PPS Signal"))
                {
                    m_TimeProvider.SetNshSyncStatusUtc(true);
                    m_TimeProvider.SetUTCSynchronisedFlag(true);
                }
                else if (sReply.Contains("Free wheeling after GPS sync"))
                {
                    m_TimeProvider.SetNshSyncStatusUtc(false);
                    m_TimeProvider.SetUTCSynchronisedFlag(false);
                }
                else
                {
                    m_TimeProvider.SetNshSyncStatusUtc(false);
                    m_TimeProvider.SetUTCSynchronisedFlag(false);
                }
                
            }
            #endregion clockstatus
            #region Sync
            // Only PTP mode 'Master (UTC)' sets the unit's UTC sync status; this block leaves the
            // provider's general UTC flag unchanged.
            Match syncMatch = Regex.Match(sReply, m_sSyncRegex);
            if (syncMatch.Success)
            {
                m_lastReplyTime = nowPC;
                if (syncMatch.Groups["PtpMode"].ToString() == "Master (UTC)")
                {
                    m_TimeProvider.SetNshSyncStatusUtc(true);
                }
                else
                {
                    m_TimeProvider.SetNshSyncStatusUtc(false);
                }
            }
            #endregion Sync

            #region NSH/ESH Utc Time
            // Builds a UTC DateTime from a 'datetime ms' reply and keeps its offset to PC time in
            // the ten-entry window. It reports PC now plus the largest offset as common time: a
            // delay in delivery raises now and lowers that reply's offset, so the largest comes
            // from the least-delayed reply. E.g. offsets of 5, 12 and 8 ms give now + 12 ms.
            if (Regex.IsMatch(sReply, m_sDateTimeWithMsRegEx))
            {
                PCInstrumentTime now = PCInstrumentTime.Now;
                m_lastReplyTime = nowPC;

                Match match = Regex.Match(sReply, m_sDateTimeWithMsRegEx);
                int nYear = int.Parse(match.Groups["Year"].ToString());
                int nMonth = int.Parse(match.Groups["Month"].ToString());
                int nDay = int.Parse(match.Groups["Day"].ToString());

                int nHours = int.Parse(match.Groups["Hour"].ToString());
                int nMins = int.Parse(match.Groups["Minute"].ToString());
                // Seconds carry a fraction and are parsed with the invariant culture, so the dot
                // works under any PC locale; they are added as a TimeSpan onto the whole minute.
                double nSeconds = double.Parse(match.Groups["Second"].ToString(), CultureInfo.InvariantCulture);

                DateTime datetime = new DateTime(nYear, nMonth, nDay, nHours, nMins, 0, DateTimeKind.Utc);
                m_EshCommonTime = datetime + TimeSpan.FromSeconds(nSeconds);
                m_TimeMsgReceived = now;

                m_TimeProvider.NshOrEshSyncReceived();

                long ticksOffset = m_EshCommonTime.Ticks - now.Ticks;
                m_lastEshTimeOffsets.Add(ticksOffset);
                // Keeps only the ten most recent offsets, dropping the oldest first.
                if (m_lastEshTimeOffsets.Count > 10)
                {
                    m_lastEshTimeOffsets.RemoveAt(0);
                }

                //and set the common time to the timestamp - the offset
                long maxOffset = Int64.MinValue;
                foreach (long offset in m_lastEshTimeOffsets)
                {
                    if (offset > maxOffset)
                    {
                        maxOffset = offset;
                    }
                }

                DateTime sonarsourceEsnTime = new DateTime(now.Ticks + maxOffset, DateTimeKind.Utc);

                // ESH has no time Instrument, it reports Common Time. Ranger 2 DTS has an Instrument Time, but we expect to receive
                // PSONTMS for the NCU API Layer only and never PSONTMC for the NCU API Layer.
                m_TimeProvider.NewTimeOffsetHandler(UID.Value, InstrumentTime.MinValue, new CommonTime(sonarsourceEsnTime), m_TimeMsgReceived, true, m_TimeMsgReceived);
            }
            #endregion NSH UTC Time

            #region NSH/ESH time
            // Matches the first h:m:s text in any reply. It is parsed with en-GB and
            // AssumeUniversal; with no date part, TryParse places it on the current date.
            // m_TimeMsgReceived moves only on success, and a failed parse leaves m_EshCommonTime
            // at DateTime.MinValue.
            if (Regex.IsMatch(sReply, m_sTimeRegEx))
            {
                m_lastReplyTime = nowPC;
                string sText = Regex.Match(sReply, m_sTimeRegEx).Groups["Time"].ToString();
                // here it is assumes that all units apart from the QS are in UK time => use en-GB
                // still not correct => change to local to make more globally correct
                CultureInfo cultureInfo = new CultureInfo("en-GB");
                if (DateTime.TryParse(sText, cultureInfo, DateTimeStyles.AssumeUniversal, out m_EshCommonTime))
                {
                    m_TimeMsgReceived = PCInstrumentTime.Now;
                }
            }
            #endregion NSH/ESH time
            #region NSH date
            // Read day first through en-GB, e.g. 03/04/... is the third day of the fourth month. A
            // failed parse leaves m_NCUDate at DateTime.MinValue.
            if (Regex.IsMatch(sReply, m_sDateRegEx))
            {
                m_lastReplyTime = nowPC;
                string sText = Regex.Match(sReply, m_sDateRegEx).Groups["Date"].ToString();
                CultureInfo cultureInfo = new CultureInfo("en-GB");
                DateTime.TryParse(sText, cultureInfo, DateTimeStyles.AssumeUniversal, out m_NCUDate);
            }
            #endregion NSH date
            #region NSH/ESH Utc Time (PSONTMS)
            // E.g. NSHTime 12.5 and UTCTime 1000.25 give an InstrumentTime of 125,000,000 ticks
            // and a CommonTime of m_PTPTimeZero plus 10,002,500,000 ticks; the casts truncate
            // sub-tick parts. The pair goes to the provider with the reply's first-byte time as
            // its arrival time.
            Match psontmsMatch = m_PSONTMSRegEx.Match(sReply);
            if (psontmsMatch.Success)
            {
                m_lastReplyTime = nowPC;

                // get the instrument and common times from the string and create a local and remote time class for them
                double nshTimeSeconds = Double.Parse(psontmsMatch.Groups["NSHTime"].ToString(), CultureInfo.InvariantCulture);
                double utcTimeSeconds = Double.Parse(psontmsMatch.Groups["UTCTime"].ToString(), CultureInfo.InvariantCulture);
                InstrumentTime it = new InstrumentTime((Int64)(nshTimeSeconds * TimeSpan.TicksPerSecond), UID.Value);
                CommonTime ct = new CommonTime((Int64)(utcTimeSeconds * TimeSpan.TicksPerSecond) + m_PTPTimeZero);

                // set the latest arrival time to this time
                m_TimeMsgReceived = nowPC;

                // PCInstrumentTime hosting NSH is the same as PCInstrumentTime hosting Time.
                m_TimeProvider.NshOrEshSyncReceived();
                m_TimeProvider.NewTimeOffsetHandler(UID.Value, it, ct, timeOfArrival, true, m_TimeMsgReceived);
            }
            #endregion NSH/ESH time (PSONTMS)

            #region Firmware
            // The version is stored and flagged even when unchanged, and the version alarm is
            // raised or cleared on every firmware reply, against the ESH or NSH minimum as the
            // flag selects.
            if (Regex.IsMatch(sReply, m_sFirmWareRegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_sFirmWareRegEx);

                m_NCUfirmware = match.Groups["Firmware"].ToString();
                nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Firmware;
                
                //check this against the current NCU firmware version and if the version is not
                // greater raise an alarm
                if (m_bIsRanger2MiniWithESH)
                {
                    if (CompareFirmwareVersion(m_NCUfirmware, m_sESHFirmwareVersionRequired) == ComparisonResult.LessThan)
                    {
                        PublishAlarm(DeviceAlarms.NSHFirmwareVersion, DeviceAlarmState.Raise,
                            m_NCUfirmware, "ESH", m_sESHFirmwareVersionRequired);
                    }
                    else
                    {
                        PublishAlarm(DeviceAlarms.NSHFirmwareVersion, DeviceAlarmState.Clear);
                    }
                }
                else                    
                if (CompareFirmwareVersion(m_NCUfirmware, m_sNSHFirmwareVersionRequired) == ComparisonResult.LessThan)
                {
                    PublishAlarm(DeviceAlarms.NSHFirmwareVersion, DeviceAlarmState.Raise,
                        m_NCUfirmware, "NSH", m_sNSHFirmwareVersionRequired);
                }
                else
                {
                    PublishAlarm(DeviceAlarms.NSHFirmwareVersion, DeviceAlarmState.Clear);
                }
            }
            #endregion Firmware

            #region FPGA Information
            // Each FPGA line updates only its own version and type, so a reply missing a line
            // keeps that line's earlier values.
            if (Regex.IsMatch(sReply, m_sFPGAU2RegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_sFPGAU2RegEx);
                m_FPGAU2firmware = match.Groups["FPGAU2"].ToString();
                Group g = match.Groups["Type"];
                if (g != null)
                {
                    m_FPGAU2Type = g.ToString();
                }
            }
            if (Regex.IsMatch(sReply, m_sFPGAU3RegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_sFPGAU3RegEx);
                m_FPGAU3firmware = match.Groups["FPGAU3"].ToString();
                Group g = match.Groups["Type"];
                if (g != null)
                {
                    m_FPGAU3Type = g.ToString();
                }
            }
            if (Regex.IsMatch(sReply, m_sFPGAU26RegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_sFPGAU26RegEx);
                m_FPGAU26firmware = match.Groups["FPGAU26"].ToString();
                Group g = match.Groups["Type"];
                if (g != null)
                {
                    m_FPGAU26Type = g.ToString();
                }
            }
            if (Regex.IsMatch(sReply, m_sFPGAU63RegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_sFPGAU63RegEx);
                m_FPGAU63firmware = match.Groups["FPGAU63"].ToString();
                Group g = match.Groups["Type"];
                if (g != null)
                {
                    m_FPGAU63Type = g.ToString();
                }
            }
            #endregion FPGA Information
            #region Serial Ports
            // A port list is recognised by at least one serial line, and trigger lines in the same
            // reply are then parsed too. The list is swapped whole under the write lock, so
            // readers see either the old or the new list. The event is set in either case,
            // releasing InitialiseNSH.
            if (Regex.IsMatch(sReply, m_sSerialPortsRegex))
            {
                m_lastReplyTime = nowPC;

                List<NCUPortDescriptor> npd = new List<NCUPortDescriptor>();

                npd = ParseSerialPortList(sReply, m_sSerialPortsRegex, m_bIsRanger2MiniWithESH);
                npd.AddRange(ParseTriggerPortList(sReply, m_sTriggerPortsRegex));

                if(npd.Count != 0)
                {
                    using (m_NCUPortListLock.EnterWrite())
                    {
                        m_NCUPortList = npd;
                    }
                }

                //tell the reconnect thread that we are ready to get a port!
                m_PortListReceivedEvent.Set();
            }
            #endregion Serial Ports
            #region 48V PSU Status
            // A supply moves to Failed once and fires the failure event only on that transition.
            // OK after Failed fires the resolved event, while OK straight from Unknown, as on the
            // first reply or after CheckConnection reset it, sets Ok silently. Words other than
            // FAILED and OK change nothing, and the 24V, 5V, 3V3 and TEMP blocks below follow the
            // same rules.
            if (Regex.IsMatch(sReply, m_s48vPSUStatusRegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_s48vPSUStatusRegEx);
                if (match.Groups["Status"].ToString() == "FAILED")
                {
                    if (m_48vPSUStatus != PSUStatus.Failed)
                    {
                        m_48vPSUStatus = PSUStatus.Failed;
                        nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.FortyEightVolts;
                        PublishEvent(DeviceEvents.ePSUFailed48v, true);
                    }
                }
                else if (match.Groups["Status"].ToString() == "OK" && (m_48vPSUStatus != PSUStatus.Ok))
                {
                    if (m_48vPSUStatus != PSUStatus.Unknown)
                    {
                        PublishEvent(DeviceEvents.ePSUFailed48v, false);
                    }
                    m_48vPSUStatus = PSUStatus.Ok;
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.FortyEightVolts;
                }
            }
            #endregion 48V PSU Status
            #region 24V PSU Status
            if (Regex.IsMatch(sReply, m_s24vPSUStatusRegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_s24vPSUStatusRegEx);
                if (match.Groups["Status"].ToString() == "FAILED")
                {
                    if (m_24vPSUStatus != PSUStatus.Failed)
                    {
                        m_24vPSUStatus = PSUStatus.Failed;
                        nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.TwentyFourVolts;
                        PublishEvent(DeviceEvents.ePSUFailed24v, true);
                    }
                }
                else if (match.Groups["Status"].ToString() == "OK" && (m_24vPSUStatus != PSUStatus.Ok))
                {
                    if (m_24vPSUStatus != PSUStatus.Unknown)
                    {
                        PublishEvent(DeviceEvents.ePSUFailed24v, false);
                    }
                    m_24vPSUStatus = PSUStatus.Ok;
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.TwentyFourVolts;
                }
            }
            #endregion 24V PSU Status
            #region 5V PSU Status
            if (Regex.IsMatch(sReply, m_s5vPSUStatusRegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_s5vPSUStatusRegEx);
                if (match.Groups["Status"].ToString() == "FAILED")
                {
                    if (m_5vPSUStatus != PSUStatus.Failed)
                    {
                        m_5vPSUStatus = PSUStatus.Failed;
                        nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.FiveVolts;
                        PublishEvent(DeviceEvents.ePSUFailed5v, true);
                    }
                }
                else if (match.Groups["Status"].ToString() == "OK" && (m_5vPSUStatus != PSUStatus.Ok))
                {
                    if (m_5vPSUStatus != PSUStatus.Unknown)
                    {
                        PublishEvent(DeviceEvents.ePSUFailed5v, false);
                    }
                    m_5vPSUStatus = PSUStatus.Ok;
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.FiveVolts;
                }
            }
            #endregion 5V PSU Status
            #region 3v3 PSU Status
            if (Regex.IsMatch(sReply, m_s3v3PSUStatusRegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_s3v3PSUStatusRegEx);
                if (match.Groups["Status"].ToString() == "FAILED")
                {
                    if (m_3v3PSUStatus != PSUStatus.Failed)
                    {
                        m_3v3PSUStatus = PSUStatus.Failed;
                        nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.ThreeVoltsThree;
                        PublishEvent(DeviceEvents.ePSUFailed3v3, true);
                    }
                }
                else if (match.Groups["Status"].ToString() == "OK" && (m_3v3PSUStatus != PSUStatus.Ok))
                {
                    if (m_3v3PSUStatus != PSUStatus.Unknown)
                    {
                        PublishEvent(DeviceEvents.ePSUFailed3v3, false);
                    }
                    m_3v3PSUStatus = PSUStatus.Ok;
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.ThreeVoltsThree;
                }
            }
            #endregion 3v3 PSU Status
            #region TEMP PSU Status
            if (Regex.IsMatch(sReply, m_sTempPSUStatusRegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_sTempPSUStatusRegEx);
                if (match.Groups["Status"].ToString() == "FAILED")
                {
                    if (m_TempPSUStatus != PSUStatus.Failed)
                    {
                        m_TempPSUStatus = PSUStatus.Failed;
                        nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Temperature;
                        List<string> lParams = new List<string>();
                        lParams.Add(Name);
                        PublishEvent(DeviceEvents.eNSHOverheated, true);
                    }
                }
                else if (match.Groups["Status"].ToString() == "OK" && (m_TempPSUStatus != PSUStatus.Ok))
                {
                    if (m_TempPSUStatus != PSUStatus.Unknown)
                    {
                        // send the event as maybe something is still wrong
                        PublishEvent(DeviceEvents.eNSHOverheated, false);
                    }
                    m_TempPSUStatus = PSUStatus.Ok;
                    nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Temperature;
                }
            }
            #endregion TEMP PSU Status

            #region TCVR 3,4, & 5 Power Status
            // The previous status is saved because the decoder also returns true for voltage and
            // current changes. Only a status change publishes the slot event, flagged as raised
            // only when the new status is Failed, so Unknown to 24V or Failed to Off publishes a
            // resolved event.
            PSUStatus previousTcvrPSUStatus = m_Tcvr3PSUStatus;
            if(DecodeTcvrPwrSupplyStatus(sReply, m_sTcvr3PSUStatusRegEx, ref m_Tcvr3PSUStatus, ref m_dTcvr3Voltage, ref m_dTcvr3Current))
            {
                m_lastReplyTime = nowPC;
                nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Tcvr3;
                if (previousTcvrPSUStatus != m_Tcvr3PSUStatus)
                {
                    //TCVR3 is connected to Tx/Rx slot3 and this is terrible Hardware engineering practice to reference a
                    //connector using a reference other than the name as labelled on the connector.
                    PublishEvent(DeviceEvents.eTransceiverPowerFailureSlot3, (m_Tcvr3PSUStatus == PSUStatus.Failed));
                }
            }
            previousTcvrPSUStatus = m_Tcvr4PSUStatus;
            if(DecodeTcvrPwrSupplyStatus(sReply, m_sTcvr4PSUStatusRegEx, ref m_Tcvr4PSUStatus, ref m_dTcvr4Voltage, ref m_dTcvr4Current))
            {
                m_lastReplyTime = nowPC;
                nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Tcvr4;
                if (previousTcvrPSUStatus != m_Tcvr4PSUStatus)
                {
                    //Horrible practice, but as above.
                    PublishEvent(DeviceEvents.eTransceiverPowerFailureSlot4, (m_Tcvr4PSUStatus == PSUStatus.Failed));
                }
            }
            previousTcvrPSUStatus = m_Tcvr5PSUStatus;
            if(DecodeTcvrPwrSupplyStatus(sReply, m_sTcvr5PSUStatusRegEx, ref m_Tcvr5PSUStatus, ref m_dTcvr5Voltage, ref m_dTcvr5Current))
            {
                m_lastReplyTime = nowPC;
                nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Tcvr5;
                if (previousTcvrPSUStatus != m_Tcvr5PSUStatus)
                {
                    //Horrible practice, but as above.
                    PublishEvent(DeviceEvents.eTransceiverPowerFailureSlot5, (m_Tcvr5PSUStatus == PSUStatus.Failed));
                }
            }
            #endregion TCVR 3,4, & 5 Power Status
            #region Active Connections
            if (Regex.IsMatch(sReply, m_sConnectionStatusRegEx))
            {
                m_lastReplyTime = nowPC;
                Match match = Regex.Match(sReply, m_sConnectionStatusRegEx);
                // Active connection count taken from a 'status' reply.
                m_nActiveConnections = int.Parse(match.Groups["Active"].ToString());
            }
            #endregion Active Connections

            // One property event covers every field this reply changed; replies that changed
            // nothing fire none.
            if (nNavControllerPropertiesToFire != NavControllerPropertyField.None)
            {
                m_NavControllerPropertyChangedDelegate.Fire(this, new NavControllerPropertyUpdateEventArgs(m_InstanceUID, nNavControllerPropertiesToFire));
            }
        }

        /// <summary>
        /// Decodes any TCVR PSU Status message that may be present in the string reply
        /// </summary>
        /// <param name="sReply"></param>
        /// <param name="sRegex"></param>
        /// <param name="psuStatus"></param>
        /// <param name="dTcvrVoltage"></param>
        /// <param name="dTcvrCurrent"></param>
        /// <returns>True if one or more of the TCVR PSU status values has changed</returns>
        private static bool DecodeTcvrPwrSupplyStatus(string sReply, string sRegex, ref PSUStatus psuStatus, ref double dTcvrVoltage, ref double dTcvrCurrent)
        {
            bool bResult = false;
            try
            {
                // FAILED and OFF set the status and skip the readings. Any other word first takes
                // the volts and amps when they differ from the stored ones, then sets the 24V or
                // 48V status, and other words keep the previous status. E.g. 'TCVR3: 24V [23.9V
                // 0.4' from Unknown stores 23.9 and 0.4, sets TwentyFourVolts and returns true.
                if (Regex.IsMatch(sReply, sRegex))
                {
                    Match match = Regex.Match(sReply, sRegex);
                    if (match.Groups["Status"].ToString() == "FAILED")
                    {
                        if (psuStatus != PSUStatus.Failed)
                        {
                            psuStatus = PSUStatus.Failed;
                            bResult = true;
                        }
                    }
                    else if (match.Groups["Status"].ToString() == "OFF")
                    {
                        if (psuStatus != PSUStatus.Off)
                        {
                            psuStatus = PSUStatus.Off;
                            bResult = true;
                        }
                    }
                    else
                    {
                        String s = match.Groups["Voltage"].Value;
                        if (s != string.Empty)
                        {
                            double dVoltage = Double.MinValue;
                            // Invariant culture keeps the decimal point valid whatever the PC's
                            // locale.
                            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out dVoltage))
                            {
                                if (dVoltage != dTcvrVoltage)
                                {
                                    dTcvrVoltage = dVoltage;
                                    bResult = true;
                                }
                            }
                        }
                        s = match.Groups["Current"].Value;
                        if (s != string.Empty)
                        {
                            double dCurrent = Double.MinValue;
                            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out dCurrent))
                            {
                                if (dCurrent != dTcvrCurrent)
                                {
                                    dTcvrCurrent = dCurrent;
                                    bResult = true;
                                }
                            }
                        }
                        if (match.Groups["Status"].ToString() == "24V")
                        {
                            if (psuStatus != PSUStatus.TwentyFourVolts)
                            {
                                psuStatus = PSUStatus.TwentyFourVolts;
                                bResult = true;
                            }
                        }
                        else if (match.Groups["Status"].ToString() == "48V")
                        {
                            if (psuStatus != PSUStatus.FortyEightVolts)
                            {
                                psuStatus = PSUStatus.FortyEightVolts;
                                bResult = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged, and whatever result had been reached so far is returned.
                WindowsEvent.Log(e);
            }
            return bResult;
        }

        #endregion Data Processing and Decoding - Transmission

        /// <summary>
        /// Compares dot-separated integer versions part by part and pads the shorter one with
        /// zeros, so 4.0 equals 4.0.0 and 4.1 is greater than 4.0.9; the first differing part
        /// decides. A part that is not a whole number makes int.Parse throw FormatException.
        /// </summary>
        private ComparisonResult CompareFirmwareVersion(string sVersionA, string sVersionB)
        {
            ComparisonResult result = ComparisonResult.Equal;

            //split the two version numbers up to give an array of numbers
            List<int> aVersionA = sVersionA.Split('.').Select(int.Parse).ToList<int>();
            List<int> aVersionB = sVersionB.Split('.').Select(int.Parse).ToList<int>();

            // make the arrays equal lengths
            while (aVersionA.Count < aVersionB.Count)
            {
                aVersionA.Add(0);
            }
            while (aVersionB.Count < aVersionA.Count)
            {
                aVersionB.Add(0);
            }

            // compare the array elements
            for (int i = 0; i < aVersionA.Count; i++)
            {
                if (aVersionA[i] > aVersionB[i])
                {
                    result = ComparisonResult.GreaterThan;
                    break;
                }
                else if (aVersionB[i] > aVersionA[i])
                {
                    result = ComparisonResult.LessThan;
                    break;
                }
            }
            return result;
        }

        #region NSH Commands

        /// <summary>
        /// Wrapper class for sending Data
        /// </summary>
        class XModemTransmitData
        {
            /// <summary>
            /// Carries the image and the progress handler through the single object that a
            /// WaitCallback accepts.
            /// </summary>
            public byte[] Bytes;
            public EventHandler<XModemStatusEventArgs> EvHandler;
            public XModemTransmitData(byte[] b, EventHandler<XModemStatusEventArgs> handler)
            {
                Bytes = b;
                EvHandler = handler;
            }
        }

        /// <summary>
        /// Overrides the watchdog, switches received bytes to the XModem engine, sends 'Software
        /// Load' with the length as eight hex digits and the checksum in decimal (e.g. 70000 bytes
        /// gives 00011170), then sends the image on a pool thread. Returns whether the work item
        /// was queued, not whether the transfer succeeded, and false while another transfer or FPGA
        /// update is active.
        /// </summary>
        public bool UpdateFirmware(byte[] firmware, ushort checksum, EventHandler<XModemStatusEventArgs> PacketSentEvent)
        {
            bool bResult = false;

            try
            {
                if (CanSendCommands)
                {
                    Thread.Sleep(100);

                    WatchdogOverride(30);

                    // The mode flag is set before the command, so the unit's XModem handshake
                    // bytes reach the engine instead of the text buffer.
                    m_bXModemMode = true;
                    Thread.Sleep(200);
                    String sLength = firmware.Length.ToString("X8");
                    String sCksum = checksum.ToString();

                    Transmit("Software Load " + sLength + " " + sCksum + "\r");

                    XModemTransmitData xmtd = new XModemTransmitData(firmware, PacketSentEvent);

                    bResult = System.Threading.ThreadPool.QueueUserWorkItem(new
                        System.Threading.WaitCallback(XModemTransmitThread), xmtd);
                }
            }
            catch (Exception e)
            {
                WindowsEvent.Log(e);
            }
            return bResult;
        }

        /// <summary>
        /// Records PacketSentEvent as the handler for every later FPGA stage report, then sends
        /// 'FPGA Load &lt;device&gt; &lt;checksum&gt; &lt;length&gt;', with the checksum as four
        /// hex digits and the length in decimal, e.g. checksum 4660 gives 1234. XModem packet
        /// progress is reported through FPGAXModemPacketReceivedEvent.
        /// </summary>
        public bool UpdateFPGA(byte[] fpga_image, ushort checksum, EventHandler<FPGAUpdateStatusEventArgs> PacketSentEvent, String sDeviceName)
        {
            m_FPGAStatusEventHandler = PacketSentEvent;
            bool bResult = false;
            try
            {
                if (CanSendCommands)
                {
                    Thread.Sleep(100);
                    WatchdogOverride(250);
                    m_bXModemMode = true;
                    Thread.Sleep(200);
                    Transmit("FPGA Load " + StripLineBreaks(sDeviceName) + " " + checksum.ToString("X4") + " " + fpga_image.Length.ToString() + "\r");

                    XModemTransmitData xmtd = new XModemTransmitData(fpga_image, new EventHandler<XModemStatusEventArgs>(FPGAXModemPacketReceivedEvent));

                    bResult = System.Threading.ThreadPool.QueueUserWorkItem(new
                        System.Threading.WaitCallback(FPGAXModemTransmitThread), xmtd);
                }
            }
            catch (Exception e)
            {
                WindowsEvent.Log(e);
            }
            return bResult;
        }

        /// <summary>
        /// Scales XModem percent down by 32.2 for the FPGA progress report, e.g. a transfer at 100
        /// percent reports about 3.1.
        /// </summary>
        public void FPGAXModemPacketReceivedEvent(object sender, XModemStatusEventArgs e) 
        {
            FPGAUpdateStatusEventArgs ev = new FPGAUpdateStatusEventArgs(FPGAUpdateStatus.XModem, e.PercentageComplete/32.2, e.Error, e);
            m_FPGAStatusEventHandler(this, ev);
        }

        /// <summary>
        /// Sends the image, then enters the CRC stage when XmodemTransmit returns a positive value.
        /// The mode changes before the finally block clears XModem mode, so following text goes to
        /// the stage scanner rather than the reply buffer. The finally block also detaches the
        /// handler and sends a bare CR, whether the transfer succeeded or threw.
        /// </summary>
        private void FPGAXModemTransmitThread(Object o)
        {
            XModemTransmitData xmtd = o as XModemTransmitData;
            try
            {
                if (xmtd.EvHandler != null)
                {
                    m_XModem.PacketSent += xmtd.EvHandler;
                }
                if (m_XModem.XmodemTransmit(xmtd.Bytes, xmtd.Bytes.Length, 20) > 0)
                {
                    m_FPGAMode = FPGAUpdateStatus.CRC;
                }
            }
            catch (Exception)
            {
                // do nothing
            }
            finally
            {
                if (xmtd.EvHandler != null)
                {
                    m_XModem.PacketSent -= xmtd.EvHandler;
                }
                m_bXModemMode = false;
                Transmit("\r");
            }
        }

        /// <summary>
        /// Like the FPGA thread but with no stage afterwards, so normal reply decoding resumes once
        /// the finally block clears XModem mode.
        /// </summary>
        private void XModemTransmitThread(Object o)
        {
            XModemTransmitData xmtd = o as XModemTransmitData;
            try
            {
                if (xmtd.EvHandler != null)
                {
                    m_XModem.PacketSent += xmtd.EvHandler;
                }
                m_XModem.XmodemTransmit(xmtd.Bytes, xmtd.Bytes.Length, 20);
            }
            catch (Exception)
            {
                // do nothing
            }
            finally
            {
                if (xmtd.EvHandler != null)
                {
                    m_XModem.PacketSent -= xmtd.EvHandler;
                }
                m_bXModemMode = false;
                Transmit("\r");
            }
        }


        /// <summary>
        /// Request the NSH port list
        /// </summary>
        public bool RequestPortList()
        {
            // Each request returns false without sending while a transfer owns the link, otherwise
            // the result of Transmit. Replies arrive later through DecodeNCUReply.
            return CanSendCommands ? Transmit("port\r") : false;
        }

        /// <summary>
        /// Request the NSH Network Settings
        /// </summary>
        public bool RequestNetworkSettings()
        {
            return CanSendCommands ? Transmit("net\r") : false;
        }

        /// <summary>
        /// Runs CheckConnection first, like the other polled requests, so the polling cadence also
        /// drives failure detection and reconnects.
        /// </summary>
        public bool RequestEshPsuStatusTcvrOn(int psuTimeoutSeconds)
        {
            if (CanSendCommands)
            {
                CheckConnection();
                return Transmit("PSUSTATUS TCVR: " + psuTimeoutSeconds.ToString() + "\r");
            }
            return false;
        }

        /// <summary>
        /// Request the NSH Time
        /// </summary>
        public bool RequestTime()
        {
            if (CanSendCommands)
            {
                CheckConnection();
                return Transmit("time\r");
            }
            return false;
        }

        public bool RequestDateTimeWithMilliseconds()
        {
            if (CanSendCommands)
            {
                CheckConnection();
                // The reply is matched by the date/time-with-milliseconds pattern and sets the ESH
                // common-time offset.
                return Transmit("datetime ms\r");
            }
            return false;
        }

        public bool RequestClockStatus()
        {
            if (CanSendCommands)
            {
                CheckConnection();
                return Transmit("clockstatus\r");
            }
            return false;
        }
        
        public bool RequestTimeOffset()
        {
            if (CanSendCommands)
            {
                CheckConnection();
                // 'tms' asks for a PSONTMS sentence pairing instrument time with UTC.
                return Transmit("tms\r");
            }
            return false;
        }

        /// <summary>
        /// Request the NSH Date
        /// </summary>
        public bool RequestDate()
        {
            return CanSendCommands ? Transmit("date\r") : false;
        }

        /// <summary>
        /// Request the NSH firmware version
        /// </summary>
        public bool RequestVersionInfo()
        {
            // This command alone is ended with CR LF.
            return CanSendCommands ? Transmit("version\r\n") : false;
        }

        public bool RequestSyncStatus()
        {
            return CanSendCommands ? Transmit("Sync\r") : false;
        }
        /// <summary>
        /// Request the PSU status
        /// </summary>
        public bool RequestPSUStatus()
        {
            // The 'diag' reply carries the supply lines that the PSU and transceiver patterns
            // match.
            return CanSendCommands ? Transmit("PSUStatus diag\r") : false;
        }

        public bool RequestFPGAInfo()
        {
            return CanSendCommands ? Transmit("fpga\r") : false;
        }

        public bool RequestConnectionsStatus()
        {
            return CanSendCommands ? Transmit("status\r") : false;
        }

        public bool RequestReBoot()
        {
            // Sends 'boot hard' through the normal gate.
            return CanSendCommands ? Transmit("boot hard\r") : false;
        }
        #endregion NSH Commands

        /// <summary>
        /// Under ten seconds since the last matched reply is Good; it clears the alarm and
        /// announces the connection once on the transition. Otherwise the state is Failed: entering
        /// it raises the alarm and resets every supply to Unknown, so the next OK starts fresh,
        /// then reconnects at most every ten seconds. As m_lastReplyTime starts at MinValue, a
        /// check before any reply reports Failed.
        /// </summary>
        private void CheckConnection()
        {
            double nTimeout = 10;//Should get a response every 1 second
            try
            {
                if (m_TimeProvider != null)
                {
                    PCInstrumentTime now = PCInstrumentTime.Now;
                    if (now - m_lastReplyTime < TimeSpan.FromSeconds(nTimeout))
                    {
                        if (m_LastControllerStatus != ControllerStatus.State.Good)
                        {
                            m_LastControllerStatus = ControllerStatus.State.Good;
                            PublishAlarm(DeviceAlarms.ConnectionToNCUFailed, DeviceAlarmState.Clear);
                            PublishEvent(DeviceEvents.eDeviceConnected);
                        }
                    }
                    else
                    {
                        if (m_LastControllerStatus != ControllerStatus.State.Failed)
                        {
                            m_LastControllerStatus = ControllerStatus.State.Failed;
                            NavControllerPropertyField nNavControllerPropertiesToFire = NavControllerPropertyField.None;

                            PublishAlarm(DeviceAlarms.ConnectionToNCUFailed, DeviceAlarmState.Raise);
                            m_48vPSUStatus = PSUStatus.Unknown;
                            m_24vPSUStatus = PSUStatus.Unknown;
                            m_5vPSUStatus = PSUStatus.Unknown;
                            m_3v3PSUStatus = PSUStatus.Unknown;
                            m_TempPSUStatus = PSUStatus.Unknown;
                            m_Tcvr3PSUStatus = PSUStatus.Unknown;
                            m_Tcvr4PSUStatus = PSUStatus.Unknown;
                            m_Tcvr5PSUStatus = PSUStatus.Unknown;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.FortyEightVolts;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.TwentyFourVolts;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.FiveVolts;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.ThreeVoltsThree;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Temperature;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Tcvr3;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Tcvr4;
                            nNavControllerPropertiesToFire = nNavControllerPropertiesToFire | NavControllerPropertyField.Tcvr5;
                            if (nNavControllerPropertiesToFire != NavControllerPropertyField.None)
                            {
                                m_NavControllerPropertyChangedDelegate.Fire(this, new NavControllerPropertyUpdateEventArgs(m_InstanceUID, nNavControllerPropertiesToFire));
                            }
                        }

                        PCInstrumentTime nowtime = PCInstrumentTime.Now;
                        if (nowtime > m_lastReconnectTime + TimeSpan.FromSeconds(10))
                        {
                            // Disconnect sends a watchdog override on the old session before
                            // closing it, then Connect starts a new session.
                            Disconnect();
                            Connect();
                            m_lastReconnectTime = nowtime;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the state reached before the exception is kept.
                WindowsEvent.Log(e.Message);
            }
        }

        #region NSH Management

        private static string StripLineBreaks(string sValue)
        {
            // Removes CR and LF, so a caller's value cannot end the command line early and start
            // another command; null is returned unchanged.
            return sValue == null ? sValue : sValue.Replace("\r", string.Empty).Replace("\n", string.Empty);
        }

        /// <summary>
        /// Sends 'net ip = &lt;address&gt;' and then asks for the network settings, so the stored
        /// address updates from the reply; the value returned is that of the second request.
        /// </summary>
        public bool SetIPAddressAndPort(string sIPAddress, int nPort)
        {
            bool bResult = false;

            if (CanSendCommands)
            {
                bResult = Transmit(String.Format("net ip = {0}\r", StripLineBreaks(sIPAddress)));

                // Request NSH Network Settings
                bResult = RequestNetworkSettings();
            }
            return bResult;
        }

        /// <summary>
        /// Same pattern for the mask: set it, then read the settings back.
        /// </summary>
        public bool SetNetMask(string sNetMask)
        {
            bool bResult = false;
            if (CanSendCommands)
            {
                bResult = Transmit(String.Format("net netmask = {0}\r", StripLineBreaks(sNetMask)));

                // Request NSH Network Settings
                bResult = RequestNetworkSettings();
            }
            return bResult;
        }

        /// <summary>
        /// Waits 500 ms after setting the time before reading it back.
        /// </summary>
        public bool SetTime(string sTime)
        {
            bool bResult = false;

            if (CanSendCommands)
            {
                bResult = Transmit(String.Format("time {0}\r", StripLineBreaks(sTime)));

                // Request NSH time
                Thread.Sleep(500);
                bResult = RequestTime();
            }

            return bResult;
        }

        /// <summary>
        /// Sends date as dd/MM/yyyy and time as HH:mm:ss, e.g. 14:05:09, then tells the provider
        /// the unit was set from the PC and requests both values back. The result is that of the
        /// last request.
        /// </summary>
        public bool SetDateTime(CommonTime dt)
        {

            bool bResult = false;
            if (CanSendCommands)
            {
                String s = String.Format("date {0}\r", dt.ToString("dd/MM/yyyy"));
                bResult = Transmit(s);

                s = String.Format("time {0}\r", dt.ToString("HH:mm:ss"));
                bResult = Transmit(s);
                m_TimeProvider.NSHTimeSetFromPC();
                bResult = RequestDate();
                bResult = RequestTime();
            }
            return bResult;
        }

        /// <summary>
        /// Pushes the provider's approximate common time; false when there is no provider or
        /// commands are blocked.
        /// </summary>
        public bool SyncDateTime()
        {

            bool bResult = false;
            if (m_TimeProvider != null)
            {
                if (CanSendCommands)
                {
                    CommonTime cmTime = m_TimeProvider.GetApproximateCommonTime();
                    bResult = SetDateTime(cmTime);
                }
            }
            return bResult;
        }

        /// <summary>
        /// 'sync track' turns tracking on and 'sync off' turns it off.
        /// </summary>
        private bool SetSyncTrack(bool bOn)
        {
            bool bResult = false;

            string sText = string.Empty;

            if (CanSendCommands)
            {
                if (bOn == true)
                {
                    sText = String.Format("sync track\r");
                }
                else
                {
                    sText = String.Format("sync off\r");
                }

                bResult = Transmit(sText);
            }
            return bResult;
        }

        public int GetSyncOffset()
        {
            return m_nSyncOffset;
        }

        /// <summary>
        /// Sends the offset, then stores and persists it and fires the SyncOffset property, all
        /// only when commands may be sent. The value is saved unfolded; the constructor folds it
        /// into -500..500 on the next start.
        /// </summary>
        public bool SetSyncOffset(int nOffset)
        {
            bool bResult = false;
            string sText = string.Empty;

            if (CanSendCommands)
            {
                sText = String.Format("sync offset {0}\r", nOffset);
                bResult = Transmit(sText);

                m_nSyncOffset = nOffset;
                // save the settings to the DB - note that the name is hard coded as DeviceManager::SettingsName_NSHTimeSyncOffset reside in DeviceManager.dll assembly,
                // and, as such, its not accessible in this codebase - will be at some point
                ApplicationSerializer serializer = ApplicationSerializer.Open(false);
                if (serializer != null)
                {
                    serializer.SaveSettingsData(
                        "DeviceManager",
                        "NSHTimeSyncOffset",
                        m_nSyncOffset.ToString()
                    );
                }

                m_NavControllerPropertyChangedDelegate.Fire(this, new NavControllerPropertyUpdateEventArgs(m_InstanceUID, NavControllerPropertyField.SyncOffset));
            }

            return bResult;
        }

        /// <summary>
        /// Sends text in Encoding.Default with no 0xFF escaping. Returns false when there is no
        /// session or it is not open.
        /// </summary>
        public bool Transmit(string sCommand)
        {
            bool bResult = false;

            if (m_NCUConnection != null)
            {
                if (m_NCUConnection.IsOpen())
                {
                    m_NCUConnection.Transmit(GenerateByteStreamFromString(sCommand));
                    bResult = true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Used by the XModem engine. Every 0xFF is doubled before sending, and the longer buffer
        /// is sent; the caller's array is untouched because EscapeFFs replaces only the local
        /// reference.
        /// </summary>
        public bool Transmit(byte[] bytes, int length)
        {
            bool bResult = false;

            if (m_NCUConnection != null)
            {
                if (m_NCUConnection.IsOpen())
                {
                    EscapeFFs(ref bytes, ref length);
                    m_NCUConnection.Transmit(bytes, length);
                    bResult = true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Counts the 0xFF bytes first to size one new array, then copies with each 0xFF written
        /// twice, e.g. 01 FF 02 with length 3 becomes 01 FF FF 02 with length 4. With no 0xFF the
        /// array and length stay as they are. Only the first length bytes are examined.
        /// </summary>
        private void EscapeFFs(ref byte[] bytes, ref int length)
        {
            int p = 0;
            for (int i = 0; i < length; i++)
            {
                if (bytes[i] == 0xff)
                {
                    p++;
                }
            }
            if (p > 0)
            {
                byte[] tempBytes = new byte[length + p];
                int j = 0;
                for (int i = 0; i < length; i++)
                {
                    tempBytes[j++] = bytes[i];
                    if (bytes[i] == 0xff)
                    {
                        tempBytes[j++] = 0xff;
                    }
                }
                bytes = tempBytes;
                length = length + p;
            }            
        }
        #endregion NSH Management
        #region Accessors


        /// <summary>
        /// Empty string when the address is null or IPAddress.None.
        /// </summary>
        public string GetIPAddress()
        {
            string sIPAddress = string.Empty;

            if (m_IPAddress != null)
            {
                if (m_IPAddress != IPAddress.None)
                {
                    sIPAddress = m_IPAddress.ToString();
                }
            }
            return sIPAddress;
        }

        public int GetMgmtPort()
        {
            return m_ManagementPort;
        }


        /// <summary>
        /// Empty string for a null or None mask; Load's failed TryParse of 'Unknown' leaves the
        /// field null.
        /// </summary>
        public string GetNetMask()
        {
            string sNetMask = string.Empty;

            if (m_NetMaskIPAddress != null)
            {
                if (m_NetMaskIPAddress != IPAddress.None)
                {
                    sNetMask = m_NetMaskIPAddress.ToString();
                }
            }
            return sNetMask;
        }

        public string GetFirmware()
        {
            return m_NCUfirmware;
        }

        /// <summary>
        /// Four versions first, in U2, U3, U26, U63 order, then the four types in the same order.
        /// </summary>
        public string[] GetFPGAVersions()
        {
            string[] sResult = new string[] { m_FPGAU2firmware, m_FPGAU3firmware, m_FPGAU26firmware, m_FPGAU63firmware, m_FPGAU2Type, m_FPGAU3Type, m_FPGAU26Type, m_FPGAU63Type };
            return sResult;
        }

        public DateTime GetTime()
        {
            return m_EshCommonTime;
        }

        public DateTime GetDate()
        {
            return m_NCUDate;
        }

        /// <summary>
        /// Joins the date from the last 'date' reply with the hour, minute and second of the last
        /// time reply. Fractional seconds are dropped and the Kind is Unspecified.
        /// </summary>
        public DateTime GetDateTime()
        {
            return new DateTime(m_NCUDate.Year, m_NCUDate.Month, m_NCUDate.Day, m_EshCommonTime.Hour, m_EshCommonTime.Minute, m_EshCommonTime.Second);
        }


        /// <summary>
        /// Supply getters return Unknown until the first matching reply, and again after
        /// CheckConnection declares a failure.
        /// </summary>
        public PSUStatus Get48VoltsPSUStatus()
        {
            return m_48vPSUStatus;
        }

        public PSUStatus Get24VoltsPSUStatus()
        {
            return m_24vPSUStatus;
        }

        public PSUStatus Get5VoltsPSUStatus()
        {
            return m_5vPSUStatus;
        }

        public PSUStatus Get3v3VoltsPSUStatus()
        {
            return m_3v3PSUStatus;
        }

        public PSUStatus GetTempPSUStatus()
        {
            return m_TempPSUStatus;
        }

        public PSUStatus GetTcvr3PSUStatus()
        {
            return m_Tcvr3PSUStatus;
        }

        public PSUStatus GetTcvr4PSUStatus()
        {
            return m_Tcvr4PSUStatus;
        }

        public PSUStatus GetTcvr5PSUStatus()
        {
            return m_Tcvr5PSUStatus;
        }

        /// <summary>
        /// Readings are Double.MinValue until a transceiver line with numbers has been parsed.
        /// </summary>
        public double GetTcvr3Voltage()
        {
            return m_dTcvr3Voltage;
        }
        public double GetTcvr3Current()
        {
            return m_dTcvr3Current;
        }
        public double GetTcvr4Voltage()
        {
            return m_dTcvr4Voltage;
        }
        public double GetTcvr4Current()
        {
            return m_dTcvr4Current;
        }
        public double GetTcvr5Voltage()
        {
            return m_dTcvr5Voltage;
        }
        public double GetTcvr5Current()
        {
            return m_dTcvr5Current;
        }

        public int GetActiveConnections()
        {
            return m_nActiveConnections;
        }

        #endregion Accessors

        /// <summary>
        /// Converts a string into a byte array
        /// </summary>
        /// <param name="sDataToTransmit"></param>
        /// <returns></returns>
        private byte[] GenerateByteStreamFromString(string sDataToTransmit)
        {
            // Encoding.Default follows the platform's default encoding, so text outside ASCII may
            // encode differently between machines.
            return Encoding.Default.GetBytes(sDataToTransmit);
        }

        /// <summary>
        /// Builds a descriptor per serial line, named 'ESH\' or 'NSH\' plus the port, e.g.
        /// 'NSH\3A'; a later line with a case-insensitively equal name is skipped. The types
        /// serial, utc and simutc are all stored as 'Serial', and any other type text is kept as
        /// captured. ESH mode appends a fixed 'ESH Trigger' descriptor with ports 0.
        /// </summary>
        private static List<NCUPortDescriptor> ParseSerialPortList(string sPortList, string sregex, bool bIsRanger2MiniWithESH)
        {
            List<NCUPortDescriptor> npdList = new List<NCUPortDescriptor>();

            MatchCollection mc = Regex.Matches(sPortList, sregex);

            foreach (Match match in mc)
            {
                string portName = (bIsRanger2MiniWithESH ? "ESH\\" : "NSH\\") + match.Groups["Port"].Value;

                bool dontadd = false;
                for (int i = 0; i < npdList.Count; i++)
                {
                    if (npdList[i].Name.ToUpper() == portName.ToUpper())
                    {
                        dontadd = true;
                    }
                }

                if (!dontadd)
                {
                    // Ports must fit Int16, up to 32767; a larger or empty value makes
                    // Convert.ToInt16 throw out of the parse.
                    int dataPort = System.Convert.ToInt16(match.Groups["DataPort"].Value);
                    int controlPort = System.Convert.ToInt16(match.Groups["Control"].Value);
                    string portType = "Serial";

                    if (match.Groups["Type"].Value.ToUpper() != portType.ToUpper()
                        && match.Groups["Type"].Value.ToUpper() != "UTC"
                        && match.Groups["Type"].Value.ToUpper() != "SIMUTC")
                    {
                        portType = match.Groups["Type"].Value;
                    }

                    string utcPos = match.Groups["UTCPosition"].Value;

                    // Trigger slot text that is not an integer gives -1, and an unparsable baud
                    // rate gives 9600.
                    int trigSlot = Int32.TryParse(match.Groups["TriggerSlot"].Value, out trigSlot) ? trigSlot : -1;

                    int baudrate = Int32.TryParse(match.Groups["Baudrate"].Value, out baudrate) ? baudrate : 9600;

                    NCUPortDescriptor npd = new NCUPortDescriptor(portName, dataPort, controlPort, portType, utcPos, trigSlot, baudrate);
                    npdList.Add(npd);
                }
            }

            if (bIsRanger2MiniWithESH)
            {
                npdList.Add(new NCUPortDescriptor("ESH Trigger", 0, 0, "Trigger", "", 0, 9600));
            }

            return npdList;
        }

        /// <summary>
        /// Trigger lines always get the 'NSH\' prefix, and the trigger and simutc types both become
        /// 'Trigger'. A Match returns an empty group for a name the pattern lacks, so each
        /// descriptor gets an empty UTC position, slot -1 and 9600 baud. Duplicates are checked
        /// only within this list, not against the serial list.
        /// </summary>
        private static List<NCUPortDescriptor> ParseTriggerPortList(string sPortList, string sregex)
        {
            List<NCUPortDescriptor> npdList = new List<NCUPortDescriptor>();

            MatchCollection mc = Regex.Matches(sPortList, sregex);

            foreach (Match match in mc)
            {
                string portName = "NSH" + "\\" + match.Groups["Port"].Value;

                bool dontadd = false;
                for (int i = 0; i < npdList.Count; i++)
                {
                    if (npdList[i].Name.ToUpper() == portName.ToUpper())
                    {
                        dontadd = true;
                    }
                }

                if (!dontadd)
                {
                    int dataPort = System.Convert.ToInt16(match.Groups["DataPort"].Value);
                    int controlPort = System.Convert.ToInt16(match.Groups["Control"].Value);
                    string portType = "Trigger";

                    if (match.Groups["Type"].Value.ToUpper() != portType.ToUpper()
                        && match.Groups["Type"].Value.ToUpper() != "UTC"
                        && match.Groups["Type"].Value.ToUpper() != "SIMUTC")
                    {
                        portType = match.Groups["Type"].Value;
                    }

                    string utcPos = match.Groups["UTCPosition"].Value;

                    int trigSlot = Int32.TryParse(match.Groups["TriggerSlot"].Value, out trigSlot) ? trigSlot : -1;

                    int baudrate = Int32.TryParse(match.Groups["Baudrate"].Value, out baudrate) ? baudrate : 9600;

                    NCUPortDescriptor npd = new NCUPortDescriptor(portName, dataPort, controlPort, portType, utcPos, trigSlot, baudrate);
                    npdList.Add(npd);
                }
            }

            return npdList;
        }

        /// <summary>
        /// Copies names under the read lock, so the caller's list does not change when a new port
        /// reply arrives.
        /// </summary>
        public List<string> GetAvailablePorts()
        {
            List<string> lPorts = new List<string>();

            using (m_NCUPortListLock.EnterRead())
            {
                foreach (NCUPortDescriptor npd in m_NCUPortList)
                {
                    lPorts.Add(npd.Name);
                }
            }
            return lPorts;
        }

        /// <summary>
        /// Matches types case-insensitively, e.g. 'trigger' finds ports of type 'Trigger'.
        /// </summary>
        public List<string> GetAvailablePorts(string sPortType)
        {
            List<string> lPorts = new List<string>();

            using (m_NCUPortListLock.EnterRead())
            {
                foreach (NCUPortDescriptor npd in m_NCUPortList)
                {
                    if (npd.PortType.ToUpper() == sPortType.ToUpper())
                    {
                        lPorts.Add(npd.Name);
                    }
                }
            }
            return lPorts;
        }

        /// <summary>
        /// Exact, case-sensitive name match; the first match wins, and null means no such port.
        /// </summary>
        public NCUPortDescriptor GetNCUPortDescriptor(string sPort)
        {
            NCUPortDescriptor Result = null;
            using (m_NCUPortListLock.EnterRead())
            {
                foreach (NCUPortDescriptor npd in m_NCUPortList)
                {
                    if (sPort == npd.Name)
                    {
                        Result = npd;
                        break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Copies the list under the read lock and builds the port object outside it, so the lock
        /// is not held during NCUPort construction. Each call creates a new NCUPort for the current
        /// address; null if the name is not listed.
        /// </summary>
        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp, bool bHighPriority = false)
        {
            ICommunicationDevice icResult = null;

            List<NCUPortDescriptor> npdList = new List<NCUPortDescriptor>();
            using (m_NCUPortListLock.EnterRead())
            {
                npdList.AddRange(m_NCUPortList);
            }

            foreach (NCUPortDescriptor npd in npdList)
            {
                if (sPort == npd.Name)
                {
                    icResult = new NCUPort(m_IPAddress, npd.DataPort, npd.ControlPort, npd.Name, npd.BaudRate, npd.PortType, this, itp, bHighPriority, m_bIsRanger2MiniWithESH);
                    break;
                }
            }
            return icResult;
        }

        public override string ToString()
        {
            return String.Format("NSH {0}", m_IPAddress.ToString());
        }

        #region XML Methods

        public String Name
        {
            get
            {
                return m_Name;
            }
        }

        /// <summary>
        /// Fires the Name property only when the name actually changes.
        /// </summary>
        public void SetName(string name)
        {
            if (m_Name != name)
            {
                m_Name = name;
                m_NavControllerPropertyChangedDelegate.Fire(this, new NavControllerPropertyUpdateEventArgs(m_InstanceUID, NavControllerPropertyField.Name));
            }
        }

        /// <summary>
        /// Applies only a parsable address, so 'Unknown' from Update fails and returns false.
        /// </summary>
        private bool SetIPAddress(string sIPAddress)
        {
            bool bResult = false;
            IPAddress added = null;
            if (IPAddress.TryParse(sIPAddress, out added))
            {
                bResult = SetIPAddress(added);
            }
            return bResult;
        }


        /// <summary>
        /// Fires the IP property whenever the given address object is not the stored one.
        /// </summary>
        private bool SetIPAddress(IPAddress IPAddress)
        {
            bool bResult = false;

            if (m_IPAddress != IPAddress)
            {
                bResult = true;
                m_IPAddress = IPAddress;
                m_NavControllerPropertyChangedDelegate.Fire(this, new NavControllerPropertyUpdateEventArgs(m_InstanceUID, NavControllerPropertyField.IP));
            }

            return bResult;
        }



        /// <summary>
        /// Writes the UID, then the ports under 'HSHPorts', which Load reads back by the same name,
        /// then the attributes. IP and mask go through the getters, so a missing value is saved as
        /// an empty string.
        /// </summary>
        public bool Save(XmlDocument doc, XmlElement e)
        {
            // Update the NavUnit ID
            BaseUID.SaveUIDToXML(ref doc, ref e, "UID", m_InstanceUID);

            // Save the list of DevicePorts
            XmlElement ContainerElement = doc.CreateElement("HSHPorts");

            e.AppendChild(ContainerElement);

            using (m_NCUPortListLock.EnterRead())
            {
                foreach (NCUPortDescriptor npd in m_NCUPortList)
                {
                    npd.Save(doc, ContainerElement);
                }
            }

            XMLHelper.SaveAttribute(ref doc, ref e, "ConfigDataItem", ConfigDataItem);
            XMLHelper.SaveAttribute(ref doc, ref e, "Name", m_Name);
            XMLHelper.SaveAttribute(ref doc, ref e, "FirmwareVersion", m_NCUfirmware);
            XMLHelper.SaveAttribute(ref doc, ref e, "FPGAU2Version", m_FPGAU2firmware);
            XMLHelper.SaveAttribute(ref doc, ref e, "FPGAU3Version", m_FPGAU3firmware);
            XMLHelper.SaveAttribute(ref doc, ref e, "FPGAU26Version", m_FPGAU26firmware);
            XMLHelper.SaveAttribute(ref doc, ref e, "FPGAU63Version", m_FPGAU63firmware);
            XMLHelper.SaveAttribute(ref doc, ref e, "MgmtPort", m_ManagementPort);
            XMLHelper.SaveAttribute(ref doc, ref e, "IPAddress", GetIPAddress());
            XMLHelper.SaveAttribute(ref doc, ref e, "NetMask", GetNetMask());
            XMLHelper.SaveAttribute(ref doc, ref e, "UTCStringPort", m_sUTCStringPort);
            XMLHelper.SaveAttribute(ref doc, ref e, "TriggerPort", m_sTriggerPort);
            return true;
        }

        /// <summary>
        /// Restores the UID first, then registers with the time provider, since the constructor
        /// could not register without a UID. The port list is replaced only when 'HSHPorts' exists.
        /// A missing NetMask loads as 'Unknown', which fails to parse and leaves the mask null.
        /// </summary>
        public bool Load(XmlElement e)
        {
            bool bResult = false;

            // Get the Unique ID of the NSH.
            XmlElement UIDElement = e.GetElementsByTagName("UID")[0] as XmlElement;

            if (UIDElement != null)
            {
                m_InstanceUID = BaseUID.GenerateUIDFromXML(UIDElement) as NavControllerDeviceUID;
            }

            RegisterWithTimeProvider(m_InstanceUID, m_TimeProvider);

            // Get all of the NCU Ports
            using (m_NCUPortListLock.EnterWrite())
            {
                XmlElement containerElement = e.GetElementsByTagName("HSHPorts")[0] as XmlElement;
                if (containerElement != null)
                {
                    m_NCUPortList.Clear();
                    foreach (XmlElement portelement in containerElement.ChildNodes)
                    {
                        m_NCUPortList.Add(new NCUPortDescriptor(portelement));
                    }
                }
            }
            // update the confgi data value
            m_bConfigDataItem = XMLHelper.LoadAttribute(e, "ConfigDataItem", false);
            m_Name = XMLHelper.LoadAttribute(e, "Name", "Unknown");
            m_NCUfirmware = XMLHelper.LoadAttribute(e, "FirmwareVersion", "Unknown");
            IPAddress.TryParse(XMLHelper.LoadAttribute(e, "NetMask", "Unknown"), out m_NetMaskIPAddress);
            m_ManagementPort = XMLHelper.LoadAttribute(e, "MgmtPort", -1);
            // Connects only when both a valid address and a saved port are present. A missing port
            // loads as -1; a missing or invalid address keeps the current one.
            IPAddress address;
            if (IPAddress.TryParse(XMLHelper.LoadAttribute(e, "IPAddress", "Unknown"), out address))
            {
                m_IPAddress = address;
                if (m_ManagementPort != -1)
                {
                    Connect(m_IPAddress, m_ManagementPort);
                }
            }

            return bResult;
        }

        /// <summary>
        /// Applies name and address from XML. A connect is tried only when SetIPAddress returns
        /// true and a port is known, and Connect(IPAddress, int) still does nothing while
        /// connected.
        /// </summary>
        public bool Update(XmlElement e)
        {
            string sName = XMLHelper.LoadAttribute(e, "Name", "Unknown");
            SetName(sName);

            string sIPAddress = XMLHelper.LoadAttribute(e, "IPAddress", "Unknown");
            if(SetIPAddress(sIPAddress))
            {
                if (m_ManagementPort != -1)
                {
                    Connect(m_IPAddress, m_ManagementPort);
                }
            }

            return true;
        }

        // Get set the config Data item flag
        public bool ConfigDataItem
        {
            get
            {
                return m_bConfigDataItem;
            }
            set
            {
                m_bConfigDataItem = value;
            }
        }
        #endregion

        #region UID

        /// <summary>
        /// Setting UID does not re-register with the time provider; Load does that after reading
        /// the UID.
        /// </summary>
        public NavControllerDeviceUID UID
        {
            get
            {
                return m_InstanceUID;
            }

            set
            {
                m_InstanceUID = value;
            }
        }

        #endregion

        #region Device Alarms and Events
        /// <summary>
        /// Sends the alarm with the unit name first and any extra strings after it. Alarms and
        /// events share one lock in write mode, so they fire one at a time.
        /// </summary>
        internal void PublishAlarm(DeviceAlarms eAlarmUID, DeviceAlarmState eState, params string[] additionalParams)
        {
            using (m_DeviceAlarmDelegateLock.EnterWrite())
            {
                if (m_DeviceAlarmDelegate != null)
                {
                    List<string> sArgs = new List<string>();
                    sArgs.Add(Name);
                    sArgs.AddRange(additionalParams);

                    m_DeviceAlarmDelegate.Fire(this, new DeviceAlarmEventArgs(m_InstanceUID, eAlarmUID, eState, sArgs));
                }
            }
        }

        /// <summary>
        /// The name is inserted at index 0 of the caller's own list, so the list passed in is
        /// changed; a null list is replaced by a new one.
        /// </summary>
        internal void PublishEvent(DeviceEvents eventID, List<string> paramslist)
        {
            using (m_DeviceAlarmDelegateLock.EnterWrite())
            {
                if (m_DeviceEventDelegate != null)
                {
                    string s = Name;

                    if (paramslist == null)
                    {
                        paramslist = new List<string>();
                    }

                    paramslist.Insert(0, s);
                    m_DeviceEventDelegate.Fire(this, new DeviceEventEventArgs(m_InstanceUID, eventID, paramslist));
                }
            }
        }

        /// <summary>
        /// Sends the event with the unit name as its only parameter.
        /// </summary>
        internal void PublishEvent(DeviceEvents eventID)
        {
            using (m_DeviceAlarmDelegateLock.EnterWrite())
            {
                if (m_DeviceEventDelegate != null)
                {
                    string s = Name;

                    List<string> slist = new List<string>();

                    slist.Insert(0, s);
                    m_DeviceEventDelegate.Fire(this, new DeviceEventEventArgs(m_InstanceUID, eventID, slist));
                }
            }
        }

        /// <summary>
        /// After the name, appends an empty suffix for a raised event and ' (Resolved)' for a
        /// cleared one.
        /// </summary>
        internal void PublishEvent(DeviceEvents eventID, bool bRaised)
        {
            using (m_DeviceAlarmDelegateLock.EnterWrite())
            {
                if (m_DeviceEventDelegate != null)
                {
                    string s = Name;

                    List<string> slist = new List<string>();

                    slist.Insert(0, s);
                    if (bRaised)
                    {
                        slist.Add("");
                    }
                    else
                    {
                        slist.Add(" (Resolved)");
                    }
                    m_DeviceEventDelegate.Fire(this, new DeviceEventEventArgs(m_InstanceUID, eventID, slist));
                }
            }
        }
        #endregion

        #region Event Subscription Methods

        /// <summary>
        /// The constructor uses this to attach its connected handler before any connection starts.
        /// </summary>
        public bool SubscribeTo_NavControllerConnected(BaseSuperDelegate handler, long nMaxNotifyRateMs)
        {
            bool bResult = false;
            m_NavControllerConnectedEvent.SubscribeTo(handler, nMaxNotifyRateMs);
            return bResult;
        }


        public void UnSubscribeTo_NavControllerConnected(BaseSuperDelegate handler)
        {
            if (m_NavControllerConnectedEvent != null)
            {
                m_NavControllerConnectedEvent.UnSubscribeTo(handler);
            }
        }


        /// <summary>
        /// Returns true once the handler is attached to the state event.
        /// </summary>
        public bool SubscribeTo_CommunicationState(BaseSuperDelegate handler, long nMaxNotifyRateMs)
        {
            bool bResult = false;
            if (m_NavControllerStateChanged != null)
            {
                m_NavControllerStateChanged.SubscribeTo(handler, nMaxNotifyRateMs);
                bResult = true;
            }
            return bResult;
        }

        public void UnSubscribeTo_CommunicationState(BaseSuperDelegate handler)
        {
            if (m_NavControllerStateChanged != null)
            {
                m_NavControllerStateChanged.UnSubscribeTo(handler);
            }
        }


        public bool SubscribeTo_NavControllerPropertyChanged(BaseSuperDelegate handler, long nMaxNotifyRateMs)
        {
            bool bResult = false;
            if (m_NavControllerPropertyChangedDelegate != null)
            {
                m_NavControllerPropertyChangedDelegate.SubscribeTo(handler, nMaxNotifyRateMs);
                bResult = true;
            }
            return bResult;
        }


        public void UnSubscribeTo_NavControllerPropertyChanged(BaseSuperDelegate handler)
        {
            if (m_NavControllerPropertyChangedDelegate != null)
            {
                m_NavControllerPropertyChangedDelegate.UnSubscribeTo(handler);
            }
        }


        public bool SubscribeTo_DeviceAlarms(BaseSuperDelegate handler, long nMaxNotifyRate)
        {
            bool bResult = false;
            if (m_DeviceAlarmDelegate != null)
            {
                m_DeviceAlarmDelegate.SubscribeTo(handler, nMaxNotifyRate);
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Clears the NCU connection alarm before removing the handler, so this subscriber receives
        /// the clear.
        /// </summary>
        public void UnSubscribeTo_DeviceAlarms(BaseSuperDelegate handler)
        {
            if (m_DeviceAlarmDelegate != null)
            {
                PublishAlarm(DeviceAlarms.ConnectionToNCUFailed, DeviceAlarmState.Clear);
                m_DeviceAlarmDelegate.UnSubscribeTo(handler);
            }
        }


        /// <summary>
        /// Returns true once the handler is attached to the device event delegate.
        /// </summary>
        public bool SubscribeTo_DeviceEvents(BaseSuperDelegate handler, long nMaxNotifyRate)
        {
            bool bResult = false;
            if (m_DeviceEventDelegate != null)
            {
                m_DeviceEventDelegate.SubscribeTo(handler, nMaxNotifyRate);
                bResult = true;
            }
            return bResult;
        }


        public void UnSubscribeTo_DeviceEvents(BaseSuperDelegate handler)
        {
            if (m_DeviceEventDelegate != null)
            {
                m_DeviceEventDelegate.UnSubscribeTo(handler);
            }
        }

        #endregion
    }
}
