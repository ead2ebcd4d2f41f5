using System;
using System.Collections.Generic;
using System.Net;
using Ixmebex.Helpers;
using Ixmebex.Time;
using Ixmebex.UID;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Picks a UDP, time-server or TCP device from the form of the address string.
    /// </summary>
    public class EthernetController : MarshalByRefObject, ICommunicationsController
    {
        /// <summary>
        /// EthernetController Constructor
        /// </summary>
        public EthernetController()
        { }

        //Returning NULL will hold off this AppDomain from ever being over-written
        //This must be retured for the entire AppDomain to work correctly
        //I.E. any object with a managed thread must override InitializeLifeTimeService
        //If it has non-service managed threads such as UDPPort which handles UDP Receive, it needs to override 
        //InitializeLifetimeService in the same way this class does.
        public override object InitializeLifetimeService()
        {
            return null;
        }


        /// <summary>
        /// Gets the available ports.
        /// </summary>
        /// <returns>List</returns>
        public List<string> GetAvailablePorts()
        {
            return new List<string>();
        }
        /// <summary>
        /// Gets the available ports.
        /// </summary>
        /// <returns>List</returns>
        public List<string> GetAvailablePorts(string sPortType)
        {
            return new List<string>();
        }

        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp, bool bHighPriority = false)
        {
            ICommunicationDevice CD = null;

            // UDP settings are checked first, then a network address, and anything else is read as
            // "ip:port".
            if (EthernetHelpers.IsUDPSettings(sPort))
            {
                try
                {
                    UDPSettings settings = EthernetHelpers.DecodeUDPString(sPort);

                    CD = new UDPPort(settings.TransmitMode,
                                     settings.TransmitIPAddress,
                                     settings.TxPort,
                                     settings.ReceiveMode,
                                     settings.ReceiveIPAddress,
                                     settings.RxPort,
                                     itp,
                                     settings.NSHPowerPort);
                }
                catch (System.Exception ex)
                {
                    Helpers.WindowsEvent.Log(ex.ToString());
                }
            }
            else if (EthernetHelpers.IsNetworkAddress(sPort))
            {
                CD = new SNTPPort(EthernetHelpers.DecodeNetworkAddress(sPort), itp);
            }
            else
            {
                // With no colon, sections[1] throws; a bad IP or port number throws from Parse or
                // ToInt32.
                string[] sections = sPort.Split(':');
                string sIP = sections[0];
                string sPortNo = sections[1];

                CD = new global::AsynchronousNetworkClient(IPAddress.Parse(sIP), System.Convert.ToInt32(sPortNo), itp, bHighPriority);
            }

            return CD;
        }

        /// <summary>
        /// Returns a string to describe this object for debugging purposes
        /// </summary>
        /// <returns>Name of ethernet resource provider</returns>
        public override string ToString()
        {
            return string.Format("Ethernet Resource Provider");
        }
    }
}
