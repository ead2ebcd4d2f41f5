using System;
using System.Collections.Generic;
using Ixmebex.UID;

namespace Ixmebex.Communication
{
    [Serializable]
    public class DeviceEventEventArgs : EventArgs
    {
        /// <summary>
        /// The event ID is stored as the underlying int of the enum.
        /// </summary>
        DeviceUID m_DeviceUID;
        int m_EventID;
        List<string> m_Params;
        /// <summary>
        /// -1 is the default when no command sequence state is given.
        /// </summary>
        int m_nCommandSequenceState = -1;

        /// <summary>
        /// Parameterized constructor for DeviceEventEventArgs
        /// </summary>
        /// <param name="deviceUID">The UID of the device that the instrument event is associated with</param>
        /// <param name="eventID">The event ID</param>
        /// <param name="Params">The instrument event params</param>
        /// <param name="commandSequenceState">The command sequence state</param>
        public DeviceEventEventArgs(DeviceUID deviceUID, DeviceEvents eventID, List<string> Params, int commandSequenceState = -1)
        {
            m_DeviceUID = deviceUID;
            m_EventID = (int)eventID;
            m_Params = Params;
            m_nCommandSequenceState = commandSequenceState;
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
        /// Gets the Event ID.
        /// </summary>
        public int EventID
        {
            get
            {
                return m_EventID;
            }
        }
        /// <summary>
        /// Gets the Params.
        /// </summary>
        public List<string> Params
        {
            get
            {
                return m_Params;
            }
        }

        /// <summary>
        /// Gets the command sequence state
        /// </summary>
        public int CommandSequenceState
        {
            get
            {
                return m_nCommandSequenceState;
            }
        }
    }
}
