using System.Xml;
using Ixmebex.Helpers;

namespace Ixmebex.Communication
{
    /// <summary>
    /// One port of a Navigation Sensor Hub as its port list describes it: name, the TCP data and
    /// control ports it is reached on, type, UTC position, trigger slot and baud rate.
    /// </summary>
    public class NCUPortDescriptor
    {
        /// <summary>A port from the hub's port list.</summary>
        public NCUPortDescriptor(string sName, int nDataPort, int nControlPort, string sPortType, string sUTCPosition, int nTriggerSlot, int nBaudRate)
        {
            Name = sName;
            DataPort = nDataPort;
            ControlPort = nControlPort;
            PortType = sPortType;
            UTCPosition = sUTCPosition;
            TriggerSlot = nTriggerSlot;
            BaudRate = nBaudRate;
        }

        /// <summary>A port as Save wrote it.</summary>
        public NCUPortDescriptor(XmlElement e)
            : this(XMLHelper.LoadAttribute(e, "Name", string.Empty),
                   XMLHelper.LoadAttribute(e, "DataPort", 0),
                   XMLHelper.LoadAttribute(e, "ControlPort", 0),
                   XMLHelper.LoadAttribute(e, "PortType", "Serial"),
                   XMLHelper.LoadAttribute(e, "UTCPosition", string.Empty),
                   XMLHelper.LoadAttribute(e, "TriggerSlot", -1),
                   XMLHelper.LoadAttribute(e, "BaudRate", 9600))
        {
        }

        /// <summary>The port's name, such as NSH\1A.</summary>
        public string Name { get; }

        /// <summary>The TCP port of the port's data.</summary>
        public int DataPort { get; }

        /// <summary>The TCP port of the port's control commands.</summary>
        public int ControlPort { get; }

        /// <summary>"Serial", "Trigger" or the type the hub reports.</summary>
        public string PortType { get; }

        /// <summary>Where a UTC port puts its time string (A or B).</summary>
        public string UTCPosition { get; }

        /// <summary>The trigger slot, or -1.</summary>
        public int TriggerSlot { get; }

        /// <summary>The baud rate.</summary>
        public int BaudRate { get; }

        /// <summary>Adds the port to e as a "NCUPort" element.</summary>
        public bool Save(XmlDocument doc, XmlElement e)
        {
            XmlElement port = doc.CreateElement("NCUPort");
            XMLHelper.SaveAttribute(ref doc, ref port, "Name", Name);
            XMLHelper.SaveAttribute(ref doc, ref port, "DataPort", DataPort);
            XMLHelper.SaveAttribute(ref doc, ref port, "ControlPort", ControlPort);
            XMLHelper.SaveAttribute(ref doc, ref port, "PortType", PortType);
            XMLHelper.SaveAttribute(ref doc, ref port, "UTCPosition", UTCPosition);
            XMLHelper.SaveAttribute(ref doc, ref port, "TriggerSlot", TriggerSlot);
            XMLHelper.SaveAttribute(ref doc, ref port, "BaudRate", BaudRate);
            e.AppendChild(port);
            return true;
        }
    }
}
