using System;
using Ixmebex.Communication;
using Ixmebex.Helpers;

namespace Generate2
{
    /// <summary>
    /// Bytes waiting to be sent on a device at a PC time; the device's scheduler executes it when
    /// that time comes.
    /// </summary>
    public class ScheduledData
    {
        private readonly byte[] m_data;
        private readonly ICommunicationDevice m_device;

        /// <summary>
        /// Data to send on device at transmissionTime.
        /// </summary>
        public ScheduledData(PCInstrumentTime transmissionTime, byte[] data, ICommunicationDevice device)
        {
            TransmissionTime = transmissionTime;
            m_data = data;
            m_device = device;
        }

        /// <summary>
        /// When the data is due.
        /// </summary>
        public PCInstrumentTime TransmissionTime { get; }

        /// <summary>
        /// Sends the data on the device now. A send that throws is logged, so the scheduler removes
        /// the item like a sent one rather than retry it every tick.
        /// </summary>
        public void Execute()
        {
            try
            {
                m_device.Transmit(m_data);
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex.ToString());
            }
        }
    }
}
