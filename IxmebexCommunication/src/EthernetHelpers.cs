/*
 * Static helpers that turn UDP link settings to and from a one-line text form, pull an address out
 * of a "NetAddress:" string, and build wake-on-LAN packets from MAC address text. DecodeUDPString
 * and FormatUDPSettings share the layout matched by s__UDPAddressParser, so a change to one needs
 * the same change to the other. The decode and packet methods catch exceptions, log them through
 * WindowsEvent.Log and return default or partly filled results instead of throwing. The class also
 * holds fixed addresses and port numbers for discovery and device links.
 */
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;
using Ixmebex.Helpers;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Globalization;

namespace Ixmebex.Communication
{
	public static class EthernetHelpers
	{
		#region Ethernet Addresses
		public static readonly string s__NetAddressPrefix   = @"NetAddress:";
		public static readonly string s__DefaultIpAddress   = @"127.0.0.1";	// Set to safe value.
		public static readonly string s__IxmebexIpDomain  = @"192.168.179.";
		public static readonly string s__sESHIpAddress = @"192.168.179.80";
		public static readonly string s__sESHMulticastAddress = @"230.229.228.227";
        public static readonly string s__sDiscoveryMulticastAddress = @"230.229.228.227";

		public static readonly string s__sHPTIpAddress = @"192.168.179.150";
		public static readonly string s__sMicroRangerIpAddress = @"192.168.179.120";
		public static readonly string s__sHPTMulticastAddress = @"230.229.228.228";

		public static readonly int s__nDefaultPort          = 0;	// Set to safe value.
        public static readonly int s__nDiscoveryPort        = 30000;
		public static readonly int s__nHPTTxPort				= 30001;
		public static readonly int s__nHPTRxPort				= 30002;
        public static readonly int s__nMtiPort              = 30003;

		/// <summary>
		/// Matches "UDP//mode-ip:port;mode-ip:port" with an optional ";NSH\" suffix plus two word
		/// characters. The named groups are the ones DecodeUDPString reads, and FormatUDPSettings
		/// writes the same layout.
		/// </summary>
		public static Regex s__UDPAddressParser = new Regex(@"UDP//(?<TransmitMode>(\w*))-(?<DestinationIPAddress>(\d*.\d*.\d*.\d*)):(?<TransmitPort>(\d*));(?<ReceiveMode>(\w*))-(?<SourceIPAddress>(\d*.\d*.\d*.\d*)):(?<ReceivePort>(\d*))(;(?<PortNumber>NSH\\\w{2}))?", s__RegexOptions);
		public static Regex s__NetAddressParser = new Regex(@"NetAddress:(?<Address>(.*))", s__RegexOptions);
		private const RegexOptions s__RegexOptions = RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant;

        

		public static bool IsUDPSettings(string sData)
		{ return s__UDPAddressParser.IsMatch(sData); }

		/// <summary>
		/// Only checks that the prefix appears somewhere in the text, not that the text starts with
		/// it.
		/// </summary>
		public static bool IsNetworkAddress(string sData)
		{ return sData.Contains(s__NetAddressPrefix); }

		/// <summary>
		/// Returns a new UDPSettings every time; when the text does not match, all its properties
		/// keep their defaults (null strings, zero ports).
		/// </summary>
		public static UDPSettings DecodeUDPString(string sUDPString)
		{
			var oUDPSettings = new UDPSettings();

			if (s__UDPAddressParser.IsMatch(sUDPString))
			{
				try
				{
					// Enum.Parse throws on a mode name that is not a UDPTransferMode member, and
					// Convert.ToInt32 throws on an empty port, which (\d*) allows. When either
					// throws, the fields set before the failure stay filled, the rest keep their
					// defaults, and the exception is logged at the catch below.
					oUDPSettings.TransmitMode = (UDPTransferMode)Enum.Parse(typeof(UDPTransferMode), s__UDPAddressParser.Match(sUDPString).Groups["TransmitMode"].Value);
					oUDPSettings.TransmitIPAddress = s__UDPAddressParser.Match(sUDPString).Groups["DestinationIPAddress"].Value;
					oUDPSettings.TxPort = Convert.ToInt32(s__UDPAddressParser.Match(sUDPString).Groups["TransmitPort"].Value);
					oUDPSettings.ReceiveMode = (UDPTransferMode)Enum.Parse(typeof(UDPTransferMode), s__UDPAddressParser.Match(sUDPString).Groups["ReceiveMode"].Value);
					oUDPSettings.ReceiveIPAddress = s__UDPAddressParser.Match(sUDPString).Groups["SourceIPAddress"].Value;
					oUDPSettings.RxPort = Convert.ToInt32(s__UDPAddressParser.Match(sUDPString).Groups["ReceivePort"].Value);
					string sPortNumber = s__UDPAddressParser.Match(sUDPString).Groups["PortNumber"].Value;
					// When there is no NSH suffix, the group value is empty and NSHPowerPort stays
					// null.
					if (sPortNumber != string.Empty)
						oUDPSettings.NSHPowerPort = sPortNumber;
				}
				catch (Exception e)
				{
					WindowsEvent.Log(e.ToString());
				}
			}
			
			return oUDPSettings;
		}

		public static string DecodeNetworkAddress(string sValue)
		{
			string addr = string.Empty;

			if (s__NetAddressParser.IsMatch(sValue))
			{
				try
				{
					addr = s__NetAddressParser.Match(sValue).Groups["Address"].Value;
				}
				catch (Exception e)
				{
					WindowsEvent.Log(e.ToString());
				}
			}
			//This returns string.Empty if it wasn't found
			return addr;
		}

		/// <summary>
		/// Builds the text that DecodeUDPString parses, with each mode written by its enum name.
		/// For example, ports 30001 and 30002 give
		/// "UDP//{mode}-{address}:30001;{mode}-{address}:30002", plus ";" and sNSHPort when that is
		/// not empty.
		/// </summary>
		public static string FormatUDPSettings(UDPTransferMode eTransmitMode, string sTransmitAddress, int nTxPort, UDPTransferMode eReceiveMode, string sReceiveAddress, int nRxPort, string sNSHPort = "")
		{
			var sUDPString = string.Format("UDP//{0}-{1}:{2};{3}-{4}:{5}", eTransmitMode, sTransmitAddress, nTxPort, eReceiveMode, sReceiveAddress, nRxPort);
			if (sNSHPort != string.Empty)
				sUDPString += ";" + sNSHPort;

			return sUDPString;
		}
		#endregion

		#region Wake-On-Lan

        /// <summary>
        /// Converts the Mac address to byte array
        /// Puts to together with predefined values to set up a wake-on-lan packet.
        /// </summary>
        /// <param name="sMacAddresss"></param>
        /// <param name="bStayInBootloader"></param>
        /// <returns></returns>
		public static byte[] GetWakeOnLanPacket(string sMacAddresss, bool bStayInBootloader = false)
		{
			var packet = new Byte[0];
			try
			{
                packet = CreateWakeOnLanPacket(sMacAddresss, bStayInBootloader);
			}
			catch (Exception e)
			{
				WindowsEvent.Log(e.ToString());
			}

			return packet;
		}

		/// <summary>
		/// The packet is six 0xFF bytes, then the six MAC bytes repeated 16 times, then one
		/// bootloader flag byte: 6 + 96 + 1 = 103 bytes. A null or empty MAC gives an empty array.
		/// </summary>
		private static byte[] CreateWakeOnLanPacket(string sMacAddresss, bool bStayInBootloader = false)
		{
            var packetList = new List<byte>();
			
			try
			{
				if (!string.IsNullOrEmpty(sMacAddresss))
				{
				    //  * Constructing WoL packet *\
					packetList.AddRange(new byte[] { 0xFF , 0xFF ,0xFF , 0xFF , 0xFF , 0xFF });		// Synchronisation stream of six 0xFF bytes.
					
					var macBytes = GetMacArray(sMacAddresss);

					for (var i = 0; i < 16; i++)													// The "16" here refers to the number of times the MAC adress appears in the WoL packet.
					{
                        packetList.AddRange(macBytes);				// Mac Address
					}

					if (bStayInBootloader)
					{
                        packetList.Add(0xFF);											// Stay in Boot loader Indicator, set it to true (0xFF)
					}
					else
					{
                        packetList.Add(0x00);											// Stay in Boot loader Indicator, set it to false (0x00)
					}
				}					
			}
			catch (Exception e)
			{
				WindowsEvent.Log(e.ToString());
			}

            return packetList.ToArray();
        }

        private static byte[] GetMacArray(string sMacAddress)
        {
            var mac = new Byte[6];

            try
            {
                if (!string.IsNullOrEmpty(sMacAddress))
                {
					// Process the length and pattern of the mac address provided.
                    var oBytes = sMacAddress.Split('-', ':');
                    // Three forms are accepted: six hex groups split by '-' or ':', three dotted
                    // groups of four hex digits, or twelve bare hex digits. If parsing throws, the
                    // bytes parsed so far are kept, the rest stay zero, and the error is logged.
                    if (oBytes.Length != 6)
                    {
                        oBytes = sMacAddress.Split('.');
						if (oBytes.Length == 3)
						{
							for (int i = 0; i < oBytes.Length; i++)
							{
								// For "0011.2233.4455", the first group "0011" gives mac[0] = 0x00
								// and mac[1] = 0x11.
								mac[(i * 2)] = byte.Parse(oBytes[i].Substring(0, 2), NumberStyles.HexNumber);
								mac[(i * 2) + 1] = byte.Parse(oBytes[i].Substring(2, 2), NumberStyles.HexNumber);
							}
						}
                        else
                        {
                            // Text shorter than twelve characters makes Substring throw, and the
                            // catch below handles it.
                            for (int i = 0; i < 12; i += 2)
                            {
                                mac[i / 2] = byte.Parse(sMacAddress.Substring(i, 2), NumberStyles.HexNumber); // Split the string every two characters and parse them as hexidecimal.
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            mac[i] = byte.Parse(oBytes[i], NumberStyles.HexNumber);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WindowsEvent.Log(e.ToString());
            }

            return mac;
        }

        #endregion
    }
}
