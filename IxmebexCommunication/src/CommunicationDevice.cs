using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Net;
using System.Threading.Tasks;
using Ixmebex.Helpers;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Common ground of the library's devices: the reference count, reception handlers, sending now
    /// or at a PC time, and NotSupportedException for what a device cannot do.
    /// </summary>
    public abstract class CommunicationDevice : MarshalByRefObject, ICommunicationDevice
    {
        private ReceiveData m_ReceiveHandlers;

        /// <summary>
        /// Devices with receive threads must not be collected while remote callers hold them.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>How many users hold the device.</summary>
        public int ReferenceCount { get; set; }

        /// <summary>The PC clock (1): received data is stamped with PC time.</summary>
        public virtual long TimestampOriginatorUID
        {
            get { return 1; }
        }

        /// <summary>None for a device of the PC.</summary>
        public virtual ITimeSync TimeSync
        {
            get { return null; }
        }

        /// <summary>The name the device is known by.</summary>
        public abstract string GetName();

        /// <summary>The kind of port.</summary>
        public abstract string GetPortType();

        /// <summary>Closes the device.</summary>
        public abstract bool Close();

        /// <summary>
        /// Sends the bytes when PCInstrumentTime.Now reaches a PC time (originator 1), and at once for
        /// MinValue, a time already past or a time of another clock.
        /// </summary>
        public virtual bool Transmit(byte[] DataToWrite, InstrumentTime TransmissionTime)
        {
            if (TransmissionTime != InstrumentTime.MinValue && TransmissionTime.Originator == 1L)
            {
                TimeSpan wait = (PCInstrumentTime)TransmissionTime - PCInstrumentTime.Now;
                if (wait > TimeSpan.Zero)
                {
                    Task.Delay(wait).ContinueWith(t => Transmit(DataToWrite));
                    return true;
                }
            }
            return Transmit(DataToWrite);
        }

        /// <summary>Adds a reception handler.</summary>
        public bool SubscribeForReception(ReceiveData RXDataHandler)
        {
            m_ReceiveHandlers += RXDataHandler;
            return true;
        }

        /// <summary>Removes a reception handler.</summary>
        public bool UnSubscribeForReception(ReceiveData RXDataHandler)
        {
            m_ReceiveHandlers -= RXDataHandler;
            return true;
        }

        /// <summary>
        /// Hands received bytes to the handlers as one packet, each byte stamped with the PC time at
        /// which the block arrived.
        /// </summary>
        protected void Deliver(byte[] buffer, int nCount, PCInstrumentTime arrival)
        {
            List<DataByte> bytes = new List<DataByte>(nCount);
            for (int i = 0; i < nCount; i++)
            {
                bytes.Add(new DataByte(buffer[i], arrival));
            }
            OnReceived(new ReceivedDataEventArgs(new DataPacket(bytes), null, arrival));
        }

        /// <summary>Hands received data to the handlers; a handler's exception is logged.</summary>
        protected void OnReceived(ReceivedDataEventArgs e)
        {
            ReceiveData handlers = m_ReceiveHandlers;
            try
            {
                if (handlers != null)
                {
                    handlers(this, e);
                }
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }
        }

        #region Not supported unless a device overrides it
        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool Transmit(byte[] Bytes)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual DataParityStop DataParityStop
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual Handshake FlowControl
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual IPAddress IpAddress
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual Parity Parity
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual StopBits Stopbits
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual int BaudRate
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual int Databits
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual long MacAddress
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool CanSchedule()
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool SendBreak(int nBreakLengthMs)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool SetTriggerLength(int nLengthMicroseconds)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool SetTriggerPortAssociation(string sName)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool SetTriggerType(bool bPositive)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual bool Transmit(byte[] bData, InstrumentTime TransmitTime, int nMessageID, InstrumentTime ValidityTime)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void Disconnect()
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void Flush()
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void Reconnect()
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void SetBreakState(bool bOn)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void SetHandshaking(Handshake eHandShake)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void SetPortFunction(PortFunction ePortFunction)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void SubscribeForIsConnected(Connected ConnectedHandler)
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void SyncToTimeMessageNow()
        {
            throw new NotSupportedException();
        }

        /// <summary>Throws NotSupportedException unless the device overrides it.</summary>
        public virtual void UnSubscribeForIsConnected(Connected ConnectedHandler)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
