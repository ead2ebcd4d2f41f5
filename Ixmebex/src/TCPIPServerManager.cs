using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using Ixmebex.Helpers;

namespace Ixmebex
{
    /// <summary>
    /// Keeps one TCPIPServer per local address, keyed by that address, and passes the caller's
    /// handlers to each server.
    /// </summary>
    public class TCPIPServerManager : IDisposable
    {
        private Dictionary<IPAddress, TCPIPServer> m_Servers = new Dictionary<IPAddress, TCPIPServer>();
        private bool m_bAlsoListenOnLocalHost;
        private bool m_bAreAllServersStarted;
        private LevelledReaderWriterLockSlim m_ServersLock = new LevelledReaderWriterLockSlim(1, "m_ServersLock");

        public bool AreAllServersStarted
        {
            get { return m_bAreAllServersStarted; }
        }

        public TCPIPServerManager()
        {
        }

        public void Dispose()
        {
            Stop();
        }
        
        public List<IPEndPoint> Start(bool bAlsoListenOnLocalHost, TCPIPServer.NotifyServerClosedDelegate serverClosedHandler,
                                                                   TCPIPServer.NotifyServerAcceptedDelegate serverAcceptedHandler,
                                                                   TCPIPServer.NotifyDataReceivedDelegate dataReceivedHandler)
        {
            m_bAlsoListenOnLocalHost = bAlsoListenOnLocalHost;

            List<IPAddress> addresses = IPHelpers.GetAvailableIPAddresses(m_bAlsoListenOnLocalHost);
            
            // StartServer adds to m_Servers without locking, so every caller has to hold the write
            // lock.
            using (m_ServersLock.EnterWrite())
            {
                foreach (IPAddress addr in addresses)
                    StartServer(addr, serverClosedHandler,  serverAcceptedHandler, dataReceivedHandler);
            }

            // This pause is a margin so that accept has begun before the end points are returned.
            Thread.Sleep(50); // In release build we return too early, we return before beginaccept is actually completed

            m_bAreAllServersStarted = true;

            // Only servers whose Running flag is set are returned, so an address that failed to
            // start is left out.
            return GetServerEndPoints();
        }

        public void Stop()
        {
            // Stop does nothing unless Start has completed, so calling Dispose before Start is
            // harmless.
            if (m_bAreAllServersStarted == true)
            {
                TCPIPServer[] servers = null;

                // take a copy of the currently running servers, and then clear out the m_Servers , this will take m_ServersLock once
                using (m_ServersLock.EnterWrite())
                {
                    servers = new TCPIPServer[m_Servers.Count];
                    m_Servers.Values.CopyTo(servers, 0);
                    // Once the dictionary is cleared, OnNotifyServerClosed finds no key when each
                    // server reports closing, and it leaves the collection alone.
                    m_Servers.Clear();
                }

                // Now take a copy of each server to stop instance and call its stop on that, where this will attempt to reaquire m_ServersLock , but will fail
                // because we will be in the NotifyServerClosed callback, which also tries to reaquire m_ServersLock, but because there are no servers
                // in our m_Servers dictionary , this is just a no-op
                foreach (TCPIPServer server in servers)
                    server.Stop();

                m_bAreAllServersStarted = false;
            }
        }

       public List<IPEndPoint> GetServerEndPoints()
        {
            List<IPEndPoint> endPoints = new List<IPEndPoint>();

            using (m_ServersLock.EnterRead())
            {
                foreach (TCPIPServer server in m_Servers.Values)
                {
                    if (server.Running == true)
                        endPoints.Add(server.ListenerEndPoint);
                }
            }

            return endPoints;
        }
       
        /// <summary>
        /// Must be given the same handlers as Start, because only newly started servers receive
        /// them.
        /// </summary>
        public List<IPEndPoint> NotifyNetworkChanged(TCPIPServer.NotifyServerClosedDelegate serverClosedHandler, TCPIPServer.NotifyServerAcceptedDelegate serverAcceptedHandler, TCPIPServer.NotifyDataReceivedDelegate dataReceivedHandler)
        {
            using (m_ServersLock.EnterWrite())
            {
                List<IPAddress> addresses = IPHelpers.GetAvailableIPAddresses(m_bAlsoListenOnLocalHost);

                // First go thru the IP addresses in the network interface, to determine which ones do not have an associated server , so start them
                foreach (IPAddress addr in addresses)
                {
                    if (m_Servers.ContainsKey(addr) == false)
                        StartServer(addr, serverClosedHandler,  serverAcceptedHandler, dataReceivedHandler);
                }    

                // Next stop any server for which its associated ip address is no longer available
                List<IPAddress> removeList = new List<IPAddress>(0); 
                foreach(TCPIPServer server in m_Servers.Values)
                {
                    if (addresses.Exists(addr => addr.Equals(server.ListenerEndPoint.Address)) == false)
                    {
                        // The listener thread raises NotifyServerClosed and takes this same write
                        // lock, so it blocks until this method releases it.
                        server.Stop();
                        removeList.Add(server.ListenerEndPoint.Address);
                    }
                }
                // Removal is done after the loop, because changing the dictionary during
                // enumeration would throw.
                foreach (IPAddress ipAddr in removeList)
                    m_Servers.Remove(ipAddr);
            }
            Thread.Sleep(50); // In release build we return too early, we return before beginaccept is actually completed

            return GetServerEndPoints(); // NB: This actually takes a read lock on m_ServersLock
        }

        private bool StartServer(IPAddress address, TCPIPServer.NotifyServerClosedDelegate serverClosedHandler, TCPIPServer.NotifyServerAcceptedDelegate serverAcceptedHandler, TCPIPServer.NotifyDataReceivedDelegate dataReceivedHandler)
        {
            bool serverStarted = false;

            try
            {
                // A server whose listener thread fails never sets m_Accepting, so WaitOne below
                // would block indefinitely.
                TCPIPServer server = new TCPIPServer(address);
                server.NotifyServerClosed     += OnNotifyServerClosed;
                // Invoke throws NullReferenceException for a null handler; the catch below then
                // turns that into a false return.
                server.NotifyServerClosed     += serverClosedHandler.Invoke;
                server.NotifyServerAcceptedEvent += serverAcceptedHandler.Invoke;
                server.NotifyDataReceivedEvent += dataReceivedHandler.Invoke;

                server.Start();
                Thread.Sleep(10);  
                // On success, the server is added to the dictionary only after its listener is
                // accepting.
                server.WaitUntilAboutToAccept(); // dont add it to the collection until teh server is actually running, (otherwise, if we use this
                                                 // function from NotifyNetworkChanged , then it might get the server added to collection , but then before the
                // server can be started, some other thread might call getServerEndPoints, wheir the server isnt actually ready, and return invalid end point and thread would thrown an exception on accept

                m_Servers.Add(address, server);
                serverStarted = true;
            }
            catch (Exception)
            {
                serverStarted = false;
            }

            return serverStarted;
        }

        /// <summary>
        /// Runs on the server's listener thread when it exits, and drops that address so a later
        /// network change can start a new server.
        /// </summary>
        private void OnNotifyServerClosed(IPAddress address, String reason)
        {
            using (m_ServersLock.EnterWrite())
            {
                if (m_Servers.ContainsKey(address) == true)
                    m_Servers.Remove(address);
            }
        }
    }
}
