using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.Time;

/// <summary>
/// A TCP client that connects in the background, connects again a second after the link is lost,
/// tells its Connected handlers when the link is made or lost, and hands on what it receives with
/// the PC time at which each block's first byte arrived.
/// </summary>
public class AsynchronousNetworkClient : CommunicationDevice
{
    private static readonly TimeSpan s_ReconnectDelay = TimeSpan.FromSeconds(1);

    private readonly bool m_bHighPriority;
    private readonly object m_SendLock = new object();
    private readonly ManualResetEvent m_Closed = new ManualResetEvent(false);
    private IPAddress m_Address = IPAddress.None;
    private int m_nPort;
    private TcpClient m_Client;
    private ConnectionStatus m_Status = ConnectionStatus.Disconnected;
    private Connected m_ConnectedHandlers;

    /// <summary>
    /// Connects to the address and port, waiting for the first attempt; if it fails the client
    /// keeps trying in the background.
    /// </summary>
    public AsynchronousNetworkClient(IPAddress ip, int nPort, ITimeProvider itp, bool bHighPriority)
        : this(bHighPriority)
    {
        Connect(ip, nPort, true);
    }

    /// <summary>
    /// A client that connects when Connect is called; a high priority client receives on a thread
    /// of above normal priority.
    /// </summary>
    protected AsynchronousNetworkClient(bool bHighPriority)
    {
        m_bHighPriority = bHighPriority;
    }

    /// <summary>The state of the link.</summary>
    public ConnectionStatus Connected
    {
        get { return m_Status; }
    }

    /// <summary>
    /// Starts connecting (and reconnecting) to the address and port; with bWaitForConnection it
    /// returns after the first attempt. True when the link is up on return.
    /// </summary>
    public bool Connect(IPAddress ip, int nPort, bool bWaitForConnection)
    {
        m_Address = ip;
        m_nPort = nPort;
        ManualResetEvent firstAttempt = new ManualResetEvent(false);
        Thread thread = new Thread(() => Run(firstAttempt));
        thread.IsBackground = true;
        thread.Priority = m_bHighPriority ? ThreadPriority.AboveNormal : ThreadPriority.Normal;
        thread.Start();
        if (bWaitForConnection)
        {
            firstAttempt.WaitOne();
        }
        return IsOpen();
    }

    /// <summary>True while the link is up.</summary>
    public bool IsOpen()
    {
        return m_Status == ConnectionStatus.Connected;
    }

    /// <summary>"address:port" of the far end.</summary>
    public string GetInterfaceName()
    {
        return m_Address + ":" + m_nPort;
    }

    /// <summary>The same as GetInterfaceName.</summary>
    public override string GetName()
    {
        return GetInterfaceName();
    }

    /// <summary>"TCP".</summary>
    public override string GetPortType()
    {
        return "TCP";
    }

    /// <summary>Sends the bytes; false when the link is down.</summary>
    public override bool Transmit(byte[] Bytes)
    {
        return Transmit(Bytes, Bytes.Length);
    }

    /// <summary>Sends the first nLength bytes; false when the link is down.</summary>
    public bool Transmit(byte[] bytes, int nLength)
    {
        lock (m_SendLock)
        {
            try
            {
                m_Client.GetStream().Write(bytes, 0, nLength);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>Closes the link and stops reconnecting; the handlers are not told.</summary>
    public override bool Close()
    {
        m_Closed.Set();
        m_Status = ConnectionStatus.Disconnected;
        TcpClient client = m_Client;
        if (client != null)
        {
            client.Close();
        }
        return true;
    }

    /// <summary>Adds a handler told when the link is made or lost; it reads Connected.</summary>
    public override void SubscribeForIsConnected(Connected ConnectedHandler)
    {
        m_ConnectedHandlers += ConnectedHandler;
    }

    /// <summary>Removes a connection handler.</summary>
    public override void UnSubscribeForIsConnected(Connected ConnectedHandler)
    {
        m_ConnectedHandlers -= ConnectedHandler;
    }

    private void Run(ManualResetEvent firstAttempt)
    {
        byte[] buffer = new byte[4096];
        while (!m_Closed.WaitOne(0))
        {
            TcpClient client = new TcpClient();
            try
            {
                m_Status = ConnectionStatus.Connecting;
                client.Connect(m_Address, m_nPort);
                client.NoDelay = true;
                m_Client = client;
                // Close may have come while connecting: then the link is dropped unannounced.
                if (!m_Closed.WaitOne(0))
                {
                    SetStatus(ConnectionStatus.Connected);
                    firstAttempt.Set();
                    NetworkStream stream = client.GetStream();
                    int nRead;
                    while ((nRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        Deliver(buffer, nRead, PCInstrumentTime.Now);
                    }
                }
            }
            catch (Exception)
            {
                // Refused, lost or closed: handled below by reconnecting unless closed.
            }
            client.Close();
            firstAttempt.Set();
            if (!m_Closed.WaitOne(0))
            {
                SetStatus(ConnectionStatus.Disconnected);
            }
            m_Closed.WaitOne(s_ReconnectDelay);
        }
    }

    private void SetStatus(ConnectionStatus eStatus)
    {
        bool bChanged = (eStatus == ConnectionStatus.Connected) != (m_Status == ConnectionStatus.Connected);
        m_Status = eStatus;
        Connected handlers = m_ConnectedHandlers;
        if (bChanged && handlers != null)
        {
            handlers(this, EventArgs.Empty);
        }
    }
}
