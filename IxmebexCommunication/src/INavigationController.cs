using System.Net;
using System.Xml;
using Ixmebex.Helpers;
using Ixmebex.UID;

namespace Ixmebex.Communication
{
    /// <summary>
    /// A networked controller with several ports, such as a Navigation Sensor Hub.
    /// </summary>
    public interface INavigationController : ICommunicationsController
    {
        /// <summary>The controller's UID.</summary>
        NavControllerDeviceUID UID { get; }

        /// <summary>True when the controller belongs to template data.</summary>
        bool ConfigDataItem { get; set; }

        /// <summary>Connects to the controller's management port.</summary>
        bool Connect(IPAddress Address, int nPort);

        /// <summary>True once a connection has been made.</summary>
        bool IsConnected();

        /// <summary>Reads the controller from XML.</summary>
        bool Load(XmlElement e);

        /// <summary>Writes the controller to XML.</summary>
        bool Save(XmlDocument doc, XmlElement e);

        /// <summary>Updates name and address from XML.</summary>
        bool Update(XmlElement e);

        /// <summary>Takes the controller out of time keeping.</summary>
        void Delete();

        /// <summary>Closes the connection.</summary>
        void Disconnect();

        /// <summary>Subscribes to device alarms.</summary>
        bool SubscribeTo_DeviceAlarms(BaseSuperDelegate handler, long nMaxNotifyRate);

        /// <summary>Subscribes to device events.</summary>
        bool SubscribeTo_DeviceEvents(BaseSuperDelegate handler, long nMaxNotifyRate);

        /// <summary>Subscribes to connection notices.</summary>
        bool SubscribeTo_NavControllerConnected(BaseSuperDelegate handler, long nMaxNotifyRateMs);

        /// <summary>Subscribes to property changes.</summary>
        bool SubscribeTo_NavControllerPropertyChanged(BaseSuperDelegate handler, long nMaxNotifyRateMs);

        /// <summary>Unsubscribes from device alarms.</summary>
        void UnSubscribeTo_DeviceAlarms(BaseSuperDelegate handler);

        /// <summary>Unsubscribes from device events.</summary>
        void UnSubscribeTo_DeviceEvents(BaseSuperDelegate handler);

        /// <summary>Unsubscribes from connection notices.</summary>
        void UnSubscribeTo_NavControllerConnected(BaseSuperDelegate handler);

        /// <summary>Unsubscribes from property changes.</summary>
        void UnSubscribeTo_NavControllerPropertyChanged(BaseSuperDelegate handler);
    }
}
