using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Ixmebex.ApplicationSettings
{
    /// <summary>
    /// Settings data class
    /// </summary>
    [Serializable]
    public class SettingsData
    {
        #region Attributes

        private string            m_Name          = string.Empty;
        /// <summary>
        /// The Properties setter can replace this list. A null list makes every lookup below throw.
        /// </summary>
        private List<PropertySetting> m_Properties = new List<PropertySetting>();

        #endregion

        #region Properties
        /// <summary>
        /// Gets/sets the name
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        /// <summary>
        /// Gets/sets the list of properties
        /// </summary>
        public List<PropertySetting> Properties
        {
            get { return m_Properties; }
            set { m_Properties = value; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Default constructor
        /// </summary>
        public SettingsData()
        {
        }
        /// <summary>
        /// Constructor to specify the settings name
        /// </summary>
        public SettingsData(string sName)
        {
            Name = sName;
        }
        /// <summary>
        /// Sets the property with the specifed name to the specified value
        /// </summary>
        public bool SetProperty(string sPropertyName, string sValue)
        {
            bool bSet = false;
            // The loop stops at the first match, so only the earliest of any duplicate names is
            // updated.
            for (int i = 0; (i < m_Properties.Count) && (!bSet); i++)
            {
                // Names are compared case-sensitively with string equality, so "Size" and "size"
                // are different settings. A null name matches a setting whose name is null.
                if (m_Properties[i].Name == sPropertyName)
                {
                    m_Properties[i].Value = sValue;
                    bSet = true;
                }
            }
            return bSet;
        }
        /// <summary>
        /// Gets the specified property
        /// </summary>
        public bool GetProperty(string PropertyName, out string Value)
        {
            // A missing setting gives an empty string, which cannot be told apart from a stored
            // empty value. Use the return value instead.
            Value = "";
            bool bFound = false;
            for (int i = 0; (i < m_Properties.Count) && (!bFound); i++)
            {
                if (m_Properties[i].Name == PropertyName)
                {
                    Value = m_Properties[i].Value;
                    bFound = true;
                }
            }
            return bFound;
        }
        public bool AddProperty(string sPropertyName, string sDescription, string sValue, List<string> prevVers = null, bool serialise = true)
        {
            bool bSuccess = false;
            // An existing setting keeps its description, history and flag, and only its value
            // changes. A new entry is added only when no name matches.
            if (!SetProperty(sPropertyName, sValue))
            {
                // The new entry goes at the end of the list, so properties keep the order they
                // were added in.
                m_Properties.Add(new PropertySetting(sPropertyName, sDescription, sValue, prevVers, serialise));
                bSuccess = true;
            }
            else
                bSuccess = true;

            return bSuccess;
        }
        public bool RemoveProperty(string PropertyName)
        {
            bool bRemoved = false;
            PropertySetting toRemove = null;
            for (int i = 0; (i < m_Properties.Count) && (!bRemoved); i++)
            {
                if (m_Properties[i].Name == PropertyName)
                {
                    toRemove = m_Properties[i];
                }
            }
            if (toRemove != null)
            {
                m_Properties.Remove(toRemove);
                bRemoved = true;
            }
            return bRemoved;
        }
        /// <summary>
        /// Checks whether a property exists with the passed name
        /// </summary>
        public bool PropertyExists(string PropertyName)
        {
            // The search stops at the first matching name.
            bool bFound = false;
            for (int i = 0; (i < m_Properties.Count) && (!bFound); i++)
            {
                if (m_Properties[i].Name == PropertyName)
                {
                    bFound = true;
                }
            }
            return bFound;
        }

        #endregion
    }

    /// <summary>
    /// Property setting class
    /// </summary>
    [Serializable]
    public class PropertySetting
    {
        #region Attributes

        private string              m_Description   = string.Empty;
        private string              m_Name          = string.Empty;
        private string              m_Value         = string.Empty;
        private List<string>        m_PreviousVersions = new List<string>();
        private int                 m_nVersion = 0; 

        /// <summary>
        /// Binary serialisation skips this field and XmlSerializer skips the Serialise property, so
        /// the flag is never saved and comes back as true after loading.
        /// </summary>
        [NonSerialized()]
        private bool                m_bSerialise    = true;

        #endregion
        #region Properties

        /// <summary>
        /// Gets/sets the name
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        /// <summary>
        /// Gets/sets the description
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }
        /// <summary>
        /// Gets/sets the value
        /// </summary>
        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
        /// <summary>
        /// Gets/sets the version
        /// </summary>
        public int Version
        {
            get { return m_nVersion; }
            set { m_nVersion = value; }
        }
        /// <summary>
        /// Gets the list of previous version values
        /// </summary>
        public List<string> PreviousVersionValues
        {
            // There is no setter, so XmlSerializer fills the existing list by adding items to it
            // rather than replacing it.
            get { return m_PreviousVersions; }
        }
        /// <summary>
        /// Indicates whether the property should be serialised
        /// </summary>
        [XmlIgnore]
        public bool Serialise
        {
            get
            {
                return m_bSerialise;
            }
            set
            {
                m_bSerialise = value;
            }
        }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public PropertySetting()
        {
        }
        /// <summary>
        /// Construct a property setting
        /// </summary>
        /// <param name="name">The property name</param>
        /// <param name="description">The property description</param>
        /// <param name="value">The property value</param>
        public PropertySetting(string name, string description, string value, List<string> previousVersions = null, bool serialise = true)
        {
            m_Name = name;
            m_Description = description;
            m_Value = value;

            if (previousVersions != null)
            {
                // Version is the number of previous values passed in, so three earlier values give
                // Version 3. With no list, Version stays 0 and the history stays empty.
                m_nVersion = previousVersions.Count;
                // Entries are copied into this setting's own list, so later changes to the
                // caller's list do not show up here.
                m_PreviousVersions.AddRange(previousVersions);  // Copy previous versions and keys across
            }
            m_bSerialise = serialise;
        }
    }
}
