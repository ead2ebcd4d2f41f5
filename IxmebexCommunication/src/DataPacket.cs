/*
 * Serves as a receive buffer of timestamped bytes and as the packet type cut from it.
 * GetDataPacketFromBytes and GetDataPacketsFromBytes each append new bytes to the held list and
 * first discard everything once it reaches 51200 bytes. They then remove complete packets from the
 * front and return them as new DataPacket objects; bytes after the last terminator stay for the
 * next call. PushData, PopData and the two cutting methods change the list under one write lock,
 * while Clear, Count and RawData take no lock.
 */
using System;
using System.Collections.Generic;
using Ixmebex.Helpers;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Represents a structure to hold data.  Usually received as data bytes from a hydrophone or as
    /// error string from the device.
    /// </summary>
    [Serializable]
    public class DataPacket
    {
        /// <summary>
        /// Held by reference: the list passed to the constructor and the list returned by RawData
        /// are this same list.
        /// </summary>
        private List<DataByte> m_DataBytes;
        private LevelledReaderWriterLockSlim m_DataBytesLock = new LevelledReaderWriterLockSlim(0, "m_DataBytesLock");

        public DataPacket()
        {
            m_DataBytes = new List<DataByte>();
        }

        public DataPacket(List<DataByte> DataByteList)
        {
            m_DataBytes = DataByteList;
        }

        public InstrumentTime Timestamp
        {
            get
            {
                // A packet's time is that of its first byte; an empty packet reports MinValue.
                if (m_DataBytes.Count > 0)
                {
                    return m_DataBytes[0].TimeStamp;
                }
                else
                {
                    return InstrumentTime.MinValue;
                }
            }
        }

        public List<DataByte> RawData
        {
            get
            {
                return m_DataBytes;
            }
        }

        public int Count
        {
            get
            {
                return m_DataBytes.Count;
            }
        }

        public void PushData(List<DataByte> bytesToAppend)
        {
            // Appends at the end, keeping arrival order.
            using (m_DataBytesLock.EnterWrite(33000))
                m_DataBytes.InsertRange(m_DataBytes.Count, bytesToAppend);
        }

        public void Clear()
        {
            if (m_DataBytes != null)
            {
                if (m_DataBytes.Count > 0)
                {
                    m_DataBytes.Clear();
                }
            }
        }

        public List<DataByte> PopData(int nStartIndex, int nLength)
        {
            List<DataByte> popList = new List<DataByte>();

            // GetRange makes a new list of the same DataByte objects; they are then removed from
            // the buffer, so later bytes shift down by nLength.
            popList = m_DataBytes.GetRange(nStartIndex, nLength);

            if (nStartIndex + nLength > m_DataBytes.Count)
            {
                WindowsEvent.Log("ICommunication:PopData Length out of range");
            }
            else
            {
                using (m_DataBytesLock.EnterWrite(33000))
                    m_DataBytes.RemoveRange(nStartIndex, nLength);
            }

            return popList;
        }

        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            using (m_DataBytesLock.EnterRead())
            {
                foreach (DataByte dataByte in m_DataBytes)
                {
                    bytes.Add(dataByte.Data);
                }
            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Remove data if we are not processing
        /// </summary>
        private void CheckBufferSizeAndCrop()
        {
            using (m_DataBytesLock.EnterWrite(33000))
            {
                // At 51200 or more held bytes, all of them are discarded, including any partial
                // packet, before new bytes are added.
                if (Count >= 1024 * 50)  // Maximum data packet bytes
                {
                    Clear();
                }
            }
        }

        /// <summary>
        /// Identifies and cuts out a packet from the byte packet
        /// </summary>
        /// <param name="dataByteList"></param>
        /// <param name="PacketSequences"></param>
        /// <returns></returns>
        public List<DataPacket> GetDataPacketFromBytes(List<DataByte> dataByteList, byte[] PacketSequences)
        {
            List<DataPacket> dataPackets = new List<DataPacket>();
            using (m_DataBytesLock.EnterWrite(33000))
            {
                // Cropping runs before the push, so after appending, one call may still hold more
                // than the limit.
                CheckBufferSizeAndCrop();

                PushData(dataByteList);

                bool bCheckBuffer = false;
                do
                {
                    int nPacketMaxEndIndex = -1;
                    bCheckBuffer = false;
                    // For each terminator byte, the first position in the buffer is found (-1 if
                    // absent) and the largest is kept. For example, bytes 41 0D 42 0A 43 with
                    // terminators 0D and 0A give positions 1 and 3, so one packet 41 0D 42 0A is
                    // cut and 43 is left.
                    for (int i = 0; i < PacketSequences.Length; i++)
                    {
                        int nPosition = Array.IndexOf(GetBytes(), PacketSequences[i]);

                        nPacketMaxEndIndex = Math.Max(nPacketMaxEndIndex, nPosition);
                    }

                    if (nPacketMaxEndIndex > -1)
                    {
                        if (nPacketMaxEndIndex + 1 <= Count)
                        {
                            // Pops from index 0 up to and including the end position, then loops
                            // so the next search runs on the shortened buffer; the loop ends when
                            // no terminator remains.
                            dataPackets.Add(new DataPacket(PopData(0, nPacketMaxEndIndex + 1)));
                            bCheckBuffer = true;
                        }
                    }
                }
                while (bCheckBuffer);
            }

            return dataPackets;
        }
        /// <summary>
        /// Identifies and cuts out packets ending with the given byte sequence
        /// </summary>
        /// <param name="dataByteList"></param>
        /// <param name="PacketSequence"></param>
        /// <returns></returns>
        protected List<DataPacket> GetDataPacketsFromBytes(List<DataByte> dataByteList, byte[] PacketSequence)
        {
            List<DataPacket> dataPackets = new List<DataPacket>();
            using (m_DataBytesLock.EnterWrite(33000))
            {
                CheckBufferSizeAndCrop();

                PushData(dataByteList);

                int nPacketStartIndex = 0;
                bool bMatchFound = false;
                // A snapshot whose indices stay fixed while packets are popped from the live list;
                // nPacketStartIndex maps snapshot positions to index 0 of the live list.
                byte[] DataBytes = GetBytes();
                for (int i = 0; i < DataBytes.Length; i++)
                {
                    // A single-byte terminator ends a packet at every occurrence.
                    if (DataBytes[i] == PacketSequence[PacketSequence.Length - 1] && PacketSequence.Length == 1)
                    {
                        bMatchFound = true;
                    }
                    else if (DataBytes[i] == PacketSequence[PacketSequence.Length - 1])// Match on Last Character
                    {
                        int nTotalCharactersMatched = 1;//At least the first character is matched
                        // Walks back from i through the earlier terminator bytes, never reaching
                        // before the current packet start, and counts the positions that match.
                        for (int j = PacketSequence.Length - 2, k = i; j >= 0; j--)// Match on rest of the packet
                        {
                            if (k > nPacketStartIndex && DataBytes[--k] == PacketSequence[j])
                            {
                                nTotalCharactersMatched++;
                            }
                        }
                        if (nTotalCharactersMatched == PacketSequence.Length)
                        {
                            bMatchFound = true;
                            nTotalCharactersMatched = 0;
                        }
                    }

                    if (bMatchFound)
                    {
                        // The length counts from the packet start in the snapshot, which is index
                        // 0 in the live list because earlier packets were already removed. For
                        // example, terminator 0D 0A and bytes 41 0D 0A 42 0D 0A 43 give two 3-byte
                        // packets, and 43 stays held.
                        dataPackets.Add(new DataPacket(PopData(0, (i + 1) - nPacketStartIndex)));
                        nPacketStartIndex = (i + 1);
                        bMatchFound = false;
                    }
                }
            }
            return dataPackets;
        }
    }
}
