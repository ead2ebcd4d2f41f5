using System;

namespace Ixmebex.Communication
{
    /// <summary>
    /// The kinds of controller CommunicationFactory.AddController builds. GENERATE, NSH and TCP are
    /// Generate2's names for the same three kinds.
    /// </summary>
    public enum ControllerType
    {
        SerialController,
        NetController,
        LodestarController,
        NavigationController,
        EthernetSerialHub,
        /// <summary>Locally connected devices such as serial ports and triggers.</summary>
        GENERATE = SerialController,
        /// <summary>Networked devices with more than one UDP/TCP port.</summary>
        NSH = NavigationController,
        /// <summary>Single port TCP stream input.</summary>
        TCP = NetController
    }

    /// <summary>The kind of serial port a name stands for.</summary>
    public enum PortType
    {
        Unknown,
        NCUSerial,
        StandardSerial
    }

    /// <summary>The power a hub port supplies, as its transceiver supplies report it.</summary>
    public enum Voltages
    {
        Off,
        TwentyFourVolts,
        FortyEightVolts
    }

    /// <summary>What a hub port is used for.</summary>
    public enum PortFunction
    {
        Serial,
        Trigger
    }

    /// <summary>Data bits, parity and stop bits.</summary>
    public enum DataParityStop
    {
        N_8_1,
        O_7_2,
        O_8_2
    }

    /// <summary>How a UDP port sends or receives; the names appear in UDP settings strings.</summary>
    public enum UDPTransferMode
    {
        Unicast,
        Multicast,
        Broadcast
    }

    /// <summary>The alarms devices raise.</summary>
    public enum DeviceAlarms
    {
        AmbiguousNetworkConfigurationDetected,
        ConnectionToNCUFailed,
        NSHFirmwareVersion
    }

    /// <summary>Whether an alarm is raised or cleared.</summary>
    public enum DeviceAlarmState
    {
        Raise,
        Clear
    }

    /// <summary>The events devices report.</summary>
    public enum DeviceEvents
    {
        eDeviceConnected,
        eNSHOverheated,
        ePSUFailed48v,
        ePSUFailed24v,
        ePSUFailed5v,
        ePSUFailed3v3,
        eTransceiverPowerFailureSlot3,
        eTransceiverPowerFailureSlot4,
        eTransceiverPowerFailureSlot5
    }

    /// <summary>The properties of a navigation controller that changed; values combine.</summary>
    [Flags]
    public enum NavControllerPropertyField
    {
        None = 0,
        IP = 1 << 0,
        NetMask = 1 << 1,
        MgmtPort = 1 << 2,
        Firmware = 1 << 3,
        FortyEightVolts = 1 << 4,
        TwentyFourVolts = 1 << 5,
        FiveVolts = 1 << 6,
        ThreeVoltsThree = 1 << 7,
        Temperature = 1 << 8,
        Tcvr3 = 1 << 9,
        Tcvr4 = 1 << 10,
        Tcvr5 = 1 << 11,
        SyncOffset = 1 << 12,
        Name = 1 << 13,
        All = (1 << 14) - 1
    }

    /// <summary>The stage of an FPGA update; Idle when none runs.</summary>
    public enum FPGAUpdateStatus
    {
        Idle,
        XModem,
        CRC,
        Erase,
        Program,
        Verify
    }

    /// <summary>The state of one hub power supply.</summary>
    public enum PSUStatus
    {
        Unknown,
        Ok,
        Failed,
        Off,
        TwentyFourVolts,
        FortyEightVolts
    }

    /// <summary>The state of a network connection.</summary>
    public enum ConnectionStatus
    {
        Disconnected,
        Connecting,
        Connected
    }

    /// <summary>Tells a handler that a connection was made or lost.</summary>
    public delegate void Connected(object sender, EventArgs e);

    /// <summary>Gives a handler received data as ReceivedDataEventArgs.</summary>
    public delegate void ReceiveData(object sender, EventArgs e);
}
