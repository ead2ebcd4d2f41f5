/*
 * Wraps one outgoing TCP connection to a fixed endpoint. Connect starts an asynchronous connect
 * and blocks on m_ConnectionTimeoutEvent until CallBackMethod signals it or the timeout passes;
 * IsConnected, set by the callback, decides the result. Send writes to the connection's stream.
 * Disconnect closes the connection and raises NotifyConnectionClosed, which also happens when a
 * Send fails.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ixmebex
{
   public class TCPIPClient
   {
      public delegate void NotifyConnectionClosedDelegate(IPEndPoint foreignEndPoint, string reason);
      public event NotifyConnectionClosedDelegate NotifyConnectionClosed;
      public bool IsConnected { get; set; }
      public IPEndPoint ForeignEndPoint { get; set; }

      private TcpClient m_TcpClient;

      public TCPIPClient(IPEndPoint foreignEndPoint)
      {
         IsConnected = false;
         ForeignEndPoint = foreignEndPoint;
      }

      /// <summary>
      /// Returns true at once if already connected. Otherwise each attempt makes a new TcpClient,
      /// and on failure or timeout m_TcpClient is cleared, so a late callback sees a different
      /// object and returns.
      /// </summary>
      public bool Connect(int timeOutMS)
      {
         if (IsConnected)
            return true;

         try
         {
            // The event belongs to this instance, and only the callback for the current
            // m_TcpClient sets it, so no other connect can release this wait.
            m_ConnectionTimeoutEvent.Reset();

            string host = Convert.ToString(ForeignEndPoint.Address);
            int port = ForeignEndPoint.Port;
            m_TcpClient = new TcpClient();
            m_TcpClient.NoDelay = true;

            m_TcpClient.BeginConnect(host, port, new AsyncCallback(CallBackMethod), m_TcpClient);
            // WaitOne returns false on timeout; true only means the callback ran, so IsConnected
            // is checked to tell a success from a refused connect.
            if (m_ConnectionTimeoutEvent.WaitOne(timeOutMS, false))
            {
               if (IsConnected)
                  return true;

               m_TcpClient = null;
               return false;
            }
            else
            {
               m_TcpClient = null;
               IsConnected = false;
               return false;
            }
         }
         catch (Exception)
         {
            m_TcpClient = null;
            IsConnected = false;
            return false;
         }
      }

      /// <summary>
      /// Runs when the connect attempt completes, whether it succeeded or not. Setting the event in
      /// finally wakes Connect in every case.
      /// </summary>
      private void CallBackMethod(IAsyncResult asyncresult)
      {
         // A late callback from an earlier, timed-out attempt must not touch the current one.
         if (asyncresult.AsyncState != m_TcpClient)
            return;
         try
         {
            IsConnected = false;
            // Since there are situations where BeginConnect can return but the client will be null in EndConnect
            if (m_TcpClient != null && m_TcpClient.Client != null)
            {
               m_TcpClient.EndConnect(asyncresult);
               IsConnected = true;
            }
         }
         catch (Exception)
         {
            IsConnected = false;
         }
         finally
         {
            m_ConnectionTimeoutEvent.Set();
         }
      }

      /// <summary>
      /// Raises NotifyConnectionClosed with the reason on every call, even when there was no
      /// connection. An exception while closing is swallowed and the client is still dropped.
      /// </summary>
      public void Disconnect(string reason)
      {
         IsConnected = false;
         if(m_TcpClient != null)
         {
            try
            {
               NetworkStream networkStream = m_TcpClient.GetStream();

               if (networkStream != null)
                  networkStream.Close();

               m_TcpClient.Close();
               m_TcpClient = null;
            }
            catch (Exception)
            {
               m_TcpClient = null;
            }
         }
         if (NotifyConnectionClosed != null)
            NotifyConnectionClosed(ForeignEndPoint, reason);
      }

      /// <summary>
      /// Returns false when not connected, when there is no client, or when data is null. A write
      /// failure disconnects with "Send Failed", which raises NotifyConnectionClosed.
      /// </summary>
      public bool Send(byte[] data)
      {
         bool retVal = false;

         if (IsConnected)
         {
            try
            {
               if (m_TcpClient != null)
               {
                  NetworkStream netStream = m_TcpClient.GetStream();
                  if (data != null)
                  {
                     netStream.Write(data, 0, data.Length);
                     retVal = true;
                  }
               }
            }
            catch (Exception)
            {
               Disconnect("Send Failed");
               retVal = false;
            }
         }
         return retVal;
      }

      public override string ToString()
      {
         return ForeignEndPoint.ToString();
      }

      /// <summary>
      /// Created unsignaled and reset before each attempt; only CallBackMethod sets it.
      /// </summary>
      ManualResetEvent m_ConnectionTimeoutEvent = new ManualResetEvent(false);
  }
}
