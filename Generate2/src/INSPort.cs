/*
 * Runs a TCP server that accepts clients on one address and port, keeps them in a list, and sends
 * byte buffers to every connected client. The constructor starts one listener thread and blocks
 * until that thread signals it is about to accept. Each accepted client gets an asynchronous read
 * chain that keeps draining its incoming data into a shared buffer. Writes go through
 * WriteToAllClientConnections, which drops any client whose send throws. m_ClientConnections is
 * shared between the listener thread and callers and is locked on each access.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace Generate2
{
    public class INSPort
    {
        private AsyncCallback m_AsyncReadCallback;
        /// <summary>
        /// One receive buffer is shared by every client's read chain; its contents are not examined
        /// anywhere in this class.
        /// </summary>
        private byte[] m_ReceiveBuffer = new byte[8192];

        /// <summary>
        /// Holds one entry per listener thread; the constructor waits on each entry's Accepting
        /// event.
        /// </summary>
        private List<AdaptorThreadInfo> m_AdaptorThreadInfo = new List<AdaptorThreadInfo>();
        private List<TcpClient> m_ClientConnections = new List<TcpClient>();

        public INSPort(IPAddress addr, ushort port)
        {
            lock (m_AdaptorThreadInfo)
            {
                AddNetworkAdaptor(addr, port);
            }

            foreach (AdaptorThreadInfo adaptorInfo in m_AdaptorThreadInfo)
            {
                // The wait returns once the thread has called Set before its first
                // AcceptTcpClient, which also happens when Start failed, because the loop body
                // still runs once.
                adaptorInfo.Accepting.WaitOne();
            }
        }

        private void AddNetworkAdaptor(IPAddress address, ushort port)
        {
            AdaptorThreadInfo info = new AdaptorThreadInfo();
            info.TCPEndpoint = new IPEndPoint(address, port);
            info.TcpServer = new TcpListener(address, port);
            // Running is cleared only by the thread itself, when accepting throws.
            info.Running = true;
            info.Accepting = new AutoResetEvent(false);

            Thread thrd = new Thread(NetworkAdaptorThread);
            thrd.Name = "Adaptor " + address.ToString();
            // A background thread, so a listener blocked in AcceptTcpClient does not keep the
            // process alive.
            thrd.IsBackground = true;
            m_AdaptorThreadInfo.Add(info);
            thrd.Start(info);
        }

        private void RemoveNetworkAdaptor(IPAddress address)
        {
            // Removes every entry whose endpoint address equals address, compared by value.
            m_AdaptorThreadInfo.RemoveAll(si => si.TCPEndpoint.Address.Equals(address));
        }

        private void NetworkAdaptorThread(object data)
        {
            AdaptorThreadInfo info = data as AdaptorThreadInfo;
            if (info == null)
            {
                return;
            }

            try
            {
                // A failed Start is swallowed; the following AcceptTcpClient then throws
                // InvalidOperationException, which ends the loop below.
                info.TcpServer.Start();
            }
            catch (Exception)
            {
            }
            while (info.Running)
            {
                TcpClient client = null;
                try
                {
                    info.Accepting.Set();
                    client = info.TcpServer.AcceptTcpClient();
                    // Each accepted client starts its own read chain through OnCompleteRead,
                    // passing its stream as the async state that the callback casts back.
                    m_AsyncReadCallback = new AsyncCallback(OnCompleteRead);
                    client.GetStream().BeginRead(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length, m_AsyncReadCallback, client.GetStream());
                }
                catch (InvalidOperationException)
                {
                    info.Running = false;
                    TryStopAdaptorThread(info);
                }
                catch (SocketException)
                {
                    info.Running = false;
                    TryStopAdaptorThread(info);
                }
                catch (Exception)
                {
                    info.Running = false;
                    TryStopAdaptorThread(info);
                }
                // client stays null when accepting threw, so a failed accept adds nothing and
                // Running is already false.
                if (client != null)
                {
                    lock (m_ClientConnections)
                    {
                        m_ClientConnections.Add(client);
                    }
                }
            }
        }

        private void OnCompleteRead(IAsyncResult asyncResult)
        {
            try
            {
                // lock(this) serialises the completion callbacks of all clients, which share the
                // buffer and the callback field.
                lock (this)
                {
                    NetworkStream stream = (NetworkStream)asyncResult.AsyncState;
                    // The read loop continues until the client ends its stream (EndRead returns 0),
                    // CanRead is false or a read throws; a closed client ends it silently.
                    if (stream != null && stream.EndRead(asyncResult) > 0 && stream.CanRead)
                    {
                        stream.BeginRead(m_ReceiveBuffer, 0, m_ReceiveBuffer.Length, m_AsyncReadCallback, asyncResult.AsyncState);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void RemoveClientConnection(IPAddress addr, ushort port)
        {
            lock (m_ClientConnections)
            {
                foreach (TcpClient client in m_ClientConnections)
                {
                    // Every accepted client shares the listener's local endpoint, so the client is
                    // told apart by its remote one.
                    if ((new System.Net.IPEndPoint(addr, port)).Equals(client.Client.RemoteEndPoint))
                    {
                        client.GetStream().Close();
                        client.Close();
                        // Returning right after Remove matters: continuing the foreach over the
                        // changed list would throw InvalidOperationException.
                        m_ClientConnections.Remove(client);
                        return;
                    }
                }
            }
        }

        public void WriteToAllClientConnections(byte[] buffer)
        {
            lock (m_ClientConnections)
            {
                // A copy is walked so that a failed client can be removed while the rest still get
                // the buffer.
                foreach (TcpClient client in m_ClientConnections.ToArray())
                {
                    bool removeClientConn = false;

                    try
                    {
                        // Socket.Send blocks while the list lock is held, so a slow client delays
                        // other writers and the listener thread adding new clients.
                        client.Client.Send(buffer);
                    }
                    catch (System.Security.SecurityException)
                    {
                        removeClientConn = true;
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {
                        removeClientConn = true;
                    }
                    catch (System.ObjectDisposedException)
                    {
                        removeClientConn = true;
                    }
                    catch (System.IO.IOException)
                    {
                        removeClientConn = true;
                    }
                    catch (Exception)
                    {
                        removeClientConn = true;
                    }
                    if (removeClientConn)
                    {
                        // Every exception type leads to the same removal; the separate catch
                        // clauses all behave alike.
                        client.Close();
                        m_ClientConnections.Remove(client);
                    }
                }
            }
        }

        /// <summary>
        /// Stopping the listener makes a pending AcceptTcpClient fail; errors from Stop are ignored
        /// because the thread is already ending.
        /// </summary>
        private void TryStopAdaptorThread(AdaptorThreadInfo ati)
        {
            try
            {
                ati.TcpServer.Stop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// State shared between the constructor and one listener thread.
        /// </summary>
        private class AdaptorThreadInfo
        {
            public IPEndPoint TCPEndpoint
            {
                get;
                set;
            }

            public TcpListener TcpServer
            {
                get;
                set;
            }

            public bool Running
            {
                get;
                set;
            }

            public AutoResetEvent Accepting
            {
                get;
                set;
            }
        }
    }
}
