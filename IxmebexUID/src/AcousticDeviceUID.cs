using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of an acoustic device
    /// </summary>
    [Serializable]
    public class AcousticDeviceUID : DeviceUID
    {
        /// <summary>
        /// Initializes a new instance of the AcousticDeviceUID class
        /// </summary>
        public AcousticDeviceUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AcousticDeviceUID class using a long value
        /// </summary>
        public AcousticDeviceUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AcousticDeviceUID class using a UIDType value
        /// </summary>
        public AcousticDeviceUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the name of this device category
        /// </summary>
        public static string Name
        {
            get { return "Acoustic"; }
        }

        /// <summary>
        /// Gets a string representation of the current UID
        /// </summary>
        public override string ToString()
        {
            return string.Format("AcousticDeviceUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from AcousticDeviceUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(AcousticDeviceUID) };
            types.AddRange(BeaconDeviceUID.GetDerivedTypes());
            return types;
        }
    }
}
