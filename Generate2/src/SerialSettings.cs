using System;
using System.Xml;

using Ixmebex.Helpers;

namespace Generate2
{
    /// <summary>
    /// Serial port setting.  This has been created as a distinct entity to cover the 
    /// codplexity associated with the serial ports.
    /// </summary>
    public class SerialSettings : IConnectionSettings
    {
        #region Variables
        /// <summary>
        /// Flag to indicate that this reference is used as a trigger
        /// </summary>
        private bool            m_bTrigger;

        /// <summary>
        /// Port's settings
        /// </summary>
        private ePortSettings   m_ePortSettings;

        /// <summary>
        /// Flag to indicate that this connection settings has an open connection
        /// </summary>
        private bool            m_bConnected;

        /// <summary>
        /// Name of the serial port in use.  e.g. COM1
        /// </summary>
        private string          m_sPortName = "None";

        /// <summary>
        /// Serial baud rate
        /// </summary>
        private eBaudRates m_eBaudRate = eBaudRates.BAUD9600;
        #endregion

        #region Construction
        /// <summary>
        /// Class' constructor.  This allows construction of this object without properties being initialised.
        /// </summary>
        public SerialSettings()
		{
			// DO NOTHING
		}

        public SerialSettings( string sPortName, bool bTrigger, eBaudRates eBaudRate, ePortSettings ePortSettings, bool bConnected = false )
        {
            m_sPortName = sPortName;
            m_bTrigger = bTrigger;
            m_eBaudRate = eBaudRate;
            m_ePortSettings = ePortSettings;
            m_bConnected = bConnected;
        }

        /// <summary>
        /// Each missing attribute falls back to its default: "None", not a trigger, 9600 baud,
        /// N_8_1.
        /// </summary>
        public SerialSettings( XmlElement element )
            : base()
        {
            // Load the data.
            m_sPortName = XMLHelper.LoadAttribute( element, "SerialName", "None" );
			m_bTrigger = XMLHelper.LoadAttribute(element, "IsTrigger", false);
			m_eBaudRate = XMLHelper.LoadEnumAttribute<eBaudRates>( element, "SerialBaud", eBaudRates.BAUD9600);
			m_ePortSettings = XMLHelper.LoadEnumAttribute<ePortSettings>(element, "SerialSettings", ePortSettings.N_8_1);
			
			// A loaded setting always starts out not connected, and that state is never read from
			// XML.
			m_bConnected = false;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Port name e.g. Com1, Com2, etc.
        /// </summary>
        public string PortName
        {
            get { return m_sPortName; }
        }

        /// <summary>
        /// Baud rate at which the port operates
        /// </summary>
        public eBaudRates BaudRate
        {
            get { return m_eBaudRate; }
        }

        /// <summary>
        /// Port's setting
        /// </summary>
        public ePortSettings Settings
        {
            get { return m_ePortSettings; }
        }

        /// <summary>
        /// Flag to indicate that this connection settings has an open connection
        /// </summary>
        public bool Connected
        {
            get
            {
                return m_bConnected;
            }
            set
            {
                m_bConnected = value;
            }
        }
        #endregion
        #region IConnectionSettings Interface
        /// <summary>
        /// Save this data into a specific XmlElement.
        /// </summary>
        /// <param name="element">Element in which save this Connection settings</param>
        /// <returns>Flag to indicate that the save was successful</returns>
        public bool Save( XmlElement element, XmlDocument document )
        {
            // Save all the data.
            XMLHelper.SaveAttribute(ref document, ref element, "SerialName", this.PortName);
            XMLHelper.SaveAttribute(ref document, ref element, "IsTrigger", m_bTrigger);
            XMLHelper.SaveEnumAttribute<eBaudRates>(ref document, ref element, "SerialBaud", this.BaudRate);
            XMLHelper.SaveEnumAttribute<ePortSettings>(ref document, ref element, "SerialSettings", this.Settings);

            // Done.
            return true;
        }
        #endregion
        #region Object overloads
        /// <summary>
        /// overload for the to string method
        /// </summary>
        /// <returns>Description of the data</returns>
        public override string ToString()
        {           
            // A setting that is not connected is described as "None" whatever its port, so it
            // reads the same as an unset port.
            if( !m_bConnected )
                return "None";

            // If this is a trigger.
            if( this.m_bTrigger )
            {
                // A trigger port is described by its name only, with no speed or framing, for
                // example "COM3 Trigger".
                return string.Format("{0} Trigger", this.PortName);
            }

            // Create the description string.
            return string.Format("{0},{1},{2}", this.PortName, this.BaudRate.ToDescription(), this.Settings.ToDescription());
        }
        #endregion
    }
}
