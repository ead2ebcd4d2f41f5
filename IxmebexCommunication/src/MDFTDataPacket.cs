using System.Collections.Generic;

namespace Ixmebex.Communication
{
    /// <summary>
    /// MDFT Data Packet extends the Generic Data Packet so that it has a binary part
    /// This means that it cen cater for topsides and subsea applications
    /// where this is no fixed preprogramming delimiter/terminator in the data
    /// </summary>

    public class MDFTDataPacket : DataPacket
    {
        private bool m_bContainsBinary;
        private byte[] m_BinaryPart;

        public MDFTDataPacket()
            : base()
        {
        }

        /// <summary>
        /// isBinary only sets the flag. It does not fill BinaryData.
        /// </summary>
        public MDFTDataPacket(List<DataByte> DataByteList, bool isBinary)
            : base(DataByteList)
        {
            m_bContainsBinary = isBinary;
        }

        public bool IsBinary
        {
            get { return m_bContainsBinary; }
        }

        public byte[] BinaryData
        {
            get { return m_BinaryPart; }
        }
        public void SetBinaryData(byte[] bData)
        {
            // Stores the caller's array itself, so later changes to that array are visible through
            // BinaryData.
            m_BinaryPart = bData;
        }

    
    }
}
