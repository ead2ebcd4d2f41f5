using System;
using Ixmebex.UID;
using System.Collections.Generic;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Carries a device alarm with its state and params; the params list is kept by reference.
    /// </summary>
    [Serializable]
    public class DeviceAlarmEventArgs : EventArgs
    {
        DeviceUID m_DeviceUID;
        DeviceAlarms m_eAlarmTypeID;
        DeviceAlarmState m_eAlarmState;
        List<string> m_sParams;

        /// <summary>
        /// Parameterized constructor for DeviceAlarmEventArgs
        /// </summary>
        /// <param name="deviceUID">The UID of the device that the alarm is associated with</param>
        /// <param name="eAlarmType">The alarm type</param>
        /// <param name="eAlarmState">The alarm state</param>
        /// <param name="sParams">The alarm params</param>
        public DeviceAlarmEventArgs(DeviceUID deviceUID, DeviceAlarms eAlarmType, DeviceAlarmState eAlarmState, List<string> sParams)
        {
            m_DeviceUID = deviceUID;
            m_eAlarmTypeID = eAlarmType;
            m_eAlarmState = eAlarmState;
            m_sParams = sParams;
        }

        /// <summary>
        /// Gets the device UID.
        /// </summary>
        public DeviceUID UID
        {
            get
            {
                return m_DeviceUID;
            }
        }

        /// <summary>
        /// Gets the alarm type.
        /// </summary>
        public DeviceAlarms AlarmType
        {
            get
            {
                return m_eAlarmTypeID;
            }
        }

        /// <summary>Gets the alarm state.</summary>
        public DeviceAlarmState AlarmState
        {
            get
            {
                return m_eAlarmState;
            }
        }

        public List<string> Params
        {
            get
            {
                return m_sParams;
            }
        }
    }
}
