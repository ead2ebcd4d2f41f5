/*
 * Holds one network endpoint: the local adaptor address, the destination address, the port and the
 * network mode, plus a connected flag that can be changed. The values come from constructor
 * arguments or from attributes of an XML element. Save writes the same four attribute names that
 * the XML constructor reads, so a saved element can be loaded back. The connected flag is never
 * written to XML. ToString uses the mode to pick which address to show.
 */
using System;
using System.Net;
using System.Xml;
using Ixmebex.Helpers;

namespace Generate2
{
    public class NetworkSettings : IConnectionSettings
    {
        public NetworkSettings()
        {
        }

        public NetworkSettings(IPAddress AdaptorIpAddress, IPAddress destIpAddress, int nPort, eNetworkType networkType)
        {
            m_AdaptorIpAddress = AdaptorIpAddress;
            m_DestIpAddress = destIpAddress;
            m_nPort = nPort;
            m_networkType = networkType;
            m_bConnected = false;
        }

        public NetworkSettings(XmlElement element)
        {
            m_AdaptorIpAddress = IPAddress.Parse(XMLHelper.LoadAttribute(element, "AdaptorIPAddress", "127.0.0.1"));
            m_DestIpAddress = IPAddress.Parse(XMLHelper.LoadAttribute(element, "IPAddress", "127.0.0.1"));
            m_nPort = XMLHelper.LoadAttribute(element, "NetworkPort", 5000);
            m_networkType = XMLHelper.LoadEnumAttribute(element, "NetworkType", eNetworkType.Client);
            // Connection state is not stored in XML, so a loaded setting starts out disconnected.
            m_bConnected = false;
        }

        public IPAddress AdaptorIpAddress => m_AdaptorIpAddress;

        private readonly IPAddress m_AdaptorIpAddress;

        /// <summary>
        /// Destination IP address of the connection.
        /// </summary>
        public IPAddress DestIpAddress => m_DestIpAddress;
        private readonly IPAddress m_DestIpAddress;

        /// <summary>
        /// Network port number for communications.
        /// </summary>
        public int Port => m_nPort;
        private readonly int m_nPort;


        /// <summary>
        /// Describes the network mode of the communications.
        /// </summary>
        public eNetworkType NetworkType => m_networkType;
        private readonly eNetworkType m_networkType;


        /// <summary>
        /// Whether this is currently connected
        /// </summary>
        public bool Connected
        {
            get { return m_bConnected; }
            // Connected is the only writable state; the address, port and mode fields are readonly
            // once constructed.
            set { m_bConnected = value; }
        }

        private bool m_bConnected;

        /// <summary>
        /// Stores the network settings to an xml element
        /// </summary>
        /// <param name="element">Element to store the data in</param>
        /// <param name="document">Document that owns the element</param>
        /// <returns>True if successfully stored, otherwise false</returns>
        public Boolean Save(XmlElement element, XmlDocument document)
        {
            // These attribute names must match those read by the XML constructor for a save and
            // load to round-trip.
            XMLHelper.SaveAttribute(ref document, ref element, "AdaptorIPAddress", AdaptorIpAddress.ToString());
            XMLHelper.SaveAttribute(ref document, ref element, "IPAddress", DestIpAddress.ToString());
            XMLHelper.SaveAttribute(ref document, ref element, "NetworkPort", Port);
            XMLHelper.SaveEnumAttribute(ref document, ref element, "NetworkType", NetworkType);
            return true;
        }

        public override string ToString()
        {
            // While disconnected the text is "None" in every mode.
            if (!m_bConnected) return "None";

            switch (NetworkType)
            {
                case eNetworkType.Client:
                    return $"{DestIpAddress},{Port},{m_networkType}";
                case eNetworkType.Server:
                    return $"{AdaptorIpAddress},{Port},{m_networkType}";
                case eNetworkType.Unicast:
                    return $"{DestIpAddress},{Port},{m_networkType}";
                case eNetworkType.Multicast:
                    return $"{DestIpAddress},{Port},{m_networkType}";
                case eNetworkType.Broadcast:
                    return $"{AdaptorIpAddress},{Port},{m_networkType}";
                // Reached for any enum value outside the five handled cases.
                default:
                    return "Unknown connection type";
            }
        }
    }
}
