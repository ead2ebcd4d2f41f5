using System;
using System.Net;
using System.Net.Sockets;
using Ixmebex.Helpers;
using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// A UDP link as a UDP settings string describes it (see EthernetHelpers): one socket bound to
    /// the receive port (joined to the receive group when that mode is Multicast) that sends to the
    /// transmit address and port. What arrives goes to the reception handlers stamped with PC time.
    /// </summary>
    public class UDPPort : CommunicationDevice
    {
        private readonly UdpClient m_Client;
        private readonly IPEndPoint m_Destination;
        private readonly string m_sName;

        /// <summary>Opens the socket and starts receiving; throws when the port is in use.</summary>
        public UDPPort(UDPTransferMode eTransmitMode, string sTransmitIPAddress, int nTxPort, UDPTransferMode eReceiveMode, string sReceiveIPAddress, int nRxPort, ITimeProvider itp, string sNSHPowerPort)
        {
            m_sName = EthernetHelpers.FormatUDPSettings(eTransmitMode, sTransmitIPAddress, nTxPort, eReceiveMode, sReceiveIPAddress, nRxPort, sNSHPowerPort ?? string.Empty);
            m_Destination = new IPEndPoint(IPAddress.Parse(sTransmitIPAddress), nTxPort);
            m_Client = new UdpClient();
            m_Client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_Client.Client.Bind(new IPEndPoint(IPAddress.Any, nRxPort));
            m_Client.EnableBroadcast = eTransmitMode == UDPTransferMode.Broadcast;
            if (eReceiveMode == UDPTransferMode.Multicast)
            {
                m_Client.JoinMulticastGroup(IPAddress.Parse(sReceiveIPAddress));
            }
            SimpleThread.Start(Receive, null);
        }

        /// <summary>The settings string.</summary>
        public override string GetName()
        {
            return m_sName;
        }

        /// <summary>"UDP".</summary>
        public override string GetPortType()
        {
            return "UDP";
        }

        /// <summary>Sends the bytes as one datagram; false when the send fails.</summary>
        public override bool Transmit(byte[] Bytes)
        {
            try
            {
                return m_Client.Send(Bytes, Bytes.Length, m_Destination) == Bytes.Length;
            }
            catch (SocketException e)
            {
                WindowsEvent.Log(e.Message);
                return false;
            }
        }

        /// <summary>Closes the socket.</summary>
        public override bool Close()
        {
            m_Client.Close();
            return true;
        }

        private void Receive(object state)
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = null;
                    byte[] datagram = m_Client.Receive(ref from);
                    Deliver(datagram, datagram.Length, PCInstrumentTime.Now);
                }
            }
            catch (Exception)
            {
                // The socket was closed.
            }
        }
    }
}
