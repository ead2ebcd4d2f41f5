using System;
using System.Globalization;
using System.Net;
using System.Text;
using Ixmebex.Helpers;
using Ixmebex.NSH;
using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// One serial or trigger port of a Navigation Sensor Hub, reached over TCP at the hub's address
    /// on the two ports the hub's port list advertises for it:
    /// the data port carries the port's bytes both ways, unchanged;
    /// the control port takes text commands, each ending in CR:
    /// "settings &lt;baud&gt;,&lt;data bits&gt;,&lt;parity N|O|E|M|S&gt;,&lt;stop bits&gt;" when the framing is changed, and
    /// "send &lt;seconds&gt; &lt;hex bytes&gt;" for bytes the hub is to send when its clock (the seconds of its
    /// $PSONTMS reply, here with 7 decimals) reaches that time.
    /// Times of the hub's clock carry the hub's UID as originator, which is this port's
    /// TimestampOriginatorUID.
    /// </summary>
    public class NCUPort : StandardSerial
    {
        private readonly AsynchronousNetworkClient m_Data;
        private readonly AsynchronousNetworkClient m_Control;
        private readonly NavigationSensorHub m_Hub;
        private readonly string m_sPortType;

        /// <summary>
        /// Connects to the hub port's data and control servers (and keeps reconnecting); a high
        /// priority port receives on a thread of above normal priority.
        /// </summary>
        public NCUPort(IPAddress ipAddress, int nDataPort, int nControlPort, string sName, int nBaudRate, string sPortType, NavigationSensorHub nsh, ITimeProvider itp, bool bHighPriority, bool bIsRanger2MiniWithESH)
            : base(sName, nBaudRate)
        {
            m_Hub = nsh;
            m_sPortType = sPortType;
            m_Data = new AsynchronousNetworkClient(ipAddress, nDataPort, itp, bHighPriority);
            m_Control = new AsynchronousNetworkClient(ipAddress, nControlPort, itp, false);
            m_Data.SubscribeForReception((o, e) => OnReceived((ReceivedDataEventArgs)e));
        }

        /// <summary>The hub's UID: times of the hub's clock.</summary>
        public override long TimestampOriginatorUID
        {
            get { return m_Hub.UID.Value; }
        }

        /// <summary>The hub, which keeps time with the PC.</summary>
        public override ITimeSync TimeSync
        {
            get { return m_Hub; }
        }

        /// <summary>"Serial" or "Trigger", as the hub lists the port.</summary>
        public override string GetPortType()
        {
            return m_sPortType;
        }

        /// <summary>Sends the bytes through the hub port now.</summary>
        public override bool Transmit(byte[] Bytes)
        {
            return m_Data.Transmit(Bytes);
        }

        /// <summary>
        /// A time of the hub's clock is handed to the hub, which sends the bytes at that time; other
        /// times are handled as on a PC port.
        /// </summary>
        public override bool Transmit(byte[] DataToWrite, InstrumentTime TransmissionTime)
        {
            if (TransmissionTime != InstrumentTime.MinValue && TransmissionTime.Originator == TimestampOriginatorUID)
            {
                return SendCommand(string.Format(CultureInfo.InvariantCulture, "send {0:F7} {1}",
                    TransmissionTime.Ticks / 10000000m, BitConverter.ToString(DataToWrite).Replace("-", string.Empty)));
            }
            return base.Transmit(DataToWrite, TransmissionTime);
        }

        /// <summary>Closes both connections.</summary>
        public override bool Close()
        {
            m_Data.Close();
            m_Control.Close();
            return true;
        }

        /// <summary>Tells the hub the port's framing.</summary>
        protected override void ApplySettings()
        {
            SendCommand(string.Format("settings {0},{1},{2},{3}", BaudRate, Databits, Parity.ToString()[0], (int)Stopbits));
        }

        private bool SendCommand(string sCommand)
        {
            return m_Control.Transmit(Encoding.ASCII.GetBytes(sCommand + "\r"));
        }
    }
}
