using System;
using Ixmebex.UID;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Describes the status of a communications controller for a device
    /// </summary>
    [Serializable]
    public class ControllerStatus : EventArgs
    {
        /// <summary>
        /// Controller states
        /// </summary>
        public enum State
        {
            Unknown = -1,
            Good = 0,
            Failed = 1,
            ReConnected = 2
        }

        private DeviceUID m_DeviceUID;
        private State m_controllerStatus = State.Unknown;

        /// <summary>
        /// Parameterized constructor for ControllerStatus
        /// </summary>
        /// <param name="UID">The UID of the device</param>
        /// <param name="controllerStatus">The controller state</param>
        public ControllerStatus(DeviceUID UID, State controllerStatus)
        {
            m_DeviceUID = UID;
            m_controllerStatus = controllerStatus;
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
        /// Gets the controller state.
        /// </summary>
        public State Status
        {
            get
            {
                return m_controllerStatus;
            }
        }
    }
}
