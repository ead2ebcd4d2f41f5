// Part of the stand-in for the Navigation Sensor Hub device: one of its serial or trigger ports.
using System;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace NSHStandIn
{
    /// <summary>
    /// One serial or trigger port of the stand-in hub: its entry in the port list and its TCP data
    /// and control servers on 127.0.0.1. What arrives on either is printed with the port's name.
    /// Control lines end with CR: "settings S", with S in the form of the entry's settings
    /// ("9600,8,N,1" for a serial port, "c1000 w10 rnn" for a trigger port), replaces them;
    /// "send T HEX" sends the bytes (printed as they leave) when the hub's clock, in the seconds of
    /// its $PSONTMS reply, reaches T.
    /// </summary>
    public class HubPort
    {
        private readonly NSHStandIn m_Hub;
        private readonly string m_sName;
        private readonly string m_sType;
        private readonly int m_nDataPort;
        private readonly int m_nControlPort;
        private string m_sSettings;

        /// <summary>
        /// Serves the port's data and control connections on the next free ports from nNextPort.
        /// </summary>
        public HubPort(NSHStandIn hub, string sName, string sType, string sSettings, ref int nNextPort)
        {
            m_Hub = hub;
            m_sName = "NSH\\" + sName;
            m_sType = sType;
            m_sSettings = sSettings;
            m_nDataPort = hub.ListenFrom(ref nNextPort, ServeData);
            m_nControlPort = hub.ListenFrom(ref nNextPort, ServeControl);
        }

        /// <summary>
        /// The port's line in the reply to "port".
        /// </summary>
        public string Entry
        {
            get
            {
                return string.Format("{0} port {1} {2} {3} tcp server data {4} control {5}",
                    m_sType == "trigger" ? "trigger" : "serial", m_sName.Substring(4), m_sType, m_sSettings, m_nDataPort, m_nControlPort);
            }
        }

        private void ServeData(Socket socket)
        {
            byte[] buffer = new byte[4096];
            for (int n = socket.Receive(buffer); n > 0; n = socket.Receive(buffer))
            {
                m_Hub.Print(m_sName + " data", buffer, n);
            }
        }

        private void ServeControl(Socket socket)
        {
            string sForm = m_sType == "trigger" ? @"c\d+ w\d+ [fr]n[rn]$" : @"\d+,\d+,\w+,\d+$";
            byte[] buffer = new byte[1024];
            StringBuilder line = new StringBuilder();
            for (int n = socket.Receive(buffer); n > 0; n = socket.Receive(buffer))
            {
                m_Hub.Print(m_sName + " control", buffer, n);
                foreach (char c in Encoding.ASCII.GetString(buffer, 0, n))
                {
                    if (c != '\r' && c != '\n')
                    {
                        line.Append(c);
                        continue;
                    }
                    string sLine = line.ToString().Trim();
                    Match send = Regex.Match(sLine, "^send ([0-9.]+) ((?:[0-9A-Fa-f]{2})*)$");
                    if (send.Success)
                    {
                        string sHex = send.Groups[2].Value;
                        byte[] bytes = Enumerable.Range(0, sHex.Length / 2).Select(i => Convert.ToByte(sHex.Substring(2 * i, 2), 16)).ToArray();
                        double dDelayMs = (double.Parse(send.Groups[1].Value, CultureInfo.InvariantCulture) - m_Hub.Seconds) * 1000;
                        Task.Delay((int)Math.Max(0, dDelayMs)).ContinueWith(t => m_Hub.Print(m_sName + " out at " + m_Hub.Seconds.ToString("F3", CultureInfo.InvariantCulture), bytes, bytes.Length));
                    }
                    else if (Regex.IsMatch(sLine, "^settings " + sForm))
                    {
                        m_sSettings = sLine.Substring(9);
                        m_Hub.Log(m_sName + " settings: " + m_sSettings);
                    }
                    line.Clear();
                }
            }
        }
    }
}
