using System;
using System.IO.Ports;
using System.Threading;
using Ixmebex.Helpers;

namespace Ixmebex.Communication
{
    /// <summary>
    /// A serial port of this PC. It opens at 9600 baud, 8 data bits, no parity, one stop bit; the
    /// framing can be changed while open. What arrives goes to the reception handlers stamped with
    /// PC time.
    /// </summary>
    public class StandardSerial : CommunicationDevice
    {
        private readonly SerialPort m_Port;
        private readonly string m_sName;
        private int m_nBaudRate;
        private int m_nDatabits = 8;
        private Parity m_Parity = Parity.None;
        private StopBits m_StopBits = StopBits.One;

        /// <summary>
        /// Opens the named port and starts receiving, on a thread of above normal priority when
        /// bHighPriority is set. Throws when the port cannot be opened.
        /// </summary>
        public StandardSerial(string sPortName, bool bHighPriority)
            : this(sPortName, 9600)
        {
            m_Port = new SerialPort(sPortName, m_nBaudRate, m_Parity, m_nDatabits, m_StopBits);
            m_Port.ReadTimeout = 200;
            m_Port.Open();
            Thread thread = new Thread(Receive);
            thread.IsBackground = true;
            thread.Priority = bHighPriority ? ThreadPriority.AboveNormal : ThreadPriority.Normal;
            thread.Start();
        }

        /// <summary>A port reached by other means, such as a hub port; nothing is opened.</summary>
        protected StandardSerial(string sName, int nBaudRate)
        {
            m_sName = sName;
            m_nBaudRate = nBaudRate;
        }

        /// <summary>The baud rate.</summary>
        public override int BaudRate
        {
            get { return m_nBaudRate; }
            set { m_nBaudRate = value; ApplySettings(); }
        }

        /// <summary>The data bits.</summary>
        public override int Databits
        {
            get { return m_nDatabits; }
            set { m_nDatabits = value; ApplySettings(); }
        }

        /// <summary>The parity.</summary>
        public override Parity Parity
        {
            get { return m_Parity; }
            set { m_Parity = value; ApplySettings(); }
        }

        /// <summary>The stop bits.</summary>
        public override StopBits Stopbits
        {
            get { return m_StopBits; }
            set { m_StopBits = value; ApplySettings(); }
        }

        /// <summary>The port name, such as COM3 or /dev/ttyS3.</summary>
        public override string GetName()
        {
            return m_sName;
        }

        /// <summary>"Serial".</summary>
        public override string GetPortType()
        {
            return "Serial";
        }

        /// <summary>Writes the bytes; false (logged) when the port fails.</summary>
        public override bool Transmit(byte[] Bytes)
        {
            try
            {
                m_Port.Write(Bytes, 0, Bytes.Length);
                return true;
            }
            catch (Exception e)
            {
                WindowsEvent.Log(e);
                return false;
            }
        }

        /// <summary>Closes the port.</summary>
        public override bool Close()
        {
            m_Port.Close();
            return true;
        }

        /// <summary>Puts the current framing on the line.</summary>
        protected virtual void ApplySettings()
        {
            m_Port.BaudRate = m_nBaudRate;
            m_Port.DataBits = m_nDatabits;
            m_Port.Parity = m_Parity;
            m_Port.StopBits = m_StopBits;
        }

        private void Receive()
        {
            byte[] buffer = new byte[4096];
            while (m_Port.IsOpen)
            {
                try
                {
                    int nRead = m_Port.Read(buffer, 0, buffer.Length);
                    Deliver(buffer, nRead, PCInstrumentTime.Now);
                }
                catch (TimeoutException)
                {
                }
                catch (Exception)
                {
                    // The port was closed.
                    break;
                }
            }
        }
    }
}
