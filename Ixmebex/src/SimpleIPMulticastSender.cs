/*
 * Sends datagrams to one multicast group over a range of ports, with one UDP socket per local
 * address so each send leaves through the chosen interface. AddNetworkAdapter and
 * RemoveNetworkAdapter change the socket list under a write lock, the Send overloads read it under
 * a read lock, and Dispose closes every socket. Initialize must run before any Send; until then
 * Send returns without sending.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using Ixmebex.Helpers;

namespace Ixmebex
{
	public class SimpleIPMulticastSender : IDisposable
	{
	   private string m_MultiCastGroupDottedAddress = "230.229.228.227";

	   public string MultiCastGroupDottedAddress
	   {
	      get { return m_MultiCastGroupDottedAddress; }
	      set { m_MultiCastGroupDottedAddress = value; }
	   }

	   /// <summary>
	   /// The range includes the start and excludes the end: 6000 to 6010 covers ten ports, 6000
	   /// through 6009.
	   /// </summary>
	   private int m_MulticastSendPortStart = 6000;
	   private int m_MulticastSendPortEnd = 6010;
      private IPAddress m_MulticastGroupIPAddr;
      /// <summary>
      /// A TTL of 1 keeps the datagrams on the local subnet.
      /// </summary>
      private int m_MulticastSendTTL = 1;
      /// <summary>
      /// Grows by one per port on each call to Send(IPAddress), whether or not any socket matched.
      /// </summary>
      int m_nCount = 0;
      ASCIIEncoding m_TextEncoder = new ASCIIEncoding();

      private List<SocketInfo> m_MulticastSendSocketList = new List<SocketInfo>();

      private bool m_bMulticastOnLocalHost = true;
      private LevelledReaderWriterLockSlim m_SimpleMulticastSendSocketListLock = new LevelledReaderWriterLockSlim(1, "m_SimpleMulticastSendSocketListLock");

		public int MulticastTTL
      {
         get { return m_MulticastSendTTL; }
         set { m_MulticastSendTTL = value; }
      }

		public int MulticastSendPortStart
      {
         get { return m_MulticastSendPortStart; }
         set { m_MulticastSendPortStart = value; }
      }

		public int MulticastSendPortEnd
      {
         get { return m_MulticastSendPortEnd; }
         set { m_MulticastSendPortEnd = value; }
      }

		public bool MulticastOnLocalHost
		{
         get { return m_bMulticastOnLocalHost; }
         set { m_bMulticastOnLocalHost = value; }
      }
      private bool m_bIsInitialized;

      public SimpleIPMulticastSender()
		{
      }

      public void Dispose()
      {
         using (m_SimpleMulticastSendSocketListLock.EnterWrite(33000))
         {
            foreach (SocketInfo curInfo in m_MulticastSendSocketList)
               curInfo.Socket.Close();
            m_MulticastSendSocketList.Clear();
         }
      }

      /// <summary>
      /// Creates a socket that sends its multicast out through ipAddr, using the TTL in effect at
      /// this moment. A later change to MulticastTTL therefore only affects sockets added after it.
      /// Adding the same address twice gives two sockets and duplicate sends.
      /// </summary>
      public void AddNetworkAdapter(IPAddress ipAddr)
      {
         Socket multiCastSendSocket;
         multiCastSendSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
         multiCastSendSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, ipAddr.GetAddressBytes());
         multiCastSendSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, m_MulticastSendTTL);   // Set the number of Hops  

         using (m_SimpleMulticastSendSocketListLock.EnterWrite(33000))
         {
            m_MulticastSendSocketList.Add(new SocketInfo(multiCastSendSocket, ipAddr));
         }
      }

      public void RemoveNetworkAdapter(IPAddress ipAddr)
      {
         using (m_SimpleMulticastSendSocketListLock.EnterWrite(33000))
         {
            // Walks backwards so RemoveAt does not shift entries still to be checked; every socket
            // for the address is disposed.
            for (int i = m_MulticastSendSocketList.Count-1; i >= 0; i--)
            {
               if(m_MulticastSendSocketList[i].IPAddress.Equals(ipAddr))
               {
                  m_MulticastSendSocketList[i].Socket.Dispose();
                  m_MulticastSendSocketList.RemoveAt(i);
               }
            }
         }
      }

      /// <summary>
      /// The group address is parsed once here, so changing MultiCastGroupDottedAddress afterwards
      /// needs another Initialize.
      /// </summary>
      public void Initialize()
      {
         m_MulticastGroupIPAddr = System.Net.IPAddress.Parse(m_MultiCastGroupDottedAddress);

         m_bIsInitialized = true;
      }

      /// <summary>
      /// Sends a text probe from each socket registered for addr to every port in the range. An
      /// exception is printed to the console and stops the remaining sends of that call.
      /// </summary>
      public void Send(IPAddress addr)
      {
         if(!m_bIsInitialized)
            return;

         try
         {
            using (m_SimpleMulticastSendSocketListLock.EnterRead())
            {

               for (int port = m_MulticastSendPortStart; port < m_MulticastSendPortEnd; port++)
               {
                  // Set the Receive port number
                  IPEndPoint endPoint = new IPEndPoint(m_MulticastGroupIPAddr, port);

                  foreach (SocketInfo curInfo in m_MulticastSendSocketList)
                  {
                     if (curInfo.IPAddress.Equals(addr))
                     {
                        // Send the data to the multicast group
                        byte[] data = m_TextEncoder.GetBytes("<" + curInfo.IPAddress.ToString() + ">  Port=" + port.ToString() + " Count=" + m_nCount.ToString());
                        curInfo.Socket.SendTo(data, endPoint);
                     }
                  }
                  m_nCount++;
               }
            }
         }
         catch (System.Exception exception)
         {
            Console.WriteLine(exception.Message);
         }
	   }
      /// <summary>
      /// Uses the same port loop as Send(IPAddress) but sends the caller's bytes unchanged to each
      /// port.
      /// </summary>
      public void Send(IPAddress addr, byte[] data)
      {
         if (!m_bIsInitialized)
            return;

         try
         {
            using (m_SimpleMulticastSendSocketListLock.EnterRead())
            {
               for (int port = m_MulticastSendPortStart; port < m_MulticastSendPortEnd; port++)
               {
                  // Set the Receive port number
                  IPEndPoint endPoint = new IPEndPoint(m_MulticastGroupIPAddr, port);

                  foreach (SocketInfo curInfo in m_MulticastSendSocketList)
                  {
                     if (curInfo.IPAddress.Equals(addr))
                     {
                        curInfo.Socket.SendTo(data, endPoint);
                     }
                  }
               }
            }
         }
         catch (System.Exception exception)
         {
            Console.WriteLine(exception.Message);
         }
      }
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
   }
}
