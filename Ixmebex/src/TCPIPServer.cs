/*
 * Runs a TCP listener on one local address with an OS-chosen port, accepting connections on a
 * background thread and reading each one in ClientConnectionThread. The listener thread starts the
 * listener, sets Running and ListenerEndPoint, and signals m_Accepting before each accept so that
 * WaitUntilAboutToAccept can return. Each connection stays in m_ActiveClients under
 * m_ActiveClientsLock until its read loop ends. Stop closes the listener and every tracked
 * connection, which makes the blocked accept and reads fail so their loops end. Accepted
 * endpoints, received bytes and the listener's exit reason are reported through the three events.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using Ixmebex.Helpers;



namespace Ixmebex
{
    public class TCPIPServer
    {
        public delegate void NotifyDataReceivedDelegate(IPEndPoint ep, byte[] dataBuffer);
        public delegate void NotifyServerAcceptedDelegate(IPEndPoint ep);
        public delegate void NotifyServerClosedDelegate(IPAddress address, String reason);

        public event NotifyServerAcceptedDelegate NotifyServerAcceptedEvent;
        public event NotifyDataReceivedDelegate NotifyDataReceivedEvent;
        public event NotifyServerClosedDelegate NotifyServerClosed;

        private TcpListener m_TcpServer = null;
        private Thread m_ServerThread = null;
        private IPAddress m_ServerAddress = null;

        private Dictionary<IPEndPoint, TcpClient> m_ActiveClients = new Dictionary<IPEndPoint, TcpClient>();
        /// <summary>
        /// It is set before every accept. As an AutoResetEvent it wakes one waiter and resets, so a
        /// later wait must wait for the loop to reach another accept.
        /// </summary>
        private AutoResetEvent m_Accepting = new AutoResetEvent(false);
        private LevelledReaderWriterLockSlim m_ActiveClientsLock = new LevelledReaderWriterLockSlim(1, "m_ActiveClientsLock");
        public IPEndPoint ListenerEndPoint { get; set; }
        /// <summary>
        /// Set true by the listener thread only after TcpListener.Start succeeds, and cleared by
        /// Stop; the accept loop runs while it is true.
        /// </summary>
        public bool Running { get; set; }

        public TCPIPServer(IPAddress address)
        {
            m_ServerAddress = address;
            m_TcpServer = new TcpListener(address, 0); // specify the address and the OS will supply a free port
        }

        public void Start()
        {
            m_ServerThread = new Thread(new ParameterizedThreadStart(ServerListenerThread));
            m_ServerThread.Name = "Server : " + m_ServerAddress.ToString();
            m_ServerThread.IsBackground = true;
            m_ServerThread.Start();
        }


        public void Stop()
        {
            // Cleared first so that when the pending accept fails or returns, the listener loop
            // sees false and exits.
            Running = false;

            try 
            {
                // Stopping the listener makes a blocked AcceptTcpClient throw. The listener
                // thread's catch then calls Stop again, so this method can run twice for one
                // shutdown.
                m_TcpServer.Stop();
            }
            catch (Exception)
            {}


            using (m_ActiveClientsLock.EnterWrite())
            {
                foreach(TcpClient tc in m_ActiveClients.Values)
                {
                    try
                    {
                        // Closing the stream makes that connection's blocked Read throw, which
                        // ends its loop; its later Remove finds the entry already cleared and does
                        // nothing.
                        tc.GetStream().Close();
                        tc.Close();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("TCPIPServer: Stop m_ActiveClients" + e.ToString());
                    }
                }
                m_ActiveClients.Clear();
            }
        }

        public void WaitUntilAboutToAccept()
        {
            // Returns only once the listener is started and the loop is about to accept, because
            // the event is set nowhere else.
            m_Accepting.WaitOne();
        }

        private void ServerListenerThread(object data)
        {
            Console.WriteLine("TCPIPServer: ServerListenerThread START");

            String sExitReason = String.Empty;
            
            try
            {
                m_TcpServer.Start();
                Running = true; // we have to wait till we have a server before telling the world 
                                // that its availble, otherwise its possible for this.IsStarted
                                // to be set true before its actually started listening
                ListenerEndPoint = m_TcpServer.LocalEndpoint as IPEndPoint; // Need this because we just told the OS to pick a free port
            }
            catch (Exception )
            {
                // With Running false the accept loop is skipped and NotifyServerClosed reports
                // this reason.
                Running = false;
                sExitReason = "TcpListener failed to Start : Is Network Connection broken?";
                
            }

            while (Running == true)
            {
                TcpClient client = null;
                try
                {
                    Console.WriteLine("TCPIPServer: ServerListenerThread About to  AcceptTcpClient on : " + ListenerEndPoint.ToString());
                    m_Accepting.Set(); // Tells Start() that its now ready to accept
                    client = m_TcpServer.AcceptTcpClient();
                    
                    // If Stop cleared Running while this accept was completing, the loop exits
                    // instead of serving the connection.
                    if (Running == false)
                        break; 
                }
                catch (InvalidOperationException e)
                {
                    // Any failure of the accept ends the listener: Stop closes the open
                    // connections, and the exception text becomes the reason passed to
                    // NotifyServerClosed.
                    Stop();
                    sExitReason = e.ToString();
                    break;
                }
                catch (SocketException e)
                {
                    Stop();
                    sExitReason = e.ToString();
                    break;
                }
                catch (Exception e)
                {
                    Stop();
                    sExitReason = e.ToString();
                    break; // OK have to exit the thread
                }

                if (Running == true && client != null)
                    SimpleThread.Start(new ParameterizedThreadStart(ClientConnectionThread), client);
            }

            // Raised on the listener thread on every exit path, with no reason text when the loop
            // ended because Running was false.
            if (NotifyServerClosed != null)
                NotifyServerClosed(m_ServerAddress, sExitReason);

            Console.WriteLine("TCPIPServer: ServerListenerThread EXIT ");
        }

        private void ClientConnectionThread(object stateInfo)
        {
            try
            {
                TcpClient client = stateInfo as TcpClient;
                IPEndPoint ep = client.Client.RemoteEndPoint as IPEndPoint;
                // The remote endpoint is the key, and Dictionary.Add throws ArgumentException if
                // it is already present; the outer catch handles that.
                using (m_ActiveClientsLock.EnterWrite())
                {
                    m_ActiveClients.Add(ep,client);
                }
                Console.WriteLine("TCPIPServer: ClientConnectionThread " + ep.ToString());
                if (NotifyServerAcceptedEvent != null)
                    NotifyServerAcceptedEvent(ep);

                NetworkStream stream = client.GetStream();
                bool bStreamIsValid = true;
                while (bStreamIsValid == true )
                {
                    try
                    {
                        // A new array for each read means the one handed to
                        // NotifyDataReceivedEvent is not overwritten by the next read.
                        byte[] Buffer = new Byte[32768];
                        // Reads at most 4096 bytes into a 32768-byte buffer. The buffer is cut to
                        // the bytes read before it is passed on.
                        int nRead = stream.Read(Buffer, 0, 4096);
                        if (nRead > 0)
                        {
                            Array.Resize(ref Buffer, nRead);
                            if (NotifyDataReceivedEvent != null)
                                NotifyDataReceivedEvent(ep, Buffer);
                        }
                        else
                        {
                            // Read returns 0 when the remote side has closed the connection.
                            bStreamIsValid = false;
                        }
                    }
                    catch (System.Security.SecurityException e)
                    {
                        // Each of these handlers ends only this connection's loop; the entry is
                        // then removed and the client closed below.
                        Console.WriteLine("TCPIPServer: ClientConnectionThread " + e.ToString());
                        bStreamIsValid = false;
                    }
                    catch (System.Runtime.Serialization.SerializationException e)
                    {
                        Console.WriteLine("TCPIPServer: ClientConnectionThread " + e.ToString());
                        bStreamIsValid = false;
                    }
                    catch (System.ObjectDisposedException e)
                    {
                        Console.WriteLine("TCPIPServer: ClientConnectionThread " + e.ToString());
                        bStreamIsValid = false;
                    }
                    catch (System.IO.IOException e)
                    {
                        Console.WriteLine("TCPIPServer: ClientConnectionThread " + e.ToString());
                        bStreamIsValid = false;
                    }
                    catch (Exception e)
                    {
                        // This also catches exceptions thrown by a NotifyDataReceivedEvent
                        // handler, so a failing handler ends the connection.
                        Console.WriteLine("TCPIPServer: ClientConnectionThread " + e.ToString());
                        bStreamIsValid = false;
                    }
                }

                // The entry is removed and the connection closed on every normal exit from the
                // loop, so m_ActiveClients holds only live connections.
                using (m_ActiveClientsLock.EnterWrite())
                {
                    m_ActiveClients.Remove(ep);
                }
                client.Close();
            }
            catch(Exception e)
            {
				// Failures outside the read loop arrive here, such as a duplicate key in Add, an
				// exception from a NotifyServerAcceptedEvent handler, or GetStream on a closed
				// client.
				WindowsEvent.Log(e);
            }
           }
    }
}
