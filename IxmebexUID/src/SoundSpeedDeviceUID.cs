using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the SoundSpeed device category
	/// </summary>
	[Serializable]
	public class SoundSpeedDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the SoundSpeedDeviceUID class
		/// </summary>
		public SoundSpeedDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SoundSpeedDeviceUID class using a long value
		/// </summary>
		public SoundSpeedDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SoundSpeedDeviceUID class using a UIDType value
		/// </summary>
		public SoundSpeedDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static, so it is reached through the type with no virtual dispatch.
			get
			{
				// The category string has a space, so lookups by Name must match it exactly.
				return "Sound Speed";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 form of the value.
			return string.Format("SoundSpeedDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so every SoundSpeedDeviceUID instance has the same
			// hash code.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from SoundSpeedUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is built on every call.
			return new List<Type>() { typeof(SoundSpeedDeviceUID) };
		}
	}

}
