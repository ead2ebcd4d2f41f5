/*
 * Builds and takes apart DLE-framed messages and computes NMEA-style checksums. Outgoing data is
 * wrapped between DLE STX and DLE ETX, either as bytes with every DLE doubled and an optional XOR
 * checksum, or as text with a hex sum or CRLF before the trailer. Incoming timestamped bytes go to
 * UnByteStuffEx in arrival order. A frame split across calls is finished later, because the
 * pending DLE, the in-frame flag and the partly built frame live in instance fields guarded by one
 * lock. The static helpers share no state.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Ixmebex.Helpers;

namespace Ixmebex.Communication
{
    [Serializable]
    public class DataFormatters
    {
        #region Constants

        /// <summary>
        /// Control characters used for framing: a frame starts with DLE STX and ends with DLE ETX,
        /// and a DLE inside the data is sent as DLE DLE.
        /// </summary>
        public enum CHARCODES
        {
            STX = 0x02,
            ETX = 0x03,
            ENQ = 0x05,
            ACK = 0x06,
            BEL = 0x07,
            DLE = 0x10,
            DC1 = 0x11,
            DC2 = 0x12,
            DC3 = 0x13,
            DC4 = 0x14,
            NAK = 0x15,
            FS = 0x1C,
            GS = 0x1D,
            RS = 0x1E,
            US = 0x1F
        }
        #endregion  

        #region Misc Members
        /// <summary>
        /// Set once DLE STX has been seen, and cleared by DLE ETX or an unmatched DLE; the decoder
        /// drops bytes that arrive outside a frame.
        /// </summary>
        public bool m_bFoundStart;
        public byte m_nPreviousByte;
        public StringBuilder m_StringBuilder = new StringBuilder();
        #endregion

        #region Misc protected
        /// <summary>
        /// Puts the framing flag back to "outside a frame" and empties the text builder.
        /// </summary>
        void Reset()
        {
            m_bFoundStart = false;
            m_nPreviousByte = 0;
            m_StringBuilder.Remove(0, m_StringBuilder.Length);
        }
        #endregion

        #region Misc public
        /// <summary>
        /// No CrLf, but with checksum
        /// 
        /// Constructs a byte stuffed frame as shown below:
        /// 
        ///      <DLE><STX>data<DLE><ETX>
        ///      
        /// </summary>
        /// <param name="bytesToSend"> data to be wrapped for outbound porting to Io</param>
        /// <param name="bAddChecksum"> whether to append an XOR checksum</param>
        /// <returns>List of bytes (stuffed)</returns>
        public List<byte> ByteStuffNoCrLf(List<byte> bytesToSend, bool bAddChecksum)
        {
            List<byte> ResultingBytes = new List<byte>();

            //Start of frame
            ResultingBytes.Add((byte)CHARCODES.DLE);
            ResultingBytes.Add((byte)CHARCODES.STX);

            //Actual Data
            for (int i = 0; i < bytesToSend.Count; i++)
            {
                // Each DLE in the data is followed by a second DLE, so the receiver cannot read it
                // as a frame marker; for example data 0x41 0x10 becomes 0x10 0x02 0x41 0x10 0x10.
                ResultingBytes.Add(bytesToSend[i]);
                if (bytesToSend[i] == (byte)CHARCODES.DLE)
                {
                    ResultingBytes.Add((byte)CHARCODES.DLE);
                }
            }

            //Add in the checksum if necessary. Does not support stuffing of cheksum bytes!
            if (bAddChecksum)
            {
                byte Checksum = 0;
                // Starting at index 2 skips DLE STX, so the XOR covers the stuffed data including
                // doubled DLEs; for 0x41 0x10 this is 0x41 ^ 0x10 ^ 0x10 = 0x41.
                for (short i = 2; i < ResultingBytes.Count; i++)
                {
                    Checksum ^= ResultingBytes[i];
                }

                ResultingBytes.Add(Checksum);
            }

            //End of frame
            ResultingBytes.Add((byte)CHARCODES.DLE);
            ResultingBytes.Add((byte)CHARCODES.ETX);

            return ResultingBytes;
        }

        /// <summary>
        /// Text form of the frame: sData is inserted unchanged, with no DLE doubling, followed by
        /// either the hex sum or CRLF, then DLE ETX. The control bytes are below 0x80, so UTF-8
        /// turns each into one character.
        /// </summary>
        public string ByteStuff(string sData, bool bAddChecksum)
        {
            Encoding enc = Encoding.UTF8;
            String sStuffedString;
            byte[] BeginChars = new byte[2];
            byte[] EndChars = new byte[2];

            BeginChars[0] = (byte)CHARCODES.DLE;
            BeginChars[1] = (byte)CHARCODES.STX; //STX

            EndChars[0] = (byte)CHARCODES.DLE;
            EndChars[1] = (byte)CHARCODES.ETX; //ETX

            if (bAddChecksum)
            {
                // The checksum is the plain sum of the UTF-16 character codes, written as at least
                // four uppercase hex digits; for example "AB" gives 65 + 66 = 131, sent as "0083".
                int Cs = 0;
                for (short i = 0; i < sData.Length; i++)
                {
                    Cs += sData[i];
                }

                sStuffedString = enc.GetString(BeginChars) + sData + String.Format("{0:X4}", Cs) + enc.GetString(EndChars);
            }
            else
            {
                sStuffedString = enc.GetString(BeginChars) + sData + "\r\n" + enc.GetString(EndChars); //CRLF
            }

            return sStuffedString;
        }

        /// <summary>
        /// Same as ByteStuff, except that with a checksum CRLF is also added after the hex sum, so
        /// every frame ends in CRLF before DLE ETX; being static, it touches no instance state.
        /// </summary>
        public static string _ByteStuff(string sData, bool bAddChecksum)
        {
            Encoding enc = Encoding.UTF8;
            String sStuffedString;
            byte[] BeginChars = new byte[2];
            byte[] EndChars = new byte[2];

            BeginChars[0] = (byte)CHARCODES.DLE;
            BeginChars[1] = (byte)CHARCODES.STX; //STX

            EndChars[0] = (byte)CHARCODES.DLE;
            EndChars[1] = (byte)CHARCODES.ETX; //ETX

            if (bAddChecksum)
            {
                int Cs = 0;
                for (short i = 0; i < sData.Length; i++)
                {
                    Cs += sData[i];
                }

                sStuffedString = enc.GetString(BeginChars) + sData + String.Format("{0:X4}", Cs) + "\r\n" + enc.GetString(EndChars);
            }
            else
            {
                sStuffedString = enc.GetString(BeginChars) + sData + "\r\n" + enc.GetString(EndChars); //CRLF
            }

            return sStuffedString;
        }

        /// <summary>
        /// Bytes of the frame being received; they persist between calls so that a frame may arrive
        /// in several chunks.
        /// </summary>
        private List<DataByte> m_DataByteBuilder = new List<DataByte>();
        private LevelledReaderWriterLockSlim m_DataByteBuilderLock = new LevelledReaderWriterLockSlim(1, "m_DataByteBuilderLock");
        private List<byte> m_ByteBuilder = new List<byte>();
        /// <summary>
        /// Timestamp of the DLE that opened the current frame.
        /// </summary>
        private InstrumentTime m_StartTime = InstrumentTime.MinValue;
        /// <summary>
        /// Holds a DLE that was the last byte seen, so the next byte is read as its escape partner
        /// even if it arrives in the next call; a zero byte means no DLE is pending.
        /// </summary>
        private DataByte m_LastDataByte = new DataByte(0, InstrumentTime.MinValue);

        public List<DataByte[]> UnByteStuffEx(DataByte[] RXData)
        {
            List<DataByte[]> DBProtos = new List<DataByte[]>();

            // The write lock, taken with timeout argument 33000, keeps concurrent calls from
            // interleaving their updates to the shared frame state.
            using (m_DataByteBuilderLock.EnterWrite(33000))
            {
                for (int i = 0; i < RXData.Length; i++)
                {
                    // The previous byte was a DLE, so this byte decides what the pair means.
                    if (m_LastDataByte.Data == (byte)CHARCODES.DLE)
                    {
                        switch (RXData[i].Data)
                        {

                            case (byte)CHARCODES.STX:
                                // A second start before an end discards the partial frame and
                                // begins a new one.
                                if (m_bFoundStart)
                                {
                                    m_DataByteBuilder.Clear();
                                    WindowsEvent.Log("Found unterminated message - STX found without ETX", System.Diagnostics.EventLogEntryType.Information);
                                }
                                m_bFoundStart = true;
                                m_StartTime = m_LastDataByte.TimeStamp;
                                break;
                            // DLE DLE stands for one data byte 0x10; the second DLE object is the
                            // one kept.
                            case (byte)CHARCODES.DLE:
                                if (m_bFoundStart)
                                {
                                    m_DataByteBuilder.Add(RXData[i]);
                                }
                                break;
                            case (byte)CHARCODES.ETX:
                                if (m_bFoundStart)
                                {
                                    m_bFoundStart = false;
                                    // An empty frame (DLE STX DLE ETX) has no byte to carry the
                                    // time and is passed on empty.
                                    if (m_DataByteBuilder.Count > 0)
                                    {
                                        // The first byte is re-stamped with the start time;
                                        // DataByte is a class, so this also changes the caller's
                                        // object. For example, 10 02 41 10 10 42 10 03 yields one
                                        // frame 41 10 42 whose first byte carries the opening
                                        // DLE's time.
                                        m_DataByteBuilder[0].TimeStamp = m_StartTime;
                                    }
                                    DBProtos.Add(m_DataByteBuilder.ToArray());
                                    m_DataByteBuilder.Clear();
                                }
                                break;
                            // Any other byte after a DLE is a framing error: the partial frame is
                            // dropped, and bytes are ignored until the next DLE STX.
                            default:
                                if (m_bFoundStart)
                                {
                                    m_DataByteBuilder.Clear();
                                    WindowsEvent.Log("Found unmatched DLE", System.Diagnostics.EventLogEntryType.Information);
                                }
                                m_bFoundStart = false;
                                break;
                        }
                        // Clears the pending DLE so that in DLE DLE DLE STX the third DLE starts a
                        // new pair.
                        m_LastDataByte = new DataByte(0, InstrumentTime.MinValue);
                    }
                    else
                    {
                        if (RXData[i].Data == (byte)CHARCODES.DLE)
                        {
                            // A lone DLE is held back, not added, until its partner byte is seen.
                            m_LastDataByte = RXData[i];
                        }
                        else
                        {
                            if (m_bFoundStart)
                            {
                                m_DataByteBuilder.Add(RXData[i]);
                            }
                        }
                    }
                }
            }
            return DBProtos;
        }

        /// <summary>
        /// Joins the bytes and decodes them with Encoding.Default; null or empty input gives an
        /// empty string.
        /// </summary>
        public static string GetStringFromDataByteArray(DataByte[] databytes)
        {
            string sData = String.Empty;

            if (databytes != null && databytes.Length > 0)
            {
                byte[] rawBytes = new byte[databytes.Length];

                for (int i = 0; i < databytes.Length; i++)
                {
                    rawBytes[i] = databytes[i].Data;
                }

                sData = Encoding.Default.GetString(rawBytes);
            }
            return sData;
        }

        /// <summary>
        /// XORs every character after the first (normally '$') and returns '*' plus two uppercase
        /// hex digits; for example "$AB" gives 0x41 ^ 0x42 = 0x03, so "*03". Every remaining
        /// character is included, so pass only the part before any '*'; a string of length 0 or 1
        /// gives "*00".
        /// </summary>
        public static string GetNMEAChecksumString(string sNMEAData)
        {
            char cChecksum = '\0';

            if (sNMEAData.Length > 1)
            {
                for (int nByteIndex = 1; nByteIndex < sNMEAData.Length; ++nByteIndex)
                {
                    cChecksum = (char)(cChecksum ^ sNMEAData[nByteIndex]);
                }
            }

            int Value = (int)cChecksum;
            return ("*" + Value.ToString("X2"));
        }

        /// <summary>
        /// Returns true only if the string has a '$' followed later by a '*', and the XOR of the
        /// characters between them, written as two uppercase hex digits, equals sActualChecksum
        /// exactly. For example "$AB*03" with "03" is valid, while "3", "*03" or a lowercase value
        /// fails.
        /// </summary>
        public static bool CheckNMEAChecksum(string sNMEAString, string sActualChecksum)
        {
            bool bChecksumIsValid = false;

            if (string.IsNullOrEmpty(sNMEAString))
            {
                return bChecksumIsValid;
            }

            if (sNMEAString.Length < 1)
            {
                return bChecksumIsValid;
            }

            if (sNMEAString.Contains("$") == false)
            {
                return bChecksumIsValid;
            }

            if (sNMEAString.Contains("*") == false)
            {
                return bChecksumIsValid;
            }

            // Only the first '$' and the first '*' count, so a '*' that comes before the '$' makes
            // the check fail.
            int nStartIndex = sNMEAString.IndexOf("$", 0, StringComparison.Ordinal);
            int nEndIndex = sNMEAString.IndexOf("*", 0, StringComparison.Ordinal);

            if ((nStartIndex == -1) || (nEndIndex == -1) || (nEndIndex <= nStartIndex))
            {
                return bChecksumIsValid;
            }

            string sSubString = sNMEAString.Substring(nStartIndex + 1, nEndIndex - nStartIndex - 1);
            byte cChecksum = 0;

            foreach (char cValue in sSubString)
            {
                // Each character is cut to its low byte before the XOR.
                cChecksum ^= (byte)cValue;
            }

            string sCalculatedChecksum = cChecksum.ToString("X2");

            if (sCalculatedChecksum == sActualChecksum)
            {
                bChecksumIsValid = true;
            }

            return bChecksumIsValid;
        }
        #endregion
    }
}
