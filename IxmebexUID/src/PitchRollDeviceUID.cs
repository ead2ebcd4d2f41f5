using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the PitchRoll device category
	/// </summary>
	[Serializable]
	public class PitchRollDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the PitchRollDeviceUID class
		/// </summary>
		public PitchRollDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PitchRollDeviceUID class using a long value
		/// </summary>
		public PitchRollDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PitchRollDeviceUID class using a UIDType value
		/// </summary>
		public PitchRollDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the reserved UID which is communicated from a device to UIDManager if the UID has not yet been set, backwards compatible with ApiExtra 6 UIDs.
		/// </summary>
		public static PitchRollDeviceUID Internal
		{
			// A new instance is built on every read, so no two callers share the same object.
			get
			{
				// The reserved value -4 marks a UID the device has not yet set. Normal UIDs must
				// not use it.
				return new PitchRollDeviceUID(-4);
			}
		}

		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 6 UIDs.
		/// </summary>
		public static string Name
		{
			get
			{
				// ScoutAHRSDeviceUID declares its own static Name, which hides this one for code
				// that names that type.
				return "PitchRoll";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("PitchRollDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// GetType() is the runtime type, so a ScoutAHRSDeviceUID instance hashes its own name
			// through its own override.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from PitchRollUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			List<Type> types = new List<Type>() { typeof(PitchRollDeviceUID) };
			types.AddRange(ScoutAHRSDeviceUID.GetDerivedTypes());
			return types;
		}
	}

}
