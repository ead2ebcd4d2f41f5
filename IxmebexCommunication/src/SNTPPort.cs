using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixmebex.Helpers;
using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// An SNTP server as a time source. The port asks the server for the time at once and then
    /// every minute; from each reply it works out the offset of common time (UTC) from the PC
    /// clock, offers SNTP to the time provider as its time source and hands the offset to the
    /// time reference. Replies also go to the reception handlers.
    /// </summary>
    public class SNTPPort : CommunicationDevice
    {
        private const int PollSeconds = 60;
        private static readonly long s_NtpEpochTicks = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        private readonly string m_sNetworkAddress;
        private readonly IPEndPoint m_Server;
        private readonly ITimeProvider m_TimeProvider;
        private readonly UdpClient m_Client = new UdpClient();
        private readonly Timer m_PollTimer;

        /// <summary>The server at "address" or "address:port" (port 123 by default).</summary>
        public SNTPPort(string sNetworkAddress, ITimeProvider itp)
        {
            m_sNetworkAddress = sNetworkAddress;
            string[] parts = sNetworkAddress.Split(':');
            m_Server = new IPEndPoint(IPAddress.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 123);
            m_TimeProvider = itp;
            m_Client.Client.ReceiveTimeout = 2000;
            m_PollTimer = new Timer(Poll, null, 0, PollSeconds * 1000);
        }

        /// <summary>"NetAddress:" and the server's address.</summary>
        public override string GetName()
        {
            return EthernetHelpers.s__NetAddressPrefix + m_sNetworkAddress;
        }

        /// <summary>"SNTP".</summary>
        public override string GetPortType()
        {
            return "SNTP";
        }

        /// <summary>Stops asking and closes the socket.</summary>
        public override bool Close()
        {
            m_PollTimer.Dispose();
            m_Client.Close();
            return true;
        }

        private void Poll(object state)
        {
            // A client request: leap indicator 0, version 3, mode 3.
            byte[] request = new byte[48];
            request[0] = 0x1B;
            try
            {
                PCInstrumentTime sent = PCInstrumentTime.Now;
                m_Client.Send(request, request.Length, m_Server);
                IPEndPoint from = null;
                byte[] reply = m_Client.Receive(ref from);
                PCInstrumentTime received = PCInstrumentTime.Now;
                if (reply.Length >= 48)
                {
                    // Offset = ((server receive - client send) + (server transmit - client receive)) / 2.
                    long nOffsetTicks = ((NtpTicks(reply, 32) - sent.Ticks) + (NtpTicks(reply, 40) - received.Ticks)) / 2;
                    m_TimeProvider.SetTimeSource(ETimeSource.SNTP);
                    TimeReference.SNTPUpdate(nOffsetTicks, PollSeconds);
                }
                Deliver(reply, reply.Length, received);
            }
            catch (Exception e)
            {
                if (!(e is ObjectDisposedException))
                {
                    WindowsEvent.Log(e.Message);
                }
            }
        }

        /// <summary>An NTP timestamp (seconds since 1900 and a binary fraction) as UTC ticks.</summary>
        private static long NtpTicks(byte[] b, int i)
        {
            ulong nSeconds = (ulong)b[i] << 24 | (ulong)b[i + 1] << 16 | (ulong)b[i + 2] << 8 | b[i + 3];
            ulong nFraction = (ulong)b[i + 4] << 24 | (ulong)b[i + 5] << 16 | (ulong)b[i + 6] << 8 | b[i + 7];
            return s_NtpEpochTicks + (long)nSeconds * TimeSpan.TicksPerSecond + (long)((nFraction * TimeSpan.TicksPerSecond) >> 32);
        }
    }
}
