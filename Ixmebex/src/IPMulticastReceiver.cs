/*
 * Receives UDP datagrams sent to one multicast group and port and hands each one, as a byte array,
 * to ReceivedIPMulticastEvent on a dedicated background thread. Start binds a single socket on the
 * port for all local addresses, joins the group on every address from
 * IPHelpers.GetAvailableIPAddresses, then starts the thread. OnNetworkChanged later joins the
 * group on addresses that have appeared since. Both methods update the joined-address list under
 * its write lock, and Stop or Dispose ends reception by clearing m_bIsStarted and closing the
 * socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixmebex.Helpers;
using System.Collections.Generic;


namespace Ixmebex
{
   public class IPMulticastReceiver : IDisposable
   {
      public delegate void ReceivedIPMulticastDelegate(byte[] data);
      public event ReceivedIPMulticastDelegate ReceivedIPMulticastEvent;

      private int m_nMaxMulticastReceiveSize = 4096;
      private string m_MultiCastGroupDottedAddress = "230.229.228.227";

      public int MaxMulticastReceiveSize
      {
         get { return m_nMaxMulticastReceiveSize; }
         set { m_nMaxMulticastReceiveSize = value; }
      }
      public string MultiCastGroupDottedAddress
      {
         get { return m_MultiCastGroupDottedAddress; }
         set { m_MultiCastGroupDottedAddress = value; }
      }

      /// <summary>
      /// -1 means no port has been chosen, and Start() then does nothing, so the port must be set
      /// or passed to Start(int) first.
      /// </summary>
      private int m_MulticastReceivePort = -1;

      public int MulticastReceivePort
      {
         get { return m_MulticastReceivePort; }
         set { m_MulticastReceivePort = value; }
      }

      private Thread m_ReceiveThread;
      private IPAddress m_MulticastGroupIPAddr;
      private Socket m_MulticastReceiveSocket;
      /// <summary>
      /// Holds the addresses the group is already joined on, so OnNetworkChanged only joins new
      /// ones. Addresses that disappear remain in the list.
      /// </summary>
      private List<IPAddress> m_CurrentlyAvailableIPAddresses = new List<IPAddress>();
      private bool m_bMulticastOnLocalHost = true;
      private LevelledReaderWriterLockSlim m_CurrentlyAvailableIPAddressesLock = new LevelledReaderWriterLockSlim(1, "m_CurrentlyAvailableIPAddressesLock");

      private bool m_bIsStarted;
      public bool IsStarted
      {
         get { return m_bIsStarted; }
         set { m_bIsStarted = value; }
      }

      public bool MulticastOnLocalHost
      {
         get { return m_bMulticastOnLocalHost; }
         set { m_bMulticastOnLocalHost = value; }
      }

      public IPMulticastReceiver()
      {
      }

      public void Dispose()
      {
         // Closing the socket leaves the groups and ends the receive thread.
         if (m_MulticastReceiveSocket != null)
            Stop();
      }

      public void Start(int nPortToUse)
      {
         m_MulticastReceivePort = nPortToUse;
         Start();
      }

      /// <summary>
      /// The group address is parsed here, so a change to MultiCastGroupDottedAddress takes effect
      /// at the next Start. An invalid address makes Parse throw before any socket is created.
      /// </summary>
      public void Start()
      {
         if (m_MulticastReceivePort < 0)
            return;

         m_MulticastGroupIPAddr = System.Net.IPAddress.Parse(m_MultiCastGroupDottedAddress);

         m_MulticastReceiveSocket = new Socket(AddressFamily.InterNetwork,SocketType.Dgram, ProtocolType.Udp);
         // ReuseAddress lets other sockets bind the same port as well.
         m_MulticastReceiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

         // Binding to IPAddress.Any lets datagrams arriving on any joined interface reach this one
         // socket.
         IPEndPoint rcvEndPoint = new IPEndPoint(IPAddress.Any, m_MulticastReceivePort);
         m_MulticastReceiveSocket.Bind(rcvEndPoint);

         using (m_CurrentlyAvailableIPAddressesLock.EnterWrite(33000))
         {
            try
            {
               // A failure to join on one address is logged and the joins go on with the
               // addresses after it.
               m_CurrentlyAvailableIPAddresses = IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost);

               // Prepare subscription to the multicast
               foreach (IPAddress ipAddr in m_CurrentlyAvailableIPAddresses)
               {
                  try
                  {
                     MulticastOption mcastOption = new MulticastOption(m_MulticastGroupIPAddr, ipAddr);
                     m_MulticastReceiveSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, mcastOption);
                  }
                  catch (Exception excpt)
                  {
                     WindowsEvent.Log(excpt);
                  }
               }
            }
            catch (Exception excpt)
            {
               WindowsEvent.Log(excpt);
            }
         }

         m_ReceiveThread = new Thread(ReceiveThread);
         // A background thread does not keep the process alive. The flag is set before Start so
         // the loop's first check passes.
         m_ReceiveThread.IsBackground = true;
         m_ReceiveThread.Priority = ThreadPriority.Highest;
         m_bIsStarted = true;
         m_ReceiveThread.Start();
      }
		/// <summary>
		/// Needs the socket created by Start; Dispose checks for it first. Closing makes the
		/// blocked Receive throw, and the thread logs that in its outer catch and then ends.
		/// </summary>
		public void Stop()
		{
         m_bIsStarted = false;
         m_MulticastReceiveSocket.Close();
      }

      /// <summary>
      /// Call after the network configuration changes. An address is recorded only when its join
      /// succeeds.
      /// </summary>
      public void OnNetworkChanged()
      {
         using (m_CurrentlyAvailableIPAddressesLock.EnterWrite(33000))
         {
            try
            {
               foreach (IPAddress ipAddr in IPHelpers.GetAvailableIPAddresses(MulticastOnLocalHost))
               {
                  if (!m_CurrentlyAvailableIPAddresses.Exists(addr => addr.Equals(ipAddr)))
                  {
                     // A failed join is logged and tried again on the next change; the other
                     // addresses are still joined.
                     try
                     {
                        // Prepare subscription to the multicast
                        MulticastOption mcastOption = new MulticastOption(m_MulticastGroupIPAddr, ipAddr);
                        m_MulticastReceiveSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, mcastOption);
                        m_CurrentlyAvailableIPAddresses.Add(ipAddr);
                     }
                     catch (Exception excpt)
                     {
                        WindowsEvent.Log(excpt);
                     }
                  }
               }
            }
            catch (Exception excpt)
            {
               WindowsEvent.Log(excpt);
            }
         }
      }

      /// <summary>
      /// Any exception other than MessageSize ends the loop, including one thrown by an event
      /// handler; it is logged and the socket is closed. Handlers run on this thread, so a slow
      /// handler delays the next Receive.
      /// </summary>
      private void ReceiveThread()
      {
         try
         {
            while (m_bIsStarted)
            {
               // A new buffer each time, because handlers receive the array itself. It is cut to
               // the datagram length; a datagram longer than the maximum, which Windows reports as
               // MessageSize, is dropped and receiving goes on.
               byte[] data = new byte[m_nMaxMulticastReceiveSize];
               try
               {
                  // Receive returns the datagram length, for example 100 for a 100-byte datagram,
                  // and the array is cut to that size.
                  Array.Resize(ref data, m_MulticastReceiveSocket.Receive(data));
               }
               catch (SocketException excpt) when (excpt.SocketErrorCode == SocketError.MessageSize)
               {
                  continue;
               }

               if (ReceivedIPMulticastEvent != null)
               {
                  ReceivedIPMulticastEvent(data);
               }
            }
         }
         catch (System.Exception exception)
         {
            WindowsEvent.Log(exception);
         }
         finally
         {
            m_MulticastReceiveSocket.Close();
         }
      }
   }
}
