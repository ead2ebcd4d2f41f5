using System.IO.Ports;
using System.Net;
using Ixmebex.Helpers;

namespace Ixmebex.Communication
{
    /// <summary>
    /// A port that sends and receives bytes: a PC serial port, a hub port, a UDP, TCP or SNTP link.
    /// A device throws NotSupportedException for what it cannot do.
    /// </summary>
    public interface ICommunicationDevice
    {
        /// <summary>Data bits, parity and stop bits as one value.</summary>
        DataParityStop DataParityStop { get; set; }

        /// <summary>The flow control of the line.</summary>
        Handshake FlowControl { get; set; }

        /// <summary>The address of a network device.</summary>
        IPAddress IpAddress { get; set; }

        /// <summary>The time synchronisation of the device that owns the port, or null.</summary>
        ITimeSync TimeSync { get; }

        /// <summary>The parity of the line.</summary>
        Parity Parity { get; set; }

        /// <summary>The stop bits of the line.</summary>
        StopBits Stopbits { get; set; }

        /// <summary>The baud rate of the line.</summary>
        int BaudRate { get; set; }

        /// <summary>The data bits of the line.</summary>
        int Databits { get; set; }

        /// <summary>How many users hold the device (CommunicationFactory counts them).</summary>
        int ReferenceCount { get; set; }

        /// <summary>The MAC address of a network device.</summary>
        long MacAddress { get; set; }

        /// <summary>The originator of the times the device stamps and schedules in (1 is the PC clock).</summary>
        long TimestampOriginatorUID { get; }

        /// <summary>True when the device can send at a given time.</summary>
        bool CanSchedule();

        /// <summary>Closes the device.</summary>
        bool Close();

        /// <summary>Holds a break on the line for the given time.</summary>
        bool SendBreak(int nBreakLengthMs);

        /// <summary>Sets the power the port supplies.</summary>
        bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false);

        /// <summary>Sets the length of a trigger pulse.</summary>
        bool SetTriggerLength(int nLengthMicroseconds);

        /// <summary>Associates a trigger port with a named port.</summary>
        bool SetTriggerPortAssociation(string sName);

        /// <summary>Sets the trigger edge.</summary>
        bool SetTriggerType(bool bPositive);

        /// <summary>Adds a handler that gets each block of received bytes as ReceivedDataEventArgs.</summary>
        bool SubscribeForReception(ReceiveData RXDataHandler);

        /// <summary>Sends the bytes now.</summary>
        bool Transmit(byte[] Bytes);

        /// <summary>Sends the bytes at the given time, or now when the time is MinValue.</summary>
        bool Transmit(byte[] DataToWrite, InstrumentTime TransmissionTime);

        /// <summary>Sends the bytes at a time as a numbered message valid until a time.</summary>
        bool Transmit(byte[] bData, InstrumentTime TransmitTime, int nMessageID, InstrumentTime ValidityTime);

        /// <summary>Removes a reception handler.</summary>
        bool UnSubscribeForReception(ReceiveData RXDataHandler);

        /// <summary>The name the device is known by.</summary>
        string GetName();

        /// <summary>The kind of port, such as "Serial" or "Trigger".</summary>
        string GetPortType();

        /// <summary>Drops the connection.</summary>
        void Disconnect();

        /// <summary>Discards buffered data.</summary>
        void Flush();

        /// <summary>Connects again.</summary>
        void Reconnect();

        /// <summary>Sets or clears a break on the line.</summary>
        void SetBreakState(bool bOn);

        /// <summary>Sets the flow control.</summary>
        void SetHandshaking(Handshake eHandShake);

        /// <summary>Sets what the port is used for.</summary>
        void SetPortFunction(PortFunction ePortFunction);

        /// <summary>Adds a handler told when the connection is made or lost.</summary>
        void SubscribeForIsConnected(Connected ConnectedHandler);

        /// <summary>Synchronises to the next time message.</summary>
        void SyncToTimeMessageNow();

        /// <summary>Removes a connection handler.</summary>
        void UnSubscribeForIsConnected(Connected ConnectedHandler);
    }
}
