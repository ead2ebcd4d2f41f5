using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
    /// <summary>
    /// The UID of a device. Each device category derives from it.
    /// </summary>
    [Serializable]
    public class DeviceUID : BaseUID
    {
        /// <summary>
        /// Initializes a new instance of the DeviceUID class
        /// </summary>
        public DeviceUID()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceUID class using a long value
        /// </summary>
        public DeviceUID(long nValue) : base(nValue)
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceUID class using a UIDType value
        /// </summary>
        public DeviceUID(UIDType tUID) : base(tUID)
        {
        }

        /// <summary>
        /// Returns the category name of this UID class
        /// </summary>
        public static string CategoryName
        {
            get { return "Device"; }
        }

        /// <summary>
        /// Returns the name of this UID class
        /// </summary>
        public static string Name
        {
            get { return CategoryName; }
        }

        /// <summary>
        /// Gets a string representation of the current UID
        /// </summary>
        public override string ToString()
        {
            return string.Format("DeviceUID: {0}", ValueAsBase64String());
        }

        /// <summary>
        /// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
        /// </summary>
        /// <returns>A list of the types derived from DeviceUID</returns>
        public static List<Type> GetDerivedTypes()
        {
            List<Type> types = new List<Type>() { typeof(DeviceUID) };
            types.AddRange(AlarmReportDeviceUID.GetDerivedTypes());
            types.AddRange(DeploymentMachineDeviceUID.GetDerivedTypes());
            types.AddRange(DepthDeviceUID.GetDerivedTypes());
            types.AddRange(ERA_DeviceUID.GetDerivedTypes());
            types.AddRange(GenericDeviceUID.GetDerivedTypes());
            types.AddRange(GuidanceDeviceUID.GetDerivedTypes());
            types.AddRange(HeadingDeviceUID.GetDerivedTypes());
            types.AddRange(INSDeviceUID.GetDerivedTypes());
            types.AddRange(NavControllerDeviceUID.GetDerivedTypes());
            types.AddRange(PANDeviceUID.GetDerivedTypes());
            types.AddRange(PitchRollDeviceUID.GetDerivedTypes());
            types.AddRange(PositionDeviceUID.GetDerivedTypes());
            types.AddRange(RCDDeviceUID.GetDerivedTypes());
            types.AddRange(ReportDeviceUID.GetDerivedTypes());
            types.AddRange(SignalTowerDeviceUID.GetDerivedTypes());
            types.AddRange(SoundSpeedDeviceUID.GetDerivedTypes());
            types.AddRange(SystemStatusDeviceUID.GetDerivedTypes());
            types.AddRange(TODDeviceUID.GetDerivedTypes());
            types.AddRange(AcousticDeviceUID.GetDerivedTypes());
            types.AddRange(TransceiverDeviceUID.GetDerivedTypes());
            return types;
        }
    }
}
