/*
 * Sends byte messages to an IP multicast group through a UDP socket bound to one local adaptor,
 * either at once or at a requested instrument time. The constructor binds the socket, joins the
 * group and sets up a 1 ms periodic timer. A timed Transmit queues a ScheduledData under m_Lock
 * and starts the timer. Each tick runs and removes the entries that are due, then signals
 * m_ScheduledCommsEvent, which immediate sends wait on for up to 10 seconds while the queue holds
 * entries. Disconnect stops the timer, empties the queue, leaves the group and disposes the
 * socket, after which both Transmit overloads return false.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;

using System.Net.Sockets;
using System.Threading;
using Multimedia;
using Ixmebex.Communication;
using Ixmebex.Helpers;

namespace Generate2
{
    class NetworkUDPMulticast : ICommunicationDevice
    {
        /// <summary>
        /// Null before the constructor binds it and after Disconnect. Both Transmit overloads test
        /// it for null, and the timed path also locks on it.
        /// </summary>
        private UdpClient m_udpClient;
        /// <summary>
        /// Holds the group address and destination port. Disconnect leaves the group through its
        /// Address, so it must stay set for as long as the client exists.
        /// </summary>
        private IPEndPoint m_endPoint;
        // New scheduling xmitter
        private Multimedia.Timer m_TXScheduler = new Multimedia.Timer();
        /// <summary>
        /// Guards m_ScheduledData and RemoveList, which are shared by callers of Transmit and the
        /// timer's tick handler.
        /// </summary>
        private object m_Lock = new object();
        /// <summary>
        /// Messages waiting for their send time, kept in the order they were added. The tick
        /// handler removes each one after running it.
        /// </summary>
        private List<ScheduledData> m_ScheduledData = new List<ScheduledData>();
        /// <summary>
        /// A scratch list that is filled and emptied within one tick under m_Lock. It is needed
        /// because entries cannot be removed from m_ScheduledData while that list is being
        /// enumerated.
        /// </summary>
        private List<ScheduledData> RemoveList = new List<ScheduledData>();
        /// <summary>
        /// Auto-reset, so one Set releases one waiter. The tick handler sets it on every tick, so a
        /// waiter is released at the next tick, or at once if a Set is still pending, and not only
        /// when the queue has emptied.
        /// </summary>
        private AutoResetEvent m_ScheduledCommsEvent = new AutoResetEvent(false);



        /// <summary>
        /// On a new object the Disconnect call finds no client, so it only stops the idle timer and
        /// clears the empty queue.
        /// </summary>
        public NetworkUDPMulticast(IPAddress adaptorIpAddress, IPAddress destIpAddress, int port)
        {
            // Close it down if in use.
            Disconnect();

            // Port 0 lets the system pick the local port. Binding to adaptorIpAddress ties the
            // socket to that adaptor.
            m_udpClient = new UdpClient(new IPEndPoint(adaptorIpAddress, 0));
            if (m_udpClient == null)
                throw new SocketException();
            m_udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // Joins destIpAddress with the adaptor as the local interface, so group membership is
            // taken on that adaptor.
            m_udpClient.JoinMulticastGroup(destIpAddress, adaptorIpAddress);

            // Every immediate send goes to this endpoint, which pairs the group address with the
            // given port.
            m_endPoint = new IPEndPoint(destIpAddress, port);
            // The timer ticks every 1 ms at 1 ms resolution. It is not started here but by the
            // first timed Transmit, so a device that only sends at once never ticks.
            m_TXScheduler.Mode = Multimedia.TimerMode.Periodic;
            m_TXScheduler.Resolution = 1;
            m_TXScheduler.Period = 1;
            m_TXScheduler.Tick += m_TXScheduler_Elapsed;


        }
        #region ICommunicationDevice Members

        /// <summary>
        /// Returns true whenever Disconnect returns. A failure while leaving the group reaches the
        /// caller as an exception instead.
        /// </summary>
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
                    // If leaving the group fails, the rethrow skips the Dispose and null below.
                    // The client then stays set, and the next Disconnect tries the drop again.
                    m_udpClient.DropMulticastGroup(m_endPoint.Address);
                }
                catch (SocketException se)
                {
                    throw new Exception("Error disconnecting UDP Multicast client: " + Environment.NewLine + se.Message);
                }
                // Disposing the socket and clearing the field is what makes later Transmit calls
                // return false.
                m_udpClient.Client.Dispose();
                m_udpClient = null;
                
            }
        }
        /// <summary>
        /// Returns true whenever a client exists, whether the message was queued or sent. The
        /// result of an immediate send is not passed on, so true does not mean the bytes left.
        /// </summary>
        public bool Transmit(byte[] DataToWrite, InstrumentTime TransmissionTime)
        {
            bool bTransmit = false;

            if (m_udpClient != null)
            {
                // Locking the client object lets only one caller at a time queue or send through
                // this path. m_Lock is taken inside this lock, and the tick handler takes only
                // m_Lock.
                lock (m_udpClient)
                {
                    // Message is to be scheduled, remote device requires a scheduled response.
                    if (TransmissionTime != InstrumentTime.MinValue && TransmissionTime.Originator == 1L)
                    {
                        // If already messages shceduled then wait
                        if (m_ScheduledData.Count > 0)
                        {
                            // The queue count is read without m_Lock. Because the event is set on
                            // every tick, this wait usually ends at the next tick even while
                            // entries remain, and never lasts longer than 10 seconds.
                            m_ScheduledCommsEvent.WaitOne(10000);
                        }
                        // Start timer scheduler.
                        if (!m_TXScheduler.IsRunning) m_TXScheduler.Start();

                        // Add it to list.
                        lock (m_Lock)
                        {
                            // Entries are not sorted by time. Each tick checks all of them, so a
                            // later-timed entry added first still waits for its own time.
                            m_ScheduledData.Add(new ScheduledData((PCInstrumentTime)TransmissionTime, DataToWrite, this));
                        }

                    }
                    else
                    {
                        // Send data now.
                        Transmit(DataToWrite);
                    }
                    bTransmit = true;
                }
            }
            return bTransmit;
        }
        public bool SetPortVoltage(Voltages eVoltage)
        {
           throw new NotImplementedException();
        }
        /// <summary>
        /// Send the specified bytes using the comms instance.  It is up to the programmer to ensure that the instance has
        /// been opened prior to use.
        /// </summary>
        /// <param name="Bytes">Bytes to send</param>
        /// <returns>Returns false if sending to specified instance results in SocketException</returns>
        public bool Transmit(byte[] Bytes)
        {
            // Count is read without m_Lock, so the wait follows whatever count is seen at the
            // moment. The timer callback, which holds m_Lock and alone sets the event, does not
            // wait.
            if (m_ScheduledData.Count > 0 && !Monitor.IsEntered(m_Lock))
            {
                m_ScheduledCommsEvent.WaitOne(10000);
            }

            bool bSent = false;
            // The field is read once so that the null test and the Send use the same client, even
            // if Disconnect clears the field in between.
            UdpClient client = m_udpClient;

            // Only a SocketException is turned into false. Any other exception from Send reaches
            // the caller.
            try
            {
                // With no client open nothing is sent and false is returned.
                if (client != null)
                {
                    // Each call sends the whole array as one datagram to the group endpoint.
                    client.Send(Bytes, Bytes.Length, m_endPoint);
                    bSent = true;
                }
                
            }
            catch (SocketException)
            {
             
            }
            return bSent;
            
        }

        #region ICommunicationDevice Members

        #region ICommunicationDevice Members
        #region ICommunicationDevice Members


        public ITimeSync TimeSync
        {
            get;
        }

        #endregion

        #endregion
        #region ICommunicationDevice Members

        public int ReferenceCount
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}

        #endregion

        #region ICommunicationDevice Members


        public int BaudRate
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public int Databits
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public Parity Parity
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public StopBits Stopbits
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public Handshake FlowControl
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public DataParityStop DataParityStop
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public System.Net.IPAddress IpAddress
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public System.Int64 MacAddress
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
}


        public bool CanSchedule()
        {
            throw new System.NotImplementedException();
        }

        public void Flush()
        {
            throw new System.NotImplementedException();
        }

        public string GetName()
        {
            throw new System.NotImplementedException();
        }

        public string GetPortType()
        {
            throw new System.NotImplementedException();
        }

        public void Reconnect()
        {
            throw new System.NotImplementedException();
        }

        public bool SendBreak(int nBreakLengthMs)
        {
            throw new System.NotImplementedException();
        }

        public void SetBreakState(bool bOn)
        {
            throw new System.NotImplementedException();
        }

        public void SetHandshaking(Handshake eHandShake)
        {
            throw new System.NotImplementedException();
        }

        public void SetPortFunction(PortFunction ePortFunction)
        {
            throw new System.NotImplementedException();
        }

        public bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false)
        {
            throw new System.NotImplementedException();
        }

        public bool SetTriggerLength(int nLengthMicroseconds)
        {
            throw new System.NotImplementedException();
        }

        public bool SetTriggerPortAssociation(string sName)
        {
            throw new System.NotImplementedException();
        }

        public bool SetTriggerType(bool bPositive)
        {
            throw new System.NotImplementedException();
        }

        public void SubscribeForIsConnected(Connected ConnectedHandler)
        {
            throw new System.NotImplementedException();
        }

        public bool SubscribeForReception(ReceiveData RXDataHandler)
        {
            throw new System.NotImplementedException();
        }

        public bool Transmit(byte[] bData, InstrumentTime TransmitTime, int nMessageID, InstrumentTime ValidityTime)
        {
            throw new System.NotImplementedException();
        }

        public void UnSubscribeForIsConnected(Connected ConnectedHandler)
        {
            throw new System.NotImplementedException();
        }

        public bool UnSubscribeForReception(ReceiveData RXDataHandler)
        {
            throw new System.NotImplementedException();
        }

        public System.Int64 TimestampOriginatorUID
        {
            get { throw new System.NotImplementedException(); }
        }

        public void SyncToTimeMessageNow()
        {
            throw new System.NotImplementedException();
        }
        #endregion

        #endregion
        #endregion



        /// <summary>
        /// Runs on the timer's thread every 1 ms once the timer has started. Holding m_Lock for the
        /// whole pass keeps Transmit from adding entries during the scan.
        /// </summary>
        private void m_TXScheduler_Elapsed(object sender, EventArgs e)
        {
            try
            {

                lock (m_Lock)
                {
                    // Send any messages needed. 
                    PCInstrumentTime pcNow = PCInstrumentTime.Now;

                    foreach (ScheduledData data in m_ScheduledData)
                    {
                        // An entry is due from 100 ticks, which is 10 microseconds, before its
                        // time. For an entry timed at T, a tick at T − 5 µs sends it. A tick at T
                        // − 0.5 ms leaves it for the next tick about 1 ms later, so an entry can
                        // go out up to one period late.
                        if (pcNow >= data.TransmissionTime - TimeSpan.FromTicks(100))
                        {
                            data.Execute();
                            // Collected here rather than removed, because removing from
                            // m_ScheduledData while enumerating it would throw.
                            RemoveList.Add(data);
                        }
                    }

                    // Remove any message which has been sent.
                    foreach (ScheduledData data in RemoveList)
                    {
                        m_ScheduledData.Remove(data);
                    }
                    // RemoveList is a field reused across ticks, so it is cleared to give the next
                    // tick an empty list.
                    RemoveList.Clear();

                    // Set on every tick, not only when something was sent, so a waiting Transmit
                    // is released about once per period.
                    m_ScheduledCommsEvent.Set();
                }
            }
            catch (Exception exc)
            {
                // An exception anywhere in the pass, including one from Execute, is logged and not
                // thrown out of the handler. The remaining entries, the removals and the Set for
                // that tick are skipped.
                WindowsEvent.Log(exc.ToString());
            }

        }
    }
}
