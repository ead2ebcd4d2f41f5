/*
 * Wraps a received DataPacket with the UID of its originating device and the PC time it arrived.
 * The UID and the time are optional and stay null when omitted. All three values are set only in
 * the constructor and exposed through read-only properties, and the class is marked serializable.
 */
using System;
using Ixmebex.Helpers;
using Ixmebex.UID;

namespace Ixmebex.Communication
{
    /// <summary>
    /// The base class used to pass data up to the Common Control through an event
    /// </summary>

    [Serializable]
    public class ReceivedDataEventArgs : EventArgs
    {
        private DataPacket m_DataPacket;
        private DeviceUID  m_OriginatorUID;
        private PCInstrumentTime? m_PcTimeOfArrival;

        public ReceivedDataEventArgs(DataPacket dataPacket, DeviceUID originatorUID = null, PCInstrumentTime? pcTimeOfArrival = null)
        {
            m_DataPacket = dataPacket;
            m_OriginatorUID = originatorUID;
            m_PcTimeOfArrival = pcTimeOfArrival;
        }

        public DataPacket DataPkt
        {
            get { return m_DataPacket; }
        }
        public DeviceUID OriginatorUID
        {
            get { return m_OriginatorUID; }
        }

        public PCInstrumentTime? PcTimeOfArrival
        {
            get { return m_PcTimeOfArrival; }
        }
    }
}
