using System;
using System.IO.Ports;
using System.Threading;

namespace Generate2
{
    /// <summary>
    /// A PC serial port that raises ReceiveDataEvent with the bytes that arrive. A reader thread
    /// does the reading, as Mono's SerialPort raises no DataReceived events.
    /// </summary>
    public class Serialport : IDisposable
    {
        /// <summary>
        /// Handler of received bytes.
        /// </summary>
        public delegate void DataReceivedEvent(byte[] data);

        /// <summary>
        /// Raised on the reader thread with each block of bytes read.
        /// </summary>
        public event DataReceivedEvent ReceiveDataEvent;

        private readonly SerialPort m_port;
        private Thread m_reader;

        /// <summary>
        /// Describes the port; nothing is opened until Open.
        /// </summary>
        public Serialport(string sPort, int nBaudRate, Parity parity, int nDataBits, StopBits stopBits)
        {
            m_port = new SerialPort(sPort, nBaudRate, parity, nDataBits, stopBits);
            // The reader wakes this often to notice a Close.
            m_port.ReadTimeout = 100;
        }

        /// <summary>
        /// Opens the port and starts reading; throws when the port cannot be opened.
        /// </summary>
        public void Open()
        {
            m_port.Open();
            m_reader = new Thread(ReadLoop);
            m_reader.IsBackground = true;
            m_reader.Name = "Serialport " + m_port.PortName;
            m_reader.Start();
        }

        /// <summary>
        /// Closes the port if it is open; the reader thread then ends.
        /// </summary>
        public void Close()
        {
            if (m_port.IsOpen)
            {
                m_port.Close();
            }
            m_reader?.Join(1000);
        }

        /// <summary>
        /// Closes and releases the port.
        /// </summary>
        public void Dispose()
        {
            Close();
            m_port.Dispose();
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[4096];
            while (m_port.IsOpen)
            {
                try
                {
                    int nRead = m_port.Read(buffer, 0, buffer.Length);
                    byte[] data = new byte[nRead];
                    Array.Copy(buffer, data, nRead);
                    ReceiveDataEvent?.Invoke(data);
                }
                catch (TimeoutException)
                {
                }
                catch (Exception)
                {
                    // The port was closed or lost.
                    return;
                }
            }
        }
    }
}
