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

    class NetworkUDPBroadcast : ICommunicationDevice
    {
        /// <summary>
        /// Null before construction finishes and after Disconnect; the immediate send reads it once
        /// into a local because Disconnect may clear it meanwhile.
        /// </summary>
        UdpClient m_udpClient;
        private IPEndPoint m_endPoint;

        private readonly Multimedia.Timer m_TXScheduler = new Multimedia.Timer();	// TX timing
        private readonly object m_Lock = new object();
        private readonly List<ScheduledData> m_ScheduledData = new List<ScheduledData>();
        private readonly List<ScheduledData> RemoveList = new List<ScheduledData>();

        /// <summary>
        /// Set at the end of every completed tick, releasing one waiting sender; with the timer
        /// stopped a wait lasts the full 10 s.
        /// </summary>
        private AutoResetEvent m_ScheduledCommsEvent = new AutoResetEvent(false);

        public NetworkUDPBroadcast(IPAddress adaptorIpAddress, int port)
        {
            // At this point m_udpClient is still null, so this only stops the timer and clears the
            // already empty queue.
            Disconnect();

            m_udpClient = new UdpClient(adaptorIpAddress.AddressFamily);
            if (m_udpClient == null)
                throw new SocketException();

            // ReuseAddress is set before the bind, so another socket already bound to the port
            // does not stop this one.
            m_udpClient.Client.SetSocketOption(SocketOptionLevel.Socket,
                     SocketOptionName.ReuseAddress, true);
            // Sets the local address and port the datagrams are sent from; a failure throws
            // SocketException out of the constructor.
            m_udpClient.Client.Bind(new IPEndPoint(adaptorIpAddress, port));
            m_endPoint = new IPEndPoint(IPAddress.Broadcast, port);

            // Setup the TX timing scheduler
            m_TXScheduler.Mode = Multimedia.TimerMode.Periodic;
            m_TXScheduler.Resolution = 1;
            // Period and Resolution are both 1; the timer starts only when a timed send needs it.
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
            // The scheduler stops with the client and drops what it still holds; a scheduled
            // Transmit on an open port starts it again.
            m_TXScheduler.Stop();
            lock (m_Lock)
            {
                m_ScheduledData.Clear();
            }
            if (m_udpClient != null)
            {
                try
                {
                    m_udpClient.Client.Disconnect(false);
                }
                catch (SocketException)
                {
                    // Ignore the fact it may still be disconnecting
                }
                // Disposing and clearing the field makes both Transmit overloads return false from
                // then on.
                m_udpClient.Client.Dispose();
                m_udpClient = null;
            }
        }

        /// <summary>
        /// Returns true whenever the client exists, with no connection check since UDP has no
        /// connection; the immediate send's own result is not carried back.
        /// </summary>
        public bool Transmit(byte[] DataToWrite, InstrumentTime TransmissionTime)
        {
            bool bGoodTX = false;

            if (m_udpClient != null)
            {
                // Locking the client object makes concurrent callers of this overload wait for a
                // tick, start the timer and add their entry one at a time.
                lock (m_udpClient)
                {
                    // Only a time other than MinValue whose Originator is 1L is queued; any other
                    // time is broadcast at once through the single-argument Transmit.
                    if (TransmissionTime != InstrumentTime.MinValue && TransmissionTime.Originator == 1L)
                    {
                        // Wait for any previous to occur
                        if (m_ScheduledData.Count > 0)
                            m_ScheduledCommsEvent.WaitOne(10000);

                        // Only one scheduler
                        if (!m_TXScheduler.IsRunning)
                            m_TXScheduler.Start();

                        // The add takes m_Lock so the list does not change while a tick enumerates
                        // it.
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
            return bGoodTX;
        }

        public bool SetPortVoltage(Voltages eVoltage)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Broadcast send. Returns false if the socket throws or is closed. Blocks up to 10 s while
        /// timed sends are still queued.
        /// </summary>
        public bool Transmit(byte[] Bytes)
        {
            // The timer callback, which holds m_Lock and alone sets the event, does not wait.
            if (m_ScheduledData.Count > 0 && !Monitor.IsEntered(m_Lock))
                m_ScheduledCommsEvent.WaitOne(10000);

            bool bGoodTX = false;
            UdpClient client = m_udpClient;

            try
            {
                // A closed client sends nothing.
                if (client != null)
                {
                    // Sends all Bytes.Length bytes as one datagram to the broadcast endpoint fixed
                    // in the constructor.
                    client.Send(Bytes, Bytes.Length, m_endPoint);
                    bGoodTX = true;
                }
            }
            catch (SocketException)
            {
                // Dont give warning for broadcasting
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
                        // time: due at T, a tick at T − 5 µs sends it and one at T − 20 µs leaves
                        // it for a later tick.
                        if (now >= (scheduledData.TransmissionTime - TimeSpan.FromTicks(100L)))
                        {
                            // Runs on the timer's thread with m_Lock held, so a slow send delays
                            // timed adds and Disconnect's clear.
                            scheduledData.Execute();
                            RemoveList.Add(scheduledData);
                        }
                    }

                    foreach (ScheduledData scheduledData in RemoveList)
                        m_ScheduledData.Remove(scheduledData);
                    RemoveList.Clear();

                    // Set on every pass, not only after a send, so a waiting sender returns within
                    // one tick period.
                    m_ScheduledCommsEvent.Set();
                }
            }
            catch (Exception ex)
            {
                // Logged and not rethrown so the periodic timer keeps ticking; on that pass the
                // event is not set.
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

        /// <summary>
        /// Serial-line settings have no meaning for a UDP socket and throw on both get and set.
        /// </summary>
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
        /// Get-only with nothing in the class assigning it, so it always returns null.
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

        /// <summary>
        /// Not supported; after Disconnect a new instance has to be constructed to broadcast again.
        /// </summary>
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
        /// A one-argument SetPortVoltage call binds to the single-parameter overload, which C#
        /// prefers over this one with its optional flag; both throw.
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
