using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a transceiver device
    /// </summary>
    [Serializable]
    public class TransceiverDeviceUID : DeviceUID
    {
        /// <summary>
        /// Initializes a new instance of the TransceiverDeviceUID class
        /// </summary>
        public TransceiverDeviceUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the TransceiverDeviceUID class using a long value
        /// </summary>
        public TransceiverDeviceUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TransceiverDeviceUID class using a UIDType value
        /// </summary>
        public TransceiverDeviceUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the name of this device category
        /// </summary>
        public static string Name
        {
            get { return "Transceiver"; }
        }

        /// <summary>
        /// Gets a string representation of the current UID
        /// </summary>
        public override string ToString()
        {
            return string.Format("TransceiverDeviceUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from TransceiverDeviceUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(TransceiverDeviceUID) };
            types.AddRange(GyroTransceiverDeviceUID.GetDerivedTypes());
            return types;
        }
    }
}
