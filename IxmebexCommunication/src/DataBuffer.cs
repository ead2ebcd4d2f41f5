/*
 * Holds one block of bytes together with an instrument timestamp, a per-character time value and
 * an aborted flag. The bytes can come in as an array kept by reference, as text encoded with
 * Encoding.Default, or as a deep copy of another buffer. After construction the array field is
 * reassigned only through SetData. Readers get the stored array itself, a fresh list, or text
 * decoded with the same encoding by ToString.
 */
using Ixmebex.Helpers;
using System;
using System.Collections.Generic;
using System.Text;

namespace Ixmebex.Communication
{
    [Serializable]
    public class DataBuffer
    {
        private byte[] m_Data = null;
        /// <summary>
        /// Every constructor and SetData keep this equal to the array length, or 0 when there is no
        /// array; GetSize and GetDataAsList rely on it.
        /// </summary>
        private int m_DataSize = 0;

        InstrumentTime m_dTimestamp = InstrumentTime.MinValue;
        
        private double m_dCharTime = double.NaN;
        /// <summary>
        /// Makes an empty marker buffer: no data, size 0, timestamp MinValue and NaN char time.
        /// This is the only constructor that sets the aborted flag.
        /// </summary>
        public DataBuffer(bool bAborted)
        {
            m_bAborted = bAborted;
        }

        /// <summary>
        /// Deep-copies the bytes so the two buffers never share an array (a copy of a buffer with
        /// no data has none either); the aborted flag is not carried over and stays false.
        /// </summary>
        public DataBuffer(DataBuffer copy)
        {
            if (copy.m_Data != null)
            {
                m_Data = new byte[copy.m_Data.Length];
                Buffer.BlockCopy(copy.m_Data, 0, m_Data, 0, copy.m_Data.Length);
                m_DataSize = m_Data.Length;
            }
            m_dCharTime = copy.m_dCharTime;
            m_dTimestamp = copy.m_dTimestamp;
        }

        public DataBuffer(byte[] Data, InstrumentTime dTimeStamp, double dCharTime, long RoutingUID)
        {
            // The caller's array is stored, not copied, so later writes to it show in this buffer;
            // Data must not be null because its Length is read next.
            m_Data = Data;
            m_DataSize = Data.Length;
            m_dTimestamp = dTimeStamp;
            m_dCharTime = dCharTime;
        }

        public DataBuffer(string sData, InstrumentTime dTimeStamp, double dCharTime, long RoutingUID)
        {
            // ToString decodes with the same Encoding.Default, so text round-trips; for non-ASCII
            // text the byte count can differ from sData.Length.
            Encoding enc = Encoding.Default;

            // A null string leaves the buffer empty, and the timestamp and char time stay at their
            // defaults.
            if (sData != null)
            {
                m_Data = new byte[sData.Length];
                m_Data = enc.GetBytes(sData);
                m_DataSize = m_Data.Length;
                m_dTimestamp = dTimeStamp;
                m_dCharTime = dCharTime;
            }
        }

        /// <summary>
        /// Replaces the array; the stored size becomes its length.
        /// </summary>
        public void SetData(byte[] Data)
        {
            m_Data = Data;
            m_DataSize = Data != null ? Data.Length : 0;
        }

        public byte[] GetDataAsArray()
        {
            if (m_Data != null)
            {
                // Returns the stored array itself, so writes to the result change this buffer;
                // without data a new empty array is returned, never null.
                return m_Data;
            }
            return new byte[0];
        }

        public List<byte> GetDataAsList()
        {
            List<byte> ByteList = new List<byte>();

            if (m_Data != null)
            {
                // Copies only the first GetSize() bytes into a new list, so changing the list
                // leaves the buffer alone.
                for (int i = 0; i < m_DataSize; i++)
                {
                    ByteList.Add(m_Data[i]);
                }
            }
            return ByteList;
        }

        public InstrumentTime GetTimeStamp()
        {
            return m_dTimestamp;
        }

        public double GetCharTime()
        {
            return m_dCharTime;
        }

        public int GetSize()
        {
            return m_DataSize;
        }

        public override string ToString()
        {
            Encoding enc = Encoding.Default;
            StringBuilder sb = new StringBuilder();
                if (m_Data != null)
                {
                    sb.AppendFormat("Time : {0:F3} Data : {1}", m_dTimestamp, enc.GetString(m_Data));
                    // Line breaks are stripped so the whole buffer prints on one line; a buffer
                    // without data gives an empty string.
                    sb.Replace("\r", string.Empty);
                    sb.Replace("\n", string.Empty);

                }
            return sb.ToString();
        }
        bool m_bAborted;

        public bool Aborted
        {
            get
            {
                return m_bAborted;
            }
        }
    }
}
