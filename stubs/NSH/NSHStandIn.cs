// Stands in for the Navigation Sensor Hub (NSH) device: it answers the hub's plain-text management
// commands on 127.0.0.1 and runs a TCP data and control server for each serial and trigger port it
// advertises. Start: mono NSHStandIn.exe [management port, default 4000].
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NSHStandIn
{
    /// <summary>
    /// The hub: its own clock and state and its management server. Each command is a line ended
    /// by CR (a LF after it is dropped); each reply ends with the '&gt;' prompt. A line typed on
    /// standard input as "NAME VALUE" sets a state item: 48V, 24V, 5V, 3V3, TEMP (OK or FAILED),
    /// TCVR3, TCVR4, TCVR5 (e.g. "OFF" or "24V [24.1V 0.52A]"), FIRMWARE, U2, U3, U26, U63 (FPGA
    /// version and type), or GPS ON/OFF (the clock locked to GPS, then free wheeling).
    /// </summary>
    public class NSHStandIn
    {
        private const byte SOH = 1, EOT = 4, ACK = 6, NAK = 0x15, CAN = 0x18;
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly CultureInfo s_Invariant = CultureInfo.InvariantCulture;
        private static readonly string[] s_ClockStates = { "Clock Not Set", "Manual Time Sync", "Free wheeling after GPS sync", "Synchronised to GPS using 1PPS Signal" };
        private static readonly string[] s_Supplies = { "48V", "24V", "5V", "3V3", "TEMP", "TCVR3", "TCVR4", "TCVR5" };

        private readonly object m_Lock = new object();
        private readonly Stopwatch m_Uptime = Stopwatch.StartNew();
        private readonly List<Socket> m_Connections = new List<Socket>();
        private readonly List<HubPort> m_Ports = new List<HubPort>();
        private readonly Dictionary<string, string> m_State = new Dictionary<string, string>
        {
            { "48V", "OK" }, { "24V", "OK" }, { "5V", "OK" }, { "3V3", "OK" }, { "TEMP", "OK" },
            { "TCVR3", "24V [24.1V 0.52A]" }, { "TCVR4", "48V [47.9V 0.31A]" }, { "TCVR5", "OFF" },
            { "FIRMWARE", "2.0.3.110" }, { "U2", "0106 SERIAL" }, { "U3", "0106 SERIAL" }, { "U26", "0203 TRIGGER" }, { "U63", "0101 PSU" }
        };
        private readonly int m_nManagementPort;
        private TimeSpan m_ClockOffset = new DateTime(2000, 1, 1) - DateTime.UtcNow;   // hub clock minus this machine's UTC
        private int m_nClockState = 0;                                                  // index into s_ClockStates
        private bool m_bSyncTrack = false;
        private int m_nSyncOffset = 0;
        private string m_sIPAddress = "127.0.0.1";
        private string m_sNetMask = "255.0.0.0";
        private string m_sWatchdog = "off";

        /// <summary>
        /// Serves the management port, then the hub's ports on the free ports that follow it;
        /// throws when the management port is taken.
        /// </summary>
        public NSHStandIn(int nManagementPort)
        {
            m_nManagementPort = nManagementPort;
            if (!Listen(nManagementPort, ServeManagement))
            {
                throw new ArgumentException("Management port " + nManagementPort + " is in use");
            }
            int nNextPort = nManagementPort + 1;
            foreach (string sName in new[] { "1A", "1B", "2A", "2B" })
            {
                m_Ports.Add(new HubPort(this, sName, "serial", "9600,8,N,1", ref nNextPort));
            }
            foreach (string sName in new[] { "3A", "3B" })
            {
                m_Ports.Add(new HubPort(this, sName, "trigger", "c1000 w10 rnn", ref nNextPort));
            }
        }

        /// <summary>
        /// Starts the hub on the management port given on the command line, then reads state
        /// changes from standard input.
        /// </summary>
        public static void Main(string[] args)
        {
            int nPort = args.Length > 0 ? int.Parse(args[0], s_Invariant) : 4000;
            NSHStandIn hub = new NSHStandIn(nPort);
            hub.Log("NSH stand-in listening on 127.0.0.1:" + nPort + "\r\n" + string.Join("\r\n", hub.m_Ports.Select(p => p.Entry)));
            for (string sLine = Console.ReadLine(); sLine != null; sLine = Console.ReadLine())
            {
                hub.SetState(sLine);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Serves each connection to 127.0.0.1:nPort on its own thread; false when the port is taken.
        /// </summary>
        public bool Listen(int nPort, Action<Socket> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
            try
            {
                listener.Start();
            }
            catch (SocketException)
            {
                return false;
            }
            StartThread(() =>
            {
                while (true)
                {
                    Socket socket = listener.AcceptSocket();
                    // Closed with a reset, leaving no TIME_WAIT that would keep a restarted hub off its ports.
                    socket.LingerState = new LingerOption(true, 0);
                    StartThread(() => Serve(socket, serve));
                }
            });
            return true;
        }

        /// <summary>
        /// Listens at the first free port from nNextPort on, returns it and moves nNextPort past it.
        /// </summary>
        public int ListenFrom(ref int nNextPort, Action<Socket> serve)
        {
            while (!Listen(nNextPort, serve))
            {
                nNextPort++;
            }
            return nNextPort++;
        }

        /// <summary>
        /// The hub's clock: seconds since it started, as its $PSONTMS reply gives them.
        /// </summary>
        public double Seconds
        {
            get { return m_Uptime.Elapsed.TotalSeconds; }
        }

        /// <summary>
        /// Prints bytes that arrived, as hex and as text, after what they are.
        /// </summary>
        public void Print(string sWhat, byte[] bytes, int nCount)
        {
            string sText = new string(bytes.Take(nCount).Select(b => b >= 32 && b < 127 ? (char)b : '.').ToArray());
            Log(sWhat + ": " + BitConverter.ToString(bytes, 0, nCount).Replace('-', ' ') + " | " + sText);
        }

        /// <summary>
        /// Prints a line after the hub's time.
        /// </summary>
        public void Log(string sText)
        {
            Console.WriteLine((DateTime.UtcNow + m_ClockOffset).ToString("HH:mm:ss.fff ", s_Invariant) + sText);
        }

        private static void StartThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }

        private static void Send(Socket socket, params byte[] bytes)
        {
            socket.Send(bytes);
        }

        private void Serve(Socket socket, Action<Socket> serve)
        {
            lock (m_Lock)
            {
                m_Connections.Add(socket);
            }
            try
            {
                serve(socket);
            }
            catch (Exception)
            {
                // closed by the peer or by a reboot
            }
            finally
            {
                lock (m_Lock)
                {
                    m_Connections.Remove(socket);
                }
                socket.Close();
            }
        }

        private void SetState(string sLine)
        {
            string[] words = sLine.Trim().Split(new[] { ' ' }, 2);
            string sKey = words[0].ToUpperInvariant();
            lock (m_Lock)
            {
                if (sKey == "GPS" && words.Length > 1)
                {
                    bool bOn = words[1].Trim().ToUpperInvariant() == "ON";
                    m_ClockOffset = bOn ? TimeSpan.Zero : m_ClockOffset;
                    m_nClockState = bOn ? 3 : m_nClockState == 3 ? 2 : m_nClockState;
                }
                else if (m_State.ContainsKey(sKey) && words.Length > 1)
                {
                    m_State[sKey] = words[1].Trim();
                }
                else
                {
                    Log("Unknown state item: " + sLine);
                    return;
                }
            }
            Log("state: " + sLine);
        }

        private void SetClock(DateTime time)
        {
            // A clock locked to GPS keeps its time.
            if (m_nClockState != 3)
            {
                m_ClockOffset = time - DateTime.UtcNow;
                m_nClockState = 1;
            }
        }

        /// <summary>
        /// Answers the management commands of one connection with the reply and the prompt.
        /// </summary>
        private void ServeManagement(Socket socket)
        {
            byte[] buffer = new byte[4096];
            int nPos = 0;
            int nCount = 0;
            // The next byte, -1 when the connection closes, -2 when none comes within nTimeoutMs.
            int Next(int nTimeoutMs)
            {
                if (nPos == nCount)
                {
                    if (nTimeoutMs >= 0 && !socket.Poll(nTimeoutMs * 1000, SelectMode.SelectRead))
                    {
                        return -2;
                    }
                    nCount = socket.Receive(buffer);
                    nPos = 0;
                    if (nCount == 0)
                    {
                        return -1;
                    }
                }
                return buffer[nPos++];
            }
            StringBuilder line = new StringBuilder();
            for (int b = Next(-1); b >= 0; b = Next(-1))
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                    continue;
                }
                string sCommand = line.ToString().Trim();
                line.Clear();
                Log("management: " + sCommand);
                string sReply;
                try
                {
                    sReply = Regex.IsMatch(sCommand, "^(software|fpga) load ", RegexOptions.IgnoreCase) ? Upload(sCommand, Next, socket) : Answer(sCommand);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException)
                {
                    sReply = "Invalid command: " + sCommand;
                }
                socket.Send(Encoding.ASCII.GetBytes(sReply.Length > 0 ? sReply + "\r\n>" : ">"));
            }
        }

        /// <summary>
        /// The reply to one management command, from the hub's clock and state.
        /// </summary>
        private string Answer(string sCommand)
        {
            string[] words = sCommand.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string sArg = words.Length > 1 ? words[1] : string.Empty;
            lock (m_Lock)
            {
                DateTime now = DateTime.UtcNow + m_ClockOffset;
                switch (words.Length > 0 ? words[0] : string.Empty)
                {
                    case "":
                        return string.Empty;
                    case "tms":
                        return string.Format(s_Invariant, "$PSONTMS,{0:F6},{1:F6},{2},{3}", Seconds, (now - s_Epoch).TotalSeconds, m_nClockState, m_nClockState > 0 ? "A" : "V");
                    case "time":
                        if (words.Length > 1)
                        {
                            SetClock(now.Date + TimeSpan.Parse(sArg, s_Invariant));
                        }
                        return "The current time is " + (DateTime.UtcNow + m_ClockOffset).ToString("HH:mm:ss", s_Invariant);
                    case "date":
                        if (words.Length > 1)
                        {
                            SetClock(DateTime.ParseExact(sArg, "d/M/yyyy", s_Invariant) + now.TimeOfDay);
                        }
                        return "The current date is " + (DateTime.UtcNow + m_ClockOffset).ToString("dd/MM/yyyy", s_Invariant);
                    case "datetime":
                        return "The current date/time is " + now.ToString("dd/MM/yyyy HH:mm:ss.fff", s_Invariant);
                    case "clockstatus":
                        return "Clock status: " + s_ClockStates[m_nClockState];
                    case "sync":
                        if (sArg == "track" || sArg == "off")
                        {
                            m_bSyncTrack = sArg == "track";
                        }
                        else if (sArg == "offset" && words.Length > 2)
                        {
                            m_nSyncOffset = int.Parse(words[2], s_Invariant);
                        }
                        return string.Format("sync is {0}\r\nsync offset is {1}ms\r\nPTP {2}", m_bSyncTrack ? "track" : "off", m_nSyncOffset,
                            m_nClockState == 3 ? "Master (UTC)" : m_bSyncTrack ? "Master" : "Not Synced");
                    case "net":
                        if (words.Length > 3 && sArg == "ip")
                        {
                            m_sIPAddress = IPAddress.Parse(words[3]).ToString();
                        }
                        else if (words.Length > 3 && sArg == "netmask")
                        {
                            m_sNetMask = IPAddress.Parse(words[3]).ToString();
                        }
                        return string.Format("ncu ip address {0}\r\nnsh network mask {1}\r\nmanagement port {2}", m_sIPAddress, m_sNetMask, m_nManagementPort);
                    case "version":
                        return "Firmware : " + m_State["FIRMWARE"] + "\r\n" + FpgaVersions();
                    case "fpga":
                        return FpgaVersions();
                    case "psustatus":
                        return string.Join("\r\n", s_Supplies.Select(s => s + ": " + m_State[s]));
                    case "status":
                        return m_Connections.Count + " Active connections";
                    case "watchdog":
                        // Setting it answers with the prompt alone: an upload follows "watchdog override".
                        m_sWatchdog = words.Length > 1 ? string.Join(" ", words.Skip(1)) : m_sWatchdog;
                        return words.Length > 1 ? string.Empty : "Watchdog " + m_sWatchdog;
                    case "boot":
                        ThreadPool.QueueUserWorkItem(o => Reboot());
                        return "Rebooting";
                    case "port":
                        return string.Join("\r\n", m_Ports.Select(p => p.Entry));
                    default:
                        return "Unknown command: " + sCommand;
                }
            }
        }

        private string FpgaVersions()
        {
            return string.Join("\r\n", new[] { "U2", "U3", "U26", "U63" }.Select(s => string.Format("FPGA {0,-3} : {1}", s, m_State[s])));
        }

        /// <summary>
        /// Drops every connection, as the hub does when it restarts, and starts its uptime afresh.
        /// </summary>
        private void Reboot()
        {
            Thread.Sleep(200);
            lock (m_Lock)
            {
                Log("rebooting");
                foreach (Socket socket in m_Connections)
                {
                    try
                    {
                        socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                        // already lost
                    }
                }
                m_Uptime.Restart();
                m_bSyncTrack = false;
                m_sWatchdog = "off";
            }
        }

        /// <summary>
        /// Receives the XModem upload that follows "Software Load LLLLLLLL C" (length in hex,
        /// checksum in decimal) or "FPGA Load DEVICE CCCC L" (checksum in hex, length in decimal).
        /// Blocks are 128 bytes with an 8-bit sum, or with a CRC-16 when the sender answers the 'C'
        /// offered first; the sender doubles each 0xFF, as Telnet does. Good blocks are
        /// acknowledged and bad ones refused; at the end the upload is cancelled unless its length
        /// and its 16-bit byte sum are the announced ones. The result is reported when the
        /// sender's closing CR arrives, an FPGA load stage by stage.
        /// </summary>
        private string Upload(string sCommand, Func<int, int> next, Socket socket)
        {
            string[] words = sCommand.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            bool bFpga = words[0].ToLowerInvariant() == "fpga";
            int nLast = words.Length - 1;
            int nLength = bFpga ? int.Parse(words[nLast], s_Invariant) : Convert.ToInt32(words[2], 16);
            int nChecksum = bFpga ? Convert.ToInt32(words[nLast - 1], 16) : int.Parse(words[3], s_Invariant);
            Func<int, int> read = nTimeoutMs =>
            {
                int b = next(nTimeoutMs);
                return b == 0xFF ? next(nTimeoutMs) : b;
            };
            MemoryStream file = new MemoryStream();
            byte[] block = new byte[132];
            bool bCrc = true;
            bool bStarted = false;
            bool bAccepted = false;
            int nErrors = 0;
            string sResult = null;
            Send(socket, (byte)'C');
            while (sResult == null)
            {
                int b = read(bStarted ? 3000 : 1000);
                if (b == SOH)
                {
                    bStarted = true;
                    int nSize = bCrc ? 132 : 131;
                    int n = 0;
                    for (int c = 0; n < nSize && (c = read(1000)) >= 0; n++)
                    {
                        block[n] = (byte)c;
                    }
                    bool bGood = n == nSize && block[0] == (byte)~block[1] && CheckBlock(block, bCrc);
                    if (bGood && block[0] == (byte)(file.Length / 128 + 1))
                    {
                        file.Write(block, 2, 128);
                    }
                    // A repeat of the last block is acknowledged again.
                    bool bAck = bGood && block[0] == (byte)(file.Length / 128);
                    Send(socket, bAck ? ACK : NAK);
                    nErrors = bAck ? 0 : nErrors + 1;
                }
                else if (b == EOT)
                {
                    int nSum = file.ToArray().Take(nLength).Aggregate(0, (s, x) => (s + x) & 0xFFFF);
                    bAccepted = file.Length >= nLength && file.Length - nLength < 128 && nSum == nChecksum;
                    sResult = string.Format("{0} bytes with checksum {1} received, {2} bytes with checksum {3} announced", file.Length, nSum, nLength, nChecksum);
                }
                else if (b == CAN || b == -1)
                {
                    sResult = "cancelled by the sender";
                }
                else if (b == -2)
                {
                    // A sender that has not answered 'C' three times is offered the 8-bit sum.
                    nErrors++;
                    bCrc &= bStarted || nErrors < 3;
                    Send(socket, bCrc && !bStarted ? (byte)'C' : NAK);
                }
                if (nErrors > 10)
                {
                    sResult = "too many errors";
                }
            }
            // The answer to the last EOT (a cancel unless accepted) is repeated for each further
            // EOT until the sender's closing CR.
            for (int b = EOT; b >= 0 && b != '\r'; b = read(10000))
            {
                if (b == EOT)
                {
                    Send(socket, bAccepted ? new[] { ACK } : new[] { CAN, CAN });
                }
            }
            Log((bFpga ? "FPGA Load " : "Software Load ") + (bAccepted ? "accepted: " : "refused: ") + sResult);
            if (!bAccepted)
            {
                return (bFpga ? "FPGA Load" : "Software Load") + " Failed: " + sResult;
            }
            if (bFpga)
            {
                foreach (string sStage in new[] { "CRC Checking", "Erase", "Programming UROW", "Verifying Array" })
                {
                    socket.Send(Encoding.ASCII.GetBytes(sStage + "\r\n"));
                    Thread.Sleep(500);
                }
                return "FPGA Load Completed Successfully";
            }
            return "Software Load Completed Successfully: " + sResult;
        }

        /// <summary>
        /// True when the block's 8-bit sum or CRC-16 (polynomial 0x1021) fits its 128 data bytes.
        /// </summary>
        private static bool CheckBlock(byte[] block, bool bCrc)
        {
            int nSum = 0;
            for (int i = 2; i < 130; i++)
            {
                if (!bCrc)
                {
                    nSum = (nSum + block[i]) & 0xFF;
                    continue;
                }
                nSum ^= block[i] << 8;
                for (int j = 0; j < 8; j++)
                {
                    nSum = ((nSum & 0x8000) != 0 ? (nSum << 1) ^ 0x1021 : nSum << 1) & 0xFFFF;
                }
            }
            return bCrc ? nSum == (block[130] << 8 | block[131]) : nSum == block[130];
        }
    }
}
