using Ixmebex.UID;
using System;

namespace Ixmebex.Communication
{
    /// <summary>
    /// This class is used to create an Event argument when an INV gets added dynamcailly to the navcontroller or a threshold is updated
    /// This allows any grid view to be told that it should update an affected UID
    /// </summary>
    [Serializable]
    public class NavControllerPropertyUpdateEventArgs : EventArgs, ICloneable
    {
        private DeviceUID  m_UpdatedDevice;
        private NavControllerPropertyField m_ModifiedField;

        public NavControllerPropertyUpdateEventArgs(DeviceUID UpdatedDevice, NavControllerPropertyField ModifiedField)
        {
            m_UpdatedDevice = UpdatedDevice;
            m_ModifiedField = ModifiedField;
        }

        public DeviceUID UpdatedDeviceUID
        {
            get { return m_UpdatedDevice; }
        }

        public NavControllerPropertyField ModifiedField
        {
            get { return m_ModifiedField; }
        }

        /// <summary>
        /// Returns this same instance, not a copy.
        /// </summary>
        public virtual object Clone()
        {
            return this;
        }
    }

    /// <summary>
    /// This class is used to reference the nav controller that has connected so the delegates are update appropriately
    /// </summary>
    [Serializable]
    public class NavControllerConnectedEventArgs : EventArgs
    {
        private string m_NSHConnectionName;

        public NavControllerConnectedEventArgs(string name)
        {
            m_NSHConnectionName = name;
        }

        public string NSHConnectionName
        {
            get { return m_NSHConnectionName; }
        }
    }
}
