/*
 * Sends the same datagram to a multicast group over UDP from one socket per local address, once
 * for each port in an inclusive range. Start parses the group address and creates a socket for
 * each address returned by IPHelpers.GetAvailableIPAddresses. Send then writes through every
 * socket, or only through those for one address. OnNetworkChanged brings the socket list in line
 * with a fresh address list, and Dispose closes and clears it. m_MulticastSendSocketList is shared
 * by these methods under m_MulticastSendSocketListLock: the read lock for sending, the write lock
 * for changes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Ixmebex.Helpers;
using System.Collections.Generic;


namespace Ixmebex
{
    public class IPMulticastSender : IDisposable
    {
        /// <summary>
        /// Parsed only in Start, so a value set later through MultiCastGroupDottedAddress takes
        /// effect at the next Start.
        /// </summary>
        private string m_MultiCastGroupDottedAddress = "230.229.228.227";
        /// <summary>
        /// Both ends are inclusive, so the defaults 6000 to 6010 give 11 ports per Send.
        /// </summary>
        private int m_MulticastSendPortStart = 6000;
        private int m_MulticastSendPortEnd = 6010;
        /// <summary>
        /// Read only when AddSendSocket creates a socket, so a change reaches only sockets created
        /// afterwards; a TTL of 1 keeps datagrams on the local subnet.
        /// </summary>
        private int m_MulticastSendTTL = 1;
        private System.Text.ASCIIEncoding m_TextEncoder = new ASCIIEncoding();
        
        private IPAddress m_MulticastGroupIPAddr;
        
        private System.Collections.Generic.List<SocketInfo> m_MulticastSendSocketList = new System.Collections.Generic.List<SocketInfo>();
        private bool m_bMulticastOnLocalHost = true;
        private bool m_bIsStarted;
        private LevelledReaderWriterLockSlim m_MulticastSendSocketListLock = new LevelledReaderWriterLockSlim(1, "m_MulticastSendSocketListLock");
  
        private class SocketInfo
        {
            public Socket Socket { get; set; }
            public IPAddress IPAddress { get; set; }

            public SocketInfo(Socket sock, IPAddress ipAddr)
            {
                Socket = sock;
                IPAddress = ipAddr;
            }
        }

        public string MultiCastGroupDottedAddress
        {
            get { return this.m_MultiCastGroupDottedAddress; }
            set { this.m_MultiCastGroupDottedAddress = value; }
        }

        public int MulticastTTL
        {
            get { return this.m_MulticastSendTTL; }
            set { this.m_MulticastSendTTL = value; }
        }
        public int MulticastSendPortStart
        {
            get { return this.m_MulticastSendPortStart; }
            set { this.m_MulticastSendPortStart = value; }
        }

        public int MulticastSendPortEnd
        {
            get { return this.m_MulticastSendPortEnd; }
            set { this.m_MulticastSendPortEnd = value; }
        }

        public bool IsStarted { 
            get { return this.m_bIsStarted; }
            set { this.m_bIsStarted = value; }
        }
      
        public bool MulticastOnLocalHost { 
            get { return this.m_bMulticastOnLocalHost; }
            set { this.m_bMulticastOnLocalHost = value; }
        }

        public IPMulticastSender()
        {
        }

        public void Dispose()
        {
            // Taking the write lock waits for any Send holding the read lock, so no socket is
            // closed in the middle of a send loop.
            using (m_MulticastSendSocketListLock.EnterWrite())
            {
                foreach (SocketInfo si in m_MulticastSendSocketList)
                    si.Socket.Close();
                m_MulticastSendSocketList.Clear();
            }
        }

        public void Start()
        {
            m_MulticastGroupIPAddr = IPAddress.Parse(m_MultiCastGroupDottedAddress);

            // One socket is created per address in this list, so the list decides which interfaces
            // carry the traffic.
            List<IPAddress> ipAddrs = IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost);
            foreach(IPAddress ipAddr in ipAddrs)
                AddSendSocket(ipAddr);

            // Set only after every socket exists; an exception from Parse or socket creation
            // leaves Send a no-op.
            m_bIsStarted = true;
        }
  

        public void Stop()
        {
            
        }

        /// <summary>
        /// Sends once per port per socket: with ports 6000 to 6010 and two addresses that is 11 × 2
        /// = 22 datagrams. The catch sits outside both loops, so the first failing SendTo skips
        /// every remaining send in this call.
        /// </summary>
        public void Send(byte[] data)
        {
            if (m_bIsStarted == false)
                return;

            try
            {
                 using(m_MulticastSendSocketListLock.EnterRead())
                 {
                     for (int port = m_MulticastSendPortStart; port <= m_MulticastSendPortEnd; port++)
                     {
                         IPEndPoint ep = new IPEndPoint(m_MulticastGroupIPAddr, port);
                         foreach (SocketInfo sockInfo in m_MulticastSendSocketList)
                             sockInfo.Socket.SendTo(data, ep);
                     }
                 }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Uses the same port loop as Send(byte[]), but only sockets whose address equals addr
        /// send; if none match, nothing is sent and no error is raised.
        /// </summary>
        public void Send(IPAddress addr, byte[] data)
        {
            if (m_bIsStarted == false)
                return;

            try
            {
                 using(m_MulticastSendSocketListLock.EnterRead())
                 {
                     for (int port = m_MulticastSendPortStart; port <= m_MulticastSendPortEnd; port++)
                     {
                         IPEndPoint ep = new IPEndPoint(m_MulticastGroupIPAddr, port);
                         foreach (SocketInfo sockInfo in m_MulticastSendSocketList)
                         {
                             if(sockInfo.IPAddress.Equals(addr))
                                sockInfo.Socket.SendTo(data, ep);
                         }
                     }
                 }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Holding the write lock means Send never sees a half-updated list. Sockets added in the
        /// first loop are for addresses in ipAddrs, so the second loop does not remove them.
        /// </summary>
        public void OnNetworkChanged() 
        {
            using (m_MulticastSendSocketListLock.EnterWrite())
            {
                List<IPAddress> ipAddrs = IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost);

                // First go thru' the ip addresses from the network, and if we dont have sockets associated with such ipAddress, create one
                foreach(IPAddress ipAddr in ipAddrs)
                    if(m_MulticastSendSocketList.Exists(si => si.IPAddress.Equals(ipAddr)) == false)
                            AddSendSocket(ipAddr);

                // Next close down any sockets whose ip address is no longer available
                List<IPAddress> removeList = new List<IPAddress>(0);
                // Removals are collected and applied after this loop because changing a List while
                // a foreach enumerates it throws InvalidOperationException.
                foreach(SocketInfo si in m_MulticastSendSocketList)
                {
                    if(ipAddrs.Exists(ip => ip.Equals(si.IPAddress)) == false)
                    {
                        si.Socket.Close();
                        removeList.Add(si.IPAddress);
                    }
                }

                foreach(IPAddress ipAddr in removeList)
                    RemoveSendSocket(ipAddr);

            }
        }

        /// <summary>
        /// The MulticastInterface option takes the IPv4 address bytes and sends outgoing multicast
        /// through that interface.
        /// </summary>
        private void AddSendSocket(IPAddress ipAddr)
        {
            Socket sendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            sendSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, ipAddr.GetAddressBytes());
            sendSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, m_MulticastSendTTL);
            m_MulticastSendSocketList.Add(new SocketInfo(sendSocket, ipAddr));
        }

        private void RemoveSendSocket(IPAddress ipAddr)
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited, and it
            // removes every entry with a matching address, not only the first.
            for (int i = m_MulticastSendSocketList.Count - 1; i >= 0; i--)
            {
                if (m_MulticastSendSocketList[i].IPAddress.Equals(ipAddr))
                {
                    m_MulticastSendSocketList[i].Socket.Dispose();
                    m_MulticastSendSocketList.RemoveAt(i);
                }
            }
        }
    }
}
