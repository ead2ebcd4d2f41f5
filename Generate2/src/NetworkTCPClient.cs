/*
 * Sends bytes over one TCP connection that the constructor opens, either at once or at a requested
 * instrument time. A timed Transmit adds a ScheduledData entry under m_Lock and starts a periodic
 * timer; each tick runs the due entries, removes them and sets m_ScheduledCommsEvent, which later
 * sends wait on for up to 10 s while entries remain. Disconnect stops the timer, empties the queue
 * and closes the socket, after which both Transmit overloads return false. Apart from Close and
 * TimeSync, the remaining ICommunicationDevice members throw NotSupportedException.
 */
namespace Generate2
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Ixmebex.Communication;
    using Ixmebex.Helpers;

    internal class NetworkTCPClient : ICommunicationDevice
    {
        /// <summary>
        /// The open connection; only Disconnect sets it to null and nothing assigns it again, so
        /// once disconnected this instance stays unusable and a new one must be constructed.
        /// </summary>
        TcpClient m_tcpClient;

        /// <summary>
        /// Periodic timer that calls m_TXScheduler_Elapsed on each tick; the first timed Transmit
        /// starts it, and it keeps ticking, even with an empty queue, until Disconnect stops it.
        /// </summary>
        private readonly Multimedia.Timer m_TXScheduler = new Multimedia.Timer();	// TX timing
        private readonly object m_Lock = new object();	// Thread locking
        /// <summary>
        /// Pending timed sends. Only touched under m_Lock by the add path, by Disconnect, which
        /// clears it, and by the timer tick, which removes each entry once it has run.
        /// </summary>
        private readonly List<ScheduledData> m_ScheduledData = new List<ScheduledData>();
        /// <summary>
        /// Scratch list reused on every tick so that items are not removed from m_ScheduledData
        /// while it is being enumerated.
        /// </summary>
        private readonly List<ScheduledData> RemoveList = new List<ScheduledData>();

        /// <summary>
        /// Set at the end of every completed tick, whether or not anything was sent; as an
        /// AutoResetEvent each Set lets one waiting sender through, so a wait ends by the next
        /// tick, or after 10 s if the timer is not running.
        /// </summary>
        private AutoResetEvent m_ScheduledCommsEvent = new AutoResetEvent(false);

        public NetworkTCPClient(IPAddress ipAddress, int port)
        {

            m_tcpClient = new TcpClient();

            try
            {
                // Connect blocks until the connection succeeds or fails; on a SocketException the
                // client is closed and the exception is rethrown, so the caller never gets an
                // instance whose connect failed.
                m_tcpClient.Connect(new IPEndPoint(ipAddress, port));
            }
            catch (SocketException)
            {
                m_tcpClient.Close();
                throw;
            }

            // Setup the TX timing scheduler
            m_TXScheduler.Mode = Multimedia.TimerMode.Periodic;
            // Resolution and Period are both 1 and the mode is periodic; the timer is only
            // configured here and is not started until a timed send needs it.
            m_TXScheduler.Resolution = 1;
            m_TXScheduler.Period = 1; // Prevent it trying to run frm a previous stop before it has timed out
            m_TXScheduler.Tick += m_TXScheduler_Elapsed;
        }

        public bool Close()
        {
            Disconnect();
            return true;
        }

        public void Disconnect()
        {
            // The scheduler stops with the client, so no tick sends on it afterwards, and drops
            // what it still holds; a scheduled Transmit on an open port starts it again.
            m_TXScheduler.Stop();
            lock (m_Lock)
            {
                m_ScheduledData.Clear();
            }
            if (m_tcpClient != null)
            {
                try
                {
                    m_tcpClient.Client.Disconnect(false);
                }
                catch (SocketException)
                {
                    // Ignore the fact it may still be disconnecting
                }
                m_tcpClient.Client.Dispose();
                m_tcpClient = null;
            }
        }

        /// <summary>
        /// Returns false when disconnected or when the socket reports no connection; otherwise true
        /// once the data is queued or passed to the immediate send, whose own result is not carried
        /// back.
        /// </summary>
        public bool Transmit(byte[] DataToWrite, InstrumentTime TransmissionTime)
        {
            bool bGoodTX = false;

            if (m_tcpClient != null)
            {
                // Locking the client object makes concurrent callers of this overload wait for a
                // tick, start the timer and add their entry one at a time; Disconnect does not
                // take this lock.
                lock (m_tcpClient)
                {
                    if (m_tcpClient.Connected)
                    {
                        // Only a time other than MinValue whose Originator is 1L is queued, after
                        // waiting up to 10 s for a tick if entries are pending; any other time is
                        // sent at once through the single-argument Transmit.
                        if (TransmissionTime != InstrumentTime.MinValue && TransmissionTime.Originator == 1L)
                        {
                            // Wait for any previous to occur
                            if (m_ScheduledData.Count > 0)
                                m_ScheduledCommsEvent.WaitOne(10000);

                            // Only one scheduler
                            if (!m_TXScheduler.IsRunning)
                                m_TXScheduler.Start();

                            // The add takes m_Lock so the list never changes while a tick
                            // enumerates it; since the timer was started just before, an entry
                            // whose time has already passed goes out on the next tick.
                            lock (m_Lock)
                            {
                                m_ScheduledData.Add(new ScheduledData((PCInstrumentTime)TransmissionTime, DataToWrite, this));
                            }
                        }
                        else
                            Transmit(DataToWrite);

                        bGoodTX = true;
                    }
                }
            }
            return bGoodTX;
        }

        public bool SetPortVoltage(Voltages eVoltage)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends at once on the current connection and returns true only when Socket.Send completes
        /// without a SocketException.
        /// </summary>
        public bool Transmit(byte[] Bytes)
        {
            // The timer callback, which holds m_Lock and alone sets the event, does not wait.
            if (m_ScheduledData.Count > 0 && !Monitor.IsEntered(m_Lock))
                m_ScheduledCommsEvent.WaitOne(10000);

            bool bGoodTX = false;
            // Disconnect may clear the field at any time, so it is read once.
            TcpClient client = m_tcpClient;

            try
            {
                if (client != null && client.Connected)
                {
                    // Only SocketException is caught below; any other exception from the send
                    // reaches the caller.
                    client.Client.Send(Bytes);
                    bGoodTX = true;
                }
            }
            catch (SocketException)
            {
            }

            return bGoodTX;
        }

        /// <summary>
        /// Checks the scheduled events to see if their time has come then transmits at the correct time
        /// </summary>
        private void m_TXScheduler_Elapsed(object sender, EventArgs e)
        {
            try
            {
                lock (m_Lock)
                {
                    PCInstrumentTime now = PCInstrumentTime.Now;
                    foreach (ScheduledData scheduledData in m_ScheduledData)
                    {
                        // An entry fires once now is within 100 TimeSpan ticks (10 µs) of its
                        // time: for an entry due at T, a tick at T − 5 µs sends it, while one at T
                        // − 20 µs leaves it for a later tick; due entries run in the order they
                        // were added.
                        if (now >= (scheduledData.TransmissionTime - TimeSpan.FromTicks(100L)))
                        {
                            // Execute runs on the timer's thread with m_Lock held, so a slow send
                            // delays timed adds and Disconnect's clear until it returns.
                            scheduledData.Execute();
                            RemoveList.Add(scheduledData);
                        }
                    }

                    foreach (ScheduledData scheduledData in RemoveList)
                        m_ScheduledData.Remove(scheduledData);
                    RemoveList.Clear();

                    // Setting the event on every pass, not only after a send, is what lets a
                    // sender waiting on it return within one tick period.
                    m_ScheduledCommsEvent.Set();
                }
            }
            catch (Exception ex)
            {
               // Exceptions are logged and not rethrown, so the periodic timer keeps running; on
               // that pass the event is not set.
               WindowsEvent.Log(ex.ToString());
            }

        }

        public void SyncToTimeMessageNow()
        {
            throw new NotSupportedException();
        }

        public int ReferenceCount
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public int BaudRate
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public int Databits
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public Parity Parity
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public StopBits Stopbits
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public Handshake FlowControl
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public DataParityStop DataParityStop
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public IPAddress IpAddress
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public long MacAddress
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public long TimestampOriginatorUID
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Get-only auto-property that nothing in the class assigns, so it always returns null.
        /// </summary>
        public ITimeSync TimeSync { get; }

        public bool CanSchedule()
        {
            throw new NotSupportedException();
        }

        public void Flush()
        {
            throw new NotSupportedException();
        }

        public string GetName()
        {
            throw new NotSupportedException();
        }

        public string GetPortType()
        {
            throw new NotSupportedException();
        }

        public void Reconnect()
        {
            throw new NotSupportedException();
        }

        public bool SendBreak(int nBreakLengthMs)
        {
            throw new NotSupportedException();
        }

        public void SetBreakState(bool bOn)
        {
            throw new NotSupportedException();
        }

        public void SetHandshaking(Handshake eHandShake)
        {
            throw new NotSupportedException();
        }

        public void SetPortFunction(PortFunction ePortFunction)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// With one argument a call binds to the single-parameter SetPortVoltage, which C# prefers
        /// over this overload with its optional flag; both throw.
        /// </summary>
        public bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false)
        {
            throw new NotSupportedException();
        }

        public bool SetTriggerLength(int nLengthMicroseconds)
        {
            throw new NotSupportedException();
        }

        public bool SetTriggerPortAssociation(string sName)
        {
            throw new NotSupportedException();
        }

        public bool SetTriggerType(bool bPositive)
        {
            throw new NotSupportedException();
        }

        public void SubscribeForIsConnected(Connected ConnectedHandler)
        {
            throw new NotSupportedException();
        }

        public bool SubscribeForReception(ReceiveData RXDataHandler)
        {
            throw new NotSupportedException();
        }

        public bool Transmit(byte[] bData, InstrumentTime TransmitTime, int nMessageID,
            InstrumentTime ValidityTime)
        {
            throw new NotSupportedException();
        }

        public void UnSubscribeForIsConnected(Connected ConnectedHandler)
        {
            throw new NotSupportedException();
        }

        public bool UnSubscribeForReception(ReceiveData RXDataHandler)
        {
            throw new NotSupportedException();
        }
    }
}
