using System;
using System.Collections.Concurrent;

namespace Ixmebex.Communication
{
    /// <summary>
    /// The sending side of XModem. The receiver starts the upload with 'C' (128-byte blocks with
    /// CRC-16) or NAK (with an 8-bit checksum); other bytes before that are ignored. Each block is
    /// SOH, block number, its complement, 128 data bytes (the last block padded with 0x1A) and the
    /// check; the receiver answers ACK, NAK (send again) or CAN CAN (cancel). EOT ends the upload.
    /// </summary>
    public class XModem
    {
        /// <summary>Sends bytes to the receiver.</summary>
        public delegate bool Transmit(byte[] bytes, int nLength);

        private const byte SOH = 0x01;
        private const byte EOT = 0x04;
        private const byte ACK = 0x06;
        private const byte NAK = 0x15;
        private const byte CAN = 0x18;
        private const byte CRC = (byte)'C';
        private const int BlockSize = 128;
        private const int StartTimeoutMs = 1000;
        private const int ReplyTimeoutMs = 5000;

        private readonly Transmit m_Transmit;
        private readonly BlockingCollection<byte> m_Received = new BlockingCollection<byte>();

        /// <summary>Raised for each acknowledged block, and once with the error when an upload fails.</summary>
        public event EventHandler<XModemStatusEventArgs> PacketSent;

        /// <summary>An uploader that sends through transmit.</summary>
        public XModem(Transmit transmit)
        {
            m_Transmit = transmit;
        }

        /// <summary>Bytes from the receiver.</summary>
        public void ReceiveBytes(byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                m_Received.Add(b);
            }
        }

        /// <summary>
        /// Uploads the first nLength bytes, waiting up to nRetries seconds for the receiver to start
        /// and sending each block (and the closing EOT) up to nRetries times. Returns nLength on
        /// success, -1 when the receiver cancels (CAN CAN during the blocks, CAN after EOT), -2 when
        /// it never starts, -4 when a block is refused every time and -5 when the end is not
        /// acknowledged.
        /// </summary>
        public int XmodemTransmit(byte[] bytes, int nLength, int nRetries)
        {
            int nResult = Upload(bytes, nLength, nRetries);
            Flush();
            if (nResult < 0)
            {
                RaisePacketSent(0, nResult);
            }
            return nResult;
        }

        private int Upload(byte[] bytes, int nLength, int nRetries)
        {
            int nStart = -1;
            DateTime giveUp = DateTime.UtcNow.AddMilliseconds(nRetries * StartTimeoutMs);
            while (DateTime.UtcNow < giveUp && nStart != CRC && nStart != NAK)
            {
                nStart = Read(StartTimeoutMs);
                if (nStart == CAN && Read(StartTimeoutMs) == CAN)
                {
                    return -1;
                }
            }
            if (nStart != CRC && nStart != NAK)
            {
                Cancel();
                return -2;
            }

            bool bCrc = nStart == CRC;
            byte nBlock = 1;
            for (int nSent = 0; nSent < nLength; nSent += BlockSize, nBlock++)
            {
                byte[] packet = BuildPacket(bytes, nSent, Math.Min(BlockSize, nLength - nSent), nBlock, bCrc);
                int nReply = -1;
                for (int i = 0; i < nRetries && nReply != ACK; i++)
                {
                    Flush();
                    m_Transmit(packet, packet.Length);
                    nReply = Read(ReplyTimeoutMs);
                    if (nReply == CAN && Read(StartTimeoutMs) == CAN)
                    {
                        return -1;
                    }
                }
                if (nReply != ACK)
                {
                    Cancel();
                    return -4;
                }
                RaisePacketSent(Math.Min(100.0, 100.0 * (nSent + BlockSize) / nLength), 0);
            }

            for (int i = 0; i < nRetries; i++)
            {
                Flush();
                m_Transmit(new byte[] { EOT }, 1);
                int nReply = Read(ReplyTimeoutMs);
                if (nReply == ACK)
                {
                    return nLength;
                }
                if (nReply == CAN)
                {
                    return -1;
                }
            }
            return -5;
        }

        private static byte[] BuildPacket(byte[] bytes, int nOffset, int nCount, byte nBlock, bool bCrc)
        {
            byte[] packet = new byte[3 + BlockSize + (bCrc ? 2 : 1)];
            packet[0] = SOH;
            packet[1] = nBlock;
            packet[2] = (byte)~nBlock;
            for (int i = 0; i < BlockSize; i++)
            {
                packet[3 + i] = i < nCount ? bytes[nOffset + i] : (byte)0x1A;
            }

            int nCheck = 0;
            for (int i = 3; i < 3 + BlockSize; i++)
            {
                if (bCrc)
                {
                    nCheck ^= packet[i] << 8;
                    for (int bit = 0; bit < 8; bit++)
                    {
                        nCheck = ((nCheck & 0x8000) != 0 ? (nCheck << 1) ^ 0x1021 : nCheck << 1) & 0xFFFF;
                    }
                }
                else
                {
                    nCheck += packet[i];
                }
            }
            if (bCrc)
            {
                packet[3 + BlockSize] = (byte)(nCheck >> 8);
                packet[4 + BlockSize] = (byte)nCheck;
            }
            else
            {
                packet[3 + BlockSize] = (byte)nCheck;
            }
            return packet;
        }

        private int Read(int nTimeoutMs)
        {
            byte b;
            return m_Received.TryTake(out b, nTimeoutMs) ? b : -1;
        }

        /// <summary>Drops bytes that arrived before a send, which cannot answer it.</summary>
        private void Flush()
        {
            byte b;
            while (m_Received.TryTake(out b))
            {
            }
        }

        private void Cancel()
        {
            m_Transmit(new byte[] { CAN, CAN, CAN }, 3);
        }

        private void RaisePacketSent(double dPercentageComplete, int nError)
        {
            EventHandler<XModemStatusEventArgs> handler = PacketSent;
            if (handler != null)
            {
                handler(this, new XModemStatusEventArgs(dPercentageComplete, nError));
            }
        }
    }
}
