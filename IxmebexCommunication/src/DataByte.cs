/*
 * Pairs one byte with the instrument time it was received at. The byte is fixed at construction,
 * while the timestamp can be reassigned; the frame decoder uses this to stamp a frame's first byte
 * with the frame's start time.
 */
using System;
using Ixmebex.Helpers;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Describes a single data byte and a timestamp
    /// </summary>
    [Serializable]
    public class DataByte
    {
        private byte m_DataByte;
        private InstrumentTime m_InstrumentTimeStamp = InstrumentTime.MinValue;

        public DataByte(byte DataByte, InstrumentTime InstrumentTimeStamp)
        {
            m_DataByte = DataByte;
            m_InstrumentTimeStamp = InstrumentTimeStamp;
        }

        public byte Data
        {
            get
            {
                return m_DataByte;
            }
        }

        public InstrumentTime TimeStamp
        {
            get
            {
                return m_InstrumentTimeStamp;
            }
            set
            {
                m_InstrumentTimeStamp = value;
            }
        }

        public override string ToString()
        {
            // Prints the byte as a decimal number, such as 16 for a DLE, then the timestamp.
            return m_DataByte.ToString() + " " + m_InstrumentTimeStamp.ToString();
        }
    }
}
