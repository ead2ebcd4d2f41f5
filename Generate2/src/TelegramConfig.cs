/*
 * Drives one simulated telegram stream: it keeps the stream's type, rate, amplitude offset,
 * jitter, latency and serial or network connection settings, reads and writes them as XML, and
 * opens the matching communication device. Load and ManualAdd parse the settings, call Initialise
 * to rebuild the periodic multimedia timer from the rate, and then call Connect, which opens the
 * device and starts that timer. Each tick takes values from the simulation, perturbs them, builds
 * the bytes with TelegramGenerator and passes them to the device. Initialise must run before
 * Connect, because Connect and Disconnect stop and start m_mmTimer. The serialSettings and
 * networkSettings views both read the one shared m_connectionSettings field.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Linq;

using Multimedia;

using GeodesyLib;

using Ixmebex.Helpers;
using Ixmebex.Communication;

namespace Generate2
{
    public class TelegramConfig
    {
        /// <summary>
        /// Gives null when the connection settings are network settings or absent, so callers test
        /// for null to tell the port kind.
        /// </summary>
        public SerialSettings serialSettings
        {
            get { return m_connectionSettings as SerialSettings; }
        }

        public NetworkSettings networkSettings
        {
            get { return m_connectionSettings as NetworkSettings; }
        }

        /// <summary>
        /// Never null. Load fills it from a child element named TelegramSettings, and Save writes
        /// it back under that name.
        /// </summary>
        public TelegramSettings telegramSettings
        {
            get; set;
        } = new TelegramSettings();  
        
        private readonly Simulation m_sim;
        private readonly CommunicationFactory m_communications;
        private readonly GenerateTimeProvider m_timeProvider;

        /// <summary>
        /// Stays null until ConnectSerial or ConnectNetwork succeeds. The tick handler and
        /// TransmitTelegram both skip work while it is null.
        /// </summary>
        private ICommunicationDevice m_commDevice = null;
        private TelegramTypes m_eTelegramTypeId;
        /// <summary>
        /// This default and the two below are only given out as text or numbers through the
        /// Default* properties.
        /// </summary>
        private readonly System.Net.IPAddress m_defaultTCPipAddress = IPAddress.Loopback;
        private readonly System.Net.IPAddress m_defaultUDPipAddress = IPAddress.Parse("239.50.50.50");
        private const int m_defaultPort = 5000;
        /// <summary>
        /// ConnectSerial reads this to set parity, data bits and stop bits. It must be set before
        /// Connect runs.
        /// </summary>
        private ePortSettings m_portSettings = ePortSettings.N_8_1;

        /// <summary>
        /// The rate is in hertz. Initialise, TelegramRate and the tick scheduling all derive the
        /// period from it.
        /// </summary>
        private double m_dTelegramRate = 5;
        private double m_dAmplitudeOffset;
        private double m_dAmplitudeJitter;
        private double m_dLatency;
        /// <summary>
        /// Holds the latest instrument time already sent in scheduled mode, so overlapping windows
        /// from later ticks do not send the same slot twice.
        /// </summary>
        private InstrumentTime m_lastScheduledMessage = InstrumentTime.MinValue;
        /// <summary>
        /// Holds the previous NSH time, so a tick can tell when the time source has gone backwards.
        /// </summary>
        private InstrumentTime m_lastNSHTime = InstrumentTime.MinValue;
        private Multimedia.Timer m_mmTimer;
        private IConnectionSettings m_connectionSettings;


        /// <summary>
        /// The type is set through the Id property. For a time telegram this forces the rate to 1
        /// Hz before Initialise, which then gives a 1000 ms period.
        /// </summary>
        public TelegramConfig(TelegramTypes nId, Simulation sim, CommunicationFactory cc, GenerateTimeProvider timeProvider)
        {
            Id = nId;
            m_sim = sim;
            m_communications = cc;
            m_timeProvider = timeProvider;

            Initialise();
        }

        /// <summary>
        /// The type is left at the enum's default value until Load, ManualAdd or Id sets it.
        /// </summary>
        public TelegramConfig(Simulation sim, CommunicationFactory cc, GenerateTimeProvider timeProvider)
        {
            m_sim = sim;
            m_communications = cc;
            m_timeProvider = timeProvider;

            Initialise();
        }
        /// <summary>
        /// A null argument returns false and keeps the current settings. Otherwise the settings are
        /// replaced and the result of Connect is returned. Connect also sets the Connected flag.
        /// </summary>
        internal bool CreatePort(IConnectionSettings connectionSettings)
        {
            if (connectionSettings == null)
                return false;

            m_connectionSettings = connectionSettings;

            return Connect();
        }

        /// <summary>
        /// Only the settings are cleared. The device and the timer stay as they are until
        /// Disconnect. After this, GetPort reports "None" and Connect returns false.
        /// </summary>
        public void RemovePort()
        {
            m_connectionSettings = null;
        }

        private void Initialise()
        {
            // A timer this replaces is stopped and released first.
            m_mmTimer?.Dispose();
            m_mmTimer = new Multimedia.Timer();
            m_mmTimer.Mode = TimerMode.Periodic;
            // The period is in milliseconds and is truncated to an int. Example: 5 Hz gives 200 ms
            // and 3 Hz gives 333 ms. A rate of zero leaves the period unset; Connect then does not
            // start the timer, and TelegramRate sets the period once the rate is given.
            if (m_dTelegramRate > 0)
                m_mmTimer.Period = (int)(1000 / m_dTelegramRate);
            // A resolution of 1 ms asks the multimedia timer for its finest tick accuracy.
            m_mmTimer.Resolution = 1;
            // Every new timer gets its own subscription, because Initialise throws the old timer
            // away.
            m_mmTimer.Tick += new EventHandler(mmTimer_Tick);
        }

        /// <summary>
        /// Expects five comma-separated fields: telegram type, port name, baud, port settings and
        /// rate. For example, "COM1, 9600, N-8-1, 2" after the type gives BAUD9600, N_8_1 and 2 Hz.
        /// Any other field count fails and leaves the state unchanged.
        /// </summary>
        public bool ManualAdd(string parameters)
        {
            bool success = true;

            eBaudRates nBaudRate = eBaudRates.BAUD9600;
            string split = ",";

            string[] parts = parameters.Split(split.ToCharArray());
            if (parts.Length == 5)
            {
                // Manual rows always start with no offset, jitter or latency.
                m_dAmplitudeOffset = m_dAmplitudeJitter = m_dLatency = 0;

                // The type is parsed straight into the field. Unlike the Id setter, this does not
                // apply the 1 Hz lock for time telegrams.
                if (!EnumSupport.TryParse(parts[0].Trim(), out m_eTelegramTypeId))
                    success = false;

                string portname = parts[1].Trim();

                if (!EnumSupport.TryParse<eBaudRates>("BAUD" + parts[2].Trim(), out nBaudRate))
                    success = false;

                ePortSettings ePortSettings = ePortSettings.N_8_1;
                // The dashes in the text are turned into underscores to match the enum names, for
                // example "O-7-2" becomes O_7_2.
                if (!EnumSupport.TryParse(parts[3].Trim().Replace('-', '_'), out ePortSettings))
                    success = false;

                // When parsing fails, double.TryParse leaves the rate at 0. The row then reports
                // failure and is never connected.
                if (!double.TryParse(parts[4].Trim(), out m_dTelegramRate))
                    success = false;

                // The serial settings are stored even when an earlier field failed to parse. Only
                // the timer rebuild and the connection are skipped.
                m_connectionSettings = new SerialSettings(portname, false, nBaudRate, ePortSettings, false);
                m_portSettings = ePortSettings;

            }
            else
                success = false;

            if (success)
            {
                // This replaces the timer with a new one built from the rate just parsed. The
                // timer it replaces is stopped by Initialise.
                Initialise();
                m_connectionSettings.Connected = Connect();
            }

            return success;
        }
        /// <summary>
        /// Each attribute falls back to a default when it is absent: type None, 5 Hz, and zero
        /// offset, jitter and latency. success is never cleared, so Load returns true whichever
        /// branch runs. The connection outcome is kept in Connected instead.
        /// </summary>
        public bool Load(XmlElement element)
        {
            bool success = true;

            // As in ManualAdd, the type goes straight into the field and skips the Id setter's 1
            // Hz lock.
            m_eTelegramTypeId = XMLHelper.LoadEnumAttribute(element, "Type", TelegramTypes.None);
            m_dTelegramRate = XMLHelper.LoadAttribute(element, "TelegramRate", 5.0);
            m_dAmplitudeOffset = XMLHelper.LoadAttribute(element, "AmplitudeOffset", 0.0);
            m_dAmplitudeJitter = XMLHelper.LoadAttribute(element, "AmplitudeJitter", 0.0);
            m_dLatency = XMLHelper.LoadAttribute(element, "Latency", 0.0);

            foreach (XmlElement childElement in element.ChildNodes.OfType<XmlElement>())
            {
                if (childElement.Name.Equals("TelegramSettings"))
                {
                    telegramSettings.Import(childElement);
                }
            }

            // Save writes this value from GetPort as "Serial", "TCP", "UDP" or "None". Every value
            // except "Serial" and "None" leads to NetworkSettings, which reads its own attributes
            // from the element.
            var portType = XMLHelper.LoadAttribute(element, "PortType", "Serial");

            switch(portType)
            {
                case "Serial":
                    m_connectionSettings = new SerialSettings(element);
                    // The parity, data bits and stop bits are copied out because ConnectSerial
                    // switches on m_portSettings, not on the settings object.
                    m_portSettings = serialSettings.Settings;
                    break;

                // A PortType of "None" leaves the telegram without a connection. Its timer takes the
                // rate read, and is started once a port is given.
                case "None":
                    Initialise();
                    return success;

                default:
                    m_connectionSettings = new NetworkSettings(element);
                    break;

            }

            // The timer is rebuilt before connecting, so the period matches the loaded rate when
            // Connect starts it.
            Initialise();
            m_connectionSettings.Connected = Connect();

            return success;
        }

        /// <summary>
        /// Writes the same attribute names that Load reads. When no port is set, only PortType
        /// "None" is written for the connection.
        /// </summary>
        public void Save(XmlElement element, XmlDocument document)
        {
            //	Save config data.
            XMLHelper.SaveEnumAttribute(ref document, ref element, "Type", m_eTelegramTypeId);
            XMLHelper.SaveAttribute(ref document, ref element, "PortType", GetPort());

            //	Port config.
            m_connectionSettings?.Save(element, document);

            XMLHelper.SaveAttribute(ref document, ref element, "TelegramRate", m_dTelegramRate);
            XMLHelper.SaveAttribute(ref document, ref element, "AmplitudeOffset", m_dAmplitudeOffset);
            XMLHelper.SaveAttribute(ref document, ref element, "AmplitudeJitter", m_dAmplitudeJitter);
            XMLHelper.SaveAttribute(ref document, ref element, "Latency", m_dLatency);

            var childElement = document.CreateElement("TelegramSettings");
            telegramSettings.Save(childElement, document);
            element.AppendChild(childElement);
        }

        /// <summary>
        /// Runs on each timer period. Serial slaves schedule several messages ahead on whole-period
        /// boundaries of instrument time. Every other device sends one message at once.
        /// </summary>
        private void mmTimer_Tick(object sender, EventArgs e)
        {
            // Do we have a port?
            if (m_commDevice == null || m_sim.IsLoading)
                return;

            // This is true only for network settings that are not connected. Serial settings make
            // the left side null, and null is not equal to false, so serial ticks carry on.
            if (networkSettings?.Connected == false)
                return;

            // Scheduled mode covers serial devices whose originator UID is not 1.
            if (m_commDevice is StandardSerial && m_commDevice.TimestampOriginatorUID != 1)
            {
                // For slaves we need a time arrived signal, until we have had one, just return.
                if (m_timeProvider.LatestDifference == long.MinValue)
                    return;

                InstrumentTime latestNSH = m_timeProvider.LatestNSHTime;

                // if the time has gone backwards then move the last scheduled message to
                // before the newest time
                if (latestNSH < m_lastNSHTime)
                {
                    // Resetting to MinValue makes every slot computed below count as new, so
                    // sending starts again on the new timeline.
                    m_lastScheduledMessage = InstrumentTime.MinValue;
                }

                m_lastNSHTime = latestNSH;

                PCInstrumentTime now = PCInstrumentTime.Now;
                // The period is in ticks. Example: 5 Hz gives 10,000,000 / 5 = 2,000,000 ticks,
                // which is 200 ms.
                long period = (long)(TimeSpan.TicksPerSecond / m_dTelegramRate);
                TimeSpan propagationTime = TimeSpan.FromMilliseconds(100);
                long thisOriginator = m_timeProvider.LatestNSHTime.Originator;
                // The PC clock is moved into instrument time by taking away the provider's latest
                // difference. Then 100 ms of propagation is added and the latency is removed.
                InstrumentTime targetStartTime = new InstrumentTime(now.Ticks - m_timeProvider.LatestDifference, thisOriginator) + propagationTime;
                targetStartTime -= TimeSpan.FromMilliseconds(Latency);

                // work out the next whole period
                InstrumentTime nextMessage = new InstrumentTime(unchecked(((int)(targetStartTime.Ticks / period)) + 1) * period, thisOriginator);
                nextMessage += TimeSpan.FromMilliseconds(Latency);

                // work out the next few messages, at most five.

                int messageCount = (int)(2.1 * m_dTelegramRate);
                // The window covers about 2.1 periods, with a cap of five messages. For example, 1
                // Hz gives 2, 2 Hz gives 4, and 5 Hz gives 10, which is capped to 5.
                if (messageCount > 5)
                    messageCount = 5;

                for (int i = 0; i < messageCount; i++)
                {
                    // Slots at or before the last one sent were covered by an earlier tick, so
                    // they are skipped.
                    if (nextMessage > m_lastScheduledMessage)
                    {
                        // The instrument-time slot is turned into UTC so the simulation is sampled
                        // at the time the message will carry.
                        DateTime messageTime = m_timeProvider.ConvertNSHTimeToUTC(nextMessage);

                        // make message appear later by the latency
                        messageTime -= TimeSpan.FromMilliseconds(Latency);

                        TransmitGeneratedMessage(messageTime, nextMessage);

                        // Recording the slot here is what stops the next tick's overlapping window
                        // from sending it again.
                        m_lastScheduledMessage = nextMessage;
                    }

                    nextMessage += TimeSpan.FromTicks(period);
                }

                // Network devices, and serial devices with originator UID 1, fall through to one
                // immediate message per tick, with InstrumentTime.MinValue as the send time.
                return;
            }

            // make message appear later by the latency
            TransmitGeneratedMessage(DateTime.UtcNow - System.TimeSpan.FromMilliseconds(Latency), InstrumentTime.MinValue);
        }

        /// <summary>
        /// Samples the simulation at timeInMessage, applies offset and jitter, builds the telegram
        /// and hands it to TransmitTelegram together with the scheduled send time.
        /// </summary>
        private void TransmitGeneratedMessage(DateTime timeInMessage, InstrumentTime timeToSend)
        {
            //	Get telegram values from simulation.
            double aX, aXd2p;
            double aY, aYd2p;
            double aZ, aZd2p;
            double aErr, aErrd2p;

            double dWaterDepth = m_sim.WaterDepth;

            double mtiX;
            double mtiY;

            string strZone;

            double solX, solXsd;
            double solY, solYsd;
            double solZ, solZsd;

            m_sim.GetValues(timeInMessage, out aX, out aXd2p, out aY, out aYd2p, out aZ, out aZd2p, out aErr, out aErrd2p, out mtiX, out mtiY, out solX, out solXsd, out solY, out solYsd, out solZ, out solZsd, out strZone);

            // The offset is scaled by each value's d2p companion. Example: an offset of 2 with
            // aXd2p of 0.5 adds 1.0 to aX, plus a fresh jitter draw. Each axis gets its own
            // independent draw.
            aX += AmplitudeOffset * aXd2p + GetJitterValue();
            aY += AmplitudeOffset * aYd2p + GetJitterValue();
            aZ += AmplitudeOffset * aZd2p + GetJitterValue();
            aErr += AmplitudeOffset * aErrd2p + GetJitterValue();

            // The same offset also shifts the embedded time by that many hours. For example, an
            // offset of 2 makes the time two hours later.
            timeInMessage += TimeSpan.FromHours(AmplitudeOffset);

            //	Get GPS values from telegram generator.
            double gpsX, gpsY;
            // Jitter is added to the navigation position in UTM grid coordinates, in the
            // simulation's zone, and then converted back. The same jitter setting used for the
            // amplitudes therefore applies to eastings and northings.
            GeodesyLib.GeodesyLib.ConvertLLtoUTM(Ellipsoids.WGS84, mtiX, mtiY, out gpsX, out gpsY, strZone);

            gpsY += GetJitterValue();
            gpsX += GetJitterValue();

            GeodesyLib.GeodesyLib.ConvertUTMtoLL(Ellipsoids.WGS84, gpsX, gpsY, strZone, out mtiX, out mtiY);

            //	Construct GPS fix quality,
            GPSFixQuality gpsQuality = telegramSettings.GPSFixSettings;

            //	Send Telegram via network.
            if (m_commDevice != null)
            {
                /*
                Do not add the latency to the timeInMessage field.  
		        Telegram generator rounds some telegrams to the nearest second,
                including the NSHTime.Set which uses the time in telegram. By adding on the delay
                we are changing the time numbers. 
		        This causes problems if transmit time varies by less than a second as the rounding will
                change from second to second, we will see odd results when plotting. 
                */

                byte[] telegram = TelegramGenerator.GenerateTelegram(m_eTelegramTypeId,  //	telegram type.
                                                                 aX, aY,  //	x, y.
                                                                 aZ,  //	z/depth.
                                                                 aErr,  //	probability error (horizontal plane)
                                                                 dWaterDepth,  //	water column depth.
                                                                 mtiX, mtiY,  //	nav x, y.
                                                                 strZone,  //	nav zone.
                                                                 solX, solXsd,  //	survey head solution sd xyz
                                                                 solY, solYsd,
                                                                 solZ, solZsd,
                                                                 gpsQuality,  //	quality of gps received
                                                                 m_sim,  //	simulation config.
                                                                 timeInMessage,  //	date/time to embed in the message
                                                                 telegramSettings); //  telegram configuration

                // The send time is InstrumentTime.MinValue for immediate sends, or the scheduled
                // slot in scheduled mode.
                TransmitTelegram(telegram, timeToSend);
            }
        }

        private void TransmitTelegram(byte[] telegram, InstrumentTime timeToSend)
        {
            // A null or empty telegram is dropped without reaching the device.
            if (telegram == null || telegram.Length == 0)
                return;

            if (m_commDevice != null)
                m_commDevice.Transmit(telegram, timeToSend);
        }

        public TelegramTypes Id
        {
            get { return m_eTelegramTypeId; }
            // Only the field and, for time telegrams, the rate change here. The timer keeps its
            // current period until Initialise or TelegramRate sets it again.
            set
            {
                m_eTelegramTypeId = value;
                //	Lock telegram rate to 1Hz (1000msec) for time telegrams.
                if (TelegramGenerator.IsTimeTelegram(m_eTelegramTypeId)) m_dTelegramRate = 1;
            }
        }

        /// <summary>
        /// Gives the PortType text that Save writes and Load reads. Client and Server map to "TCP",
        /// every other network type maps to "UDP", and no settings map to "None".
        /// </summary>
        public string GetPort()
        {
            string connection = "None";

            if(serialSettings!=null)
            {
                connection = "Serial";
            }
            else if (networkSettings!=null)
            {
                switch(networkSettings.NetworkType)
                {
                    case eNetworkType.Client:
                    case eNetworkType.Server:
                        connection = "TCP";
                        break;

                    default:
                        connection = "UDP";
                        break;
                }
            }

            return connection;
        }


        /// <summary>
        /// Any current device is closed first, and a serial one is handed back to the factory. A
        /// new device for the port name is then requested from the shared CommunicationFactory.
        /// </summary>
        private bool ConnectSerial()
        {
            if (serialSettings == null)
                return false;

            Disconnect(false);
            m_commDevice = null;
            m_connectionSettings.Connected = false;

            m_commDevice = Communications.GetDevice(serialSettings.PortName, false);

            if (m_commDevice != null)
            {
                m_connectionSettings.Connected = true;
                // The baud enum's description text is converted to a number, so it must hold
                // digits, or Convert.ToInt32 throws FormatException.
                m_commDevice.BaudRate = Convert.ToInt32(serialSettings.BaudRate.ToDescription());
                // Only these three combinations are applied. Any other ePortSettings value leaves
                // the device's parity, data bits and stop bits as they were given.
                switch (m_portSettings)
                {
                    case ePortSettings.O_7_2:
                        m_commDevice.Parity = Parity.Odd;
                        m_commDevice.Databits = 7;
                        m_commDevice.Stopbits = StopBits.Two;
                        break;

                    case ePortSettings.O_8_2:
                        m_commDevice.Parity = Parity.Odd;
                        m_commDevice.Databits = 8;
                        m_commDevice.Stopbits = StopBits.Two;
                        break;

                    case ePortSettings.N_8_1:
                        m_commDevice.Parity = Parity.None;
                        m_commDevice.Databits = 8;
                        m_commDevice.Stopbits = StopBits.One;
                        break;
                }
            }

            return m_commDevice!=null;
        }

        /// <summary>
        /// Only called from Connect when the settings are NetworkSettings, so the direct cast is
        /// valid. Each device type catches only SocketException. On that failure it returns false
        /// and leaves m_commDevice null.
        /// </summary>
        private bool ConnectNetwork()
        {
            var thisNetworkSettings = (NetworkSettings)m_connectionSettings;

            if (m_commDevice != null)
            {
                Disconnect(false);
                m_commDevice = null;
                m_connectionSettings.Connected = false;
            }

            switch (thisNetworkSettings.NetworkType)
            {
                // TCP client and unicast connect to the destination address. Server and broadcast
                // bind to the adaptor address, and multicast uses both.
                case eNetworkType.Client:
                    try
                    {
                        m_commDevice = new NetworkTCPClient(thisNetworkSettings.DestIpAddress, thisNetworkSettings.Port);
                    }
                    catch (SocketException)
                    {
                        // Can't make the port.
                        return false;
                    }
                    break;

                case eNetworkType.Server:
                    try
                    {
                        m_commDevice = new NetworkTCPServer(thisNetworkSettings.AdaptorIpAddress, thisNetworkSettings.Port);
                    }
                    catch (SocketException)
                    {
                        // Can't make the port.
                        return false;
                    }
                    break;

                case eNetworkType.Unicast:
                    try
                    {
                        m_commDevice = new NetworkUDPUnicast(thisNetworkSettings.DestIpAddress, thisNetworkSettings.Port);
                    }
                    catch (SocketException)
                    {
                        // Can't make the port.
                        return false;
                    }
                    break;

                case eNetworkType.Multicast:
                    try
                    {
                        m_commDevice = new NetworkUDPMulticast(thisNetworkSettings.AdaptorIpAddress, thisNetworkSettings.DestIpAddress, thisNetworkSettings.Port);
                    }
                    catch (SocketException)
                    {
                        // Can't make the port.
                        return false;
                    }
                    break;

                case eNetworkType.Broadcast:
                    try
                    {
                        m_commDevice = new NetworkUDPBroadcast(thisNetworkSettings.AdaptorIpAddress, thisNetworkSettings.Port);
                    }
                    catch (SocketException)
                    {
                        // Can't make the port.
                        return false;
                    }
                    break;
            }

            m_connectionSettings.Connected = true;

            return true;
        }

        /// <summary>
        /// The timer stops first, so no tick runs while the device is being replaced. With no
        /// settings, it returns false and the timer stays stopped.
        /// </summary>
        public bool Connect()
        {
            m_mmTimer.Stop();

            bool success = false;

            if (m_connectionSettings is SerialSettings)
            {
                success = ConnectSerial();
            }
            else if (m_connectionSettings is NetworkSettings)
            {
                success = ConnectNetwork();
            }
            else
            {
                return false;
            }

            // A row whose rate is zero stays silent until TelegramRate gives it a rate.
            if (success && m_dTelegramRate > 0)
                m_mmTimer.Start();

            return success;
        }

        /// <summary>
        /// Passing true only stops the timer and clears Connected, and leaves the device open for
        /// its other user. Serial devices are handed back to the factory by name and the reference
        /// is set to null, so Close is not called on them. Network devices are closed, but the
        /// reference to them is kept.
        /// </summary>
        public void Disconnect(bool deviceUsedElsewhere = false)
        {
            m_mmTimer.Stop();

            if (!deviceUsedElsewhere)
            {
                if (m_commDevice is StandardSerial)
                {
                    Communications.ReleaseDevice(m_commDevice.GetName());
                    m_commDevice = null;
                }

                m_commDevice?.Close();
            }

            if (m_connectionSettings != null)
            {
                m_connectionSettings.Connected = false;
            }
        }

        /// <summary>
        /// Reconnects only when the value changes. It returns false both when nothing changed and
        /// when the reconnect fails.
        /// </summary>
        public bool SetPortSettings(ePortSettings portSettings)
        {
            bool reconnect = false;

            if (m_portSettings != portSettings)
            {
                m_portSettings = portSettings;
                reconnect = Connect();
            }

            return reconnect;
        }

        /// <summary>
        /// Non-serial or missing settings report 9600.
        /// </summary>
        public eBaudRates BaudRate
        {
            get
            { 
                if(serialSettings!=null) 
                    return serialSettings.BaudRate;
                else
                    return eBaudRates.BAUD9600;
            }
        }

        public string DefaultTCPIpAddress
        {
            get { return m_defaultTCPipAddress.ToString(); }
        }

        public string DefaultUDPIpAddress
        {
            get { return m_defaultUDPipAddress.ToString(); }
        }

        public int DefaultPort
        {
            get { return m_defaultPort; }
        }

        /// <summary>
        /// Gives 0 for serial settings or no settings.
        /// </summary>
        public int Port
        {
            get
            {
                if (m_connectionSettings is NetworkSettings)
                    return ((NetworkSettings)m_connectionSettings).Port;
                else
                    return 0;
            }
        }

        public double TelegramRate
        {
            get { return m_dTelegramRate; }
            // Zero stops the timer and keeps the rate at 0. Any other value starts the timer if it
            // is stopped, before the period is updated.
            set
            {
                if (value == 0)
                {
                    m_dTelegramRate = 0;
                    m_mmTimer.Stop();
                }
                else
                {
                    // Need to start timer when changed from zero to non-zero.
                    if (!m_mmTimer.IsRunning)
                        m_mmTimer.Start();

                    // The new rate is applied only when it differs from the current one by more
                    // than 100 × double.Epsilon and is above 0.001 Hz. For example, 0.0005 or a
                    // negative value leaves the rate unchanged. For time telegrams, the 1 Hz lock
                    // in the next branch runs only when this condition fails.
                    if (Math.Abs(TelegramRate - value) > double.Epsilon * 100 && value > 0.001)
                    {
                        m_dTelegramRate = value;
                        // Example: 4 Hz gives a period of 250 ms, and 3 Hz truncates to 333 ms.
                        m_mmTimer.Period = (int)(1000 / m_dTelegramRate);
                    }
                    else if (TelegramGenerator.IsTimeTelegram(m_eTelegramTypeId))
                    {
                        //	Lock telegram rate to 1Hz (1000msec) for time telegrams.
                        m_dTelegramRate = 1;
                        m_mmTimer.Period = (int)(1000 / m_dTelegramRate);
                    }
                }
            }
        }

        public double AmplitudeOffset
        {
            get { return m_dAmplitudeOffset; }
            set { m_dAmplitudeOffset = value; }
        }

        public double AmplitudeJitter
        {
            get { return m_dAmplitudeJitter; }
            set { m_dAmplitudeJitter = value; }
        }

        public double Latency
        {
            get { return m_dLatency; }
            set { m_dLatency = value; }
        }

        public CommunicationFactory Communications { get { return m_communications; } }

        /// <summary>
        /// Each call is a new draw from Deviates.GaussianDeviate, with mean 0 and the jitter
        /// setting as its spread. With the default jitter of 0, the spread parameter is 0.
        /// </summary>
        public double GetJitterValue()
        {
            return Deviates.GaussianDeviate(0, m_dAmplitudeJitter);
        }

        /// <summary>
        /// Gives null when no port is set.
        /// </summary>
        public string Configuration()
        {
            return m_connectionSettings?.ToString();
        }
    }
}
