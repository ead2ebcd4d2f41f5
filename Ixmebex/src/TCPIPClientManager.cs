/*
 * Keeps at most one TCPIPClient per remote endpoint in a dictionary guarded by a reader-writer
 * lock, with keys compared by address and port. Connect creates and connects a client only when
 * none is stored and registers OnNotifyConnectionClosed on it. That way any disconnect of the
 * client, including one caused by a failed Send, removes its entry. Send and Disconnect look
 * clients up by endpoint, and Dispose disconnects them all.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Ixmebex.Helpers;

namespace Ixmebex
{
   public class TCPIPClientManager : IDisposable
   {
      private LevelledReaderWriterLockSlim m_ClientConnectionsLock = new LevelledReaderWriterLockSlim(1, "m_ClientConnectionsLock");
      private Dictionary<IPEndPoint, TCPIPClient> m_ClientConnections = new Dictionary<IPEndPoint, TCPIPClient>();
      public TCPIPClientManager()
      {
      }
      public void Dispose()
      {
         DisconnectAll("Dispose Called");
      }
      /// <summary>
      /// The write lock is held while a new client connects, so other callers wait up to timeOutMS.
      /// For an endpoint already stored, the method returns true and the given
      /// notifyConnectionClosed is not attached. A failed connect leaves nothing stored.
      /// </summary>
      public bool Connect(IPEndPoint foreignEndPoint, int timeOutMS, TCPIPClient.NotifyConnectionClosedDelegate notifyConnectionClosed)
      {
         bool retVal = false;

         TCPIPClient client = null;
         using (m_ClientConnectionsLock.EnterWrite(33000))
         {
            if (m_ClientConnections.ContainsKey(foreignEndPoint))
            {
               client = m_ClientConnections[foreignEndPoint];
               retVal = true;
            }
            else
            {
               client = new TCPIPClient(foreignEndPoint);

               client.NotifyConnectionClosed += OnNotifyConnectionClosed;
               client.NotifyConnectionClosed += new TCPIPClient.NotifyConnectionClosedDelegate(notifyConnectionClosed);

               if (client.Connect(timeOutMS))
               {
                  m_ClientConnections.Add(foreignEndPoint, client);
                  retVal = true;
               }
            }
         }
         return retVal;
      }

      public bool Disconnect(IPEndPoint foreignEndPoint)
      {
         bool retVal = false;

         TCPIPClient client = null;
         // The entry is removed under the lock but the client is disconnected outside it. The
         // client's notification then calls OnNotifyConnectionClosed, which takes the lock again
         // and finds nothing to remove.
         using (m_ClientConnectionsLock.EnterWrite(33000))
         {
            if (m_ClientConnections.ContainsKey(foreignEndPoint))
            {
               client = m_ClientConnections[foreignEndPoint];
               m_ClientConnections.Remove(foreignEndPoint);
            }
         }

         if (client != null)
         {
            client.Disconnect("Client Disconnect");
            retVal = true;
         }
         return retVal;
      }

      public bool Send(IPEndPoint foreignEndPoint, byte[] data)
      {
         bool retVal = false;

         TCPIPClient client = null;
         using (m_ClientConnectionsLock.EnterRead())
         {
            if (m_ClientConnections.ContainsKey(foreignEndPoint))
            {
               client = m_ClientConnections[foreignEndPoint];
            }
         }
         // The send runs outside the lock, so a slow write does not hold up other lookups.
         if (client != null)
         {
            retVal = client.Send(data);
         }
         return retVal;
      }

      public void DisconnectAll(string reason)
      {
         // The values are copied first because each Disconnect raises OnNotifyConnectionClosed,
         // which removes entries from the dictionary being walked.
         foreach (TCPIPClient client in new List<TCPIPClient>(m_ClientConnections.Values))
         {
            client.Disconnect(reason);
         }
         m_ClientConnections.Clear();
      }

      private void OnNotifyConnectionClosed(IPEndPoint foreignEndPoint, string reason)
      {
         using (m_ClientConnectionsLock.EnterWrite(33000))
         {
            if (m_ClientConnections.ContainsKey(foreignEndPoint))
               m_ClientConnections.Remove(foreignEndPoint);
         }
      }
   }
}
