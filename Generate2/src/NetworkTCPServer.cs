/*
 * Sends the same bytes to every TCP client connected to a listening port, either at once or at a
 * requested instrument time. Clients are accepted only inside the immediate Transmit, at most one
 * per call; a client whose send fails is disconnected, its slot in m_clientSockets set to null and
 * later removed. Timed sends use a queue guarded by m_Lock and a periodic timer whose tick runs
 * due entries and sets m_ScheduledCommsEvent, which immediate sends wait on for up to 10 s while
 * entries remain. Disconnect stops the listener and timer, empties the queue and drops every
 * client; the parameterless constructor starts no listener, so that instance's sends return false.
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

    class NetworkTCPServer : ICommunicationDevice
    {
        /// <summary>
        /// Null until the address constructor runs and again after Disconnect; both Transmit
        /// overloads test it before doing anything.
        /// </summary>
        TcpListener m_tcpListener;

        /// <summary>
        /// Accepted clients in accept order; a failed or dropped client's slot becomes null before
        /// it is removed, so every reader must skip nulls. No lock guards this list.
        /// </summary>
        List<Socket> m_clientSockets = new List<Socket>();

        private readonly Multimedia.Timer m_TXScheduler = new Multimedia.Timer();	// TX timing
        private readonly object m_Lock = new object();	// Thread locking
        private readonly List<ScheduledData> m_ScheduledData = new List<ScheduledData>();
        private readonly List<ScheduledData> RemoveList = new List<ScheduledData>();

        /// <summary>
        /// Set at the end of every completed tick; each Set releases one waiting sender, so a wait
        /// ends by the next tick or after 10 s when the timer is stopped.
        /// </summary>
        private AutoResetEvent m_ScheduledCommsEvent = new AutoResetEvent(false);

        /// <summary>
        /// For use when the local ip address is known
        /// </summary>
        public NetworkTCPServer(IPAddress adaptorIpAddress, int port) : this()
        {
            // Start binds and begins listening; if the port cannot be bound it throws
            // SocketException out of the constructor, after the timer setup in this() has already
            // run.
            m_tcpListener = new TcpListener(adaptorIpAddress, port);
            m_tcpListener.Start();
        }

        /// <summary>
        /// For use when connecting by telnet!
        /// </summary>
        public NetworkTCPServer()
        {
            // Setup the TX timing scheduler
            m_TXScheduler.Mode = Multimedia.TimerMode.Periodic;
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
            // The scheduler stops with the listener and drops what it still holds; a scheduled
            // Transmit on an open port starts it again.
            m_TXScheduler.Stop();
            lock (m_Lock)
            {
                m_ScheduledData.Clear();
            }
            if (m_tcpListener != null)
            {
                // The listener is stopped and the field cleared before the clients are dropped, so
                // a Transmit that reads the field after this returns false instead of accepting a
                // new client.
                m_tcpListener.Stop();
                m_tcpListener = null;

                DisconnectAllClients();
            }
        }

        private void DisconnectAllClients()
        {
            for (int i = 0; i < m_clientSockets.Count; i++)
                DisconnectClient(i);

            m_clientSockets.Clear();
        }

        private void DisconnectClient(int index)
        {
            if (m_clientSockets[index] != null)
            {
                try
                {
                    m_clientSockets[index].Disconnect(false);
                }
                catch (SocketException)
                {
                    // A dropped client's socket may refuse; its slot is cleared all the same.
                }
                m_clientSockets[index] = null;
            }
        }

        /// <summary>
        /// Returns true whenever a listener exists, even with no clients connected; the immediate
        /// send's own result is not carried back.
        /// </summary>
        public bool Transmit(byte[] DataToWrite, InstrumentTime TransmissionTime)
        {
            bool bGoodTX = false;
            // Disconnect may clear the field at any time, so it is read once.
            TcpListener listener = m_tcpListener;

            if (listener != null)
            {
                // Locking the listener object makes concurrent callers of this overload wait for a
                // tick, start the timer and add their entry one at a time.
                lock (listener)
                {
                    // Only a time other than MinValue whose Originator is 1L is queued; any other
                    // time is sent at once through the single-argument Transmit.
                    if (TransmissionTime != InstrumentTime.MinValue && TransmissionTime.Originator == 1L)
                    {
                        // Wait for any previous to occur
                        if (m_ScheduledData.Count > 0)
                            m_ScheduledCommsEvent.WaitOne(10000);

                        // Only one scheduler
                        if (!m_TXScheduler.IsRunning)
                            m_TXScheduler.Start();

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
        /// Returns true once the send loop finishes, even if every send failed or no client was
        /// connected; only a SocketException from Pending or AcceptSocket leaves it false.
        /// </summary>
        public bool Transmit(byte[] Bytes)
        {
            // The timer callback, which holds m_Lock and alone sets the event, does not wait.
            if (m_ScheduledData.Count > 0 && !Monitor.IsEntered(m_Lock))
                m_ScheduledCommsEvent.WaitOne(10000);

            bool bGoodTX = false;
            TcpListener listener = m_tcpListener;

            try
            {
                // Once disconnected there is no listener and nothing is sent.
                if (listener == null)
                    return false;

                // Pending is checked first so the blocking AcceptSocket only runs when a
                // connection is waiting; at most one client joins per call, so one that connects
                // between sends receives nothing until a later call accepts it.
                if (listener.Pending())
                    m_clientSockets.Add(listener.AcceptSocket());

                // A failed send nulls only that client's slot, and the loop goes on to the rest.
                for (int i = 0; i < m_clientSockets.Count; i ++)
                {
                    try
                    {
                        if (m_clientSockets[i] != null)
                            m_clientSockets[i].Send(Bytes);
                    }
                    catch (SocketException)
                    {
                        DisconnectClient(i);
                    }
                }
                bGoodTX = true;

                // Clean out any disconnected
                for (int i = 0; i < m_clientSockets.Count; i++)
                {
                    if (m_clientSockets[i] == null)
                    {
                        // Only the first null slot is removed per call: the index is stepped back
                        // and the loop breaks. Example: [A, null, null] becomes [A, null]; the
                        // remaining null is skipped by the send loop and removed on a later call.
                        m_clientSockets.Remove(m_clientSockets[i--]);
                        // Trying to process any further may result in an exception
                        break;
                    }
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
                        // time: due at T, a tick at T − 5 µs sends it and one at T − 20 µs does
                        // not.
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
        /// Not supported; after Disconnect a new instance has to be constructed, and only the
        /// address constructor gives it a listener.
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
