using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the SystemStatus device category
	/// </summary>
	[Serializable]
	public class SystemStatusDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the SystemStatusDeviceUID class
		/// </summary>
		public SystemStatusDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SystemStatusDeviceUID class using a long value
		/// </summary>
		public SystemStatusDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SystemStatusDeviceUID class using a UIDType value
		/// </summary>
		public SystemStatusDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static, so it hides rather than overrides.
			get
			{
				// The category string has a space, so it must be matched exactly where Name is
				// used as a key.
				return "System Status";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("SystemStatusDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so the UID value plays no part in it.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from SystemStatusUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is returned on each call.
			return new List<Type>() { typeof(SystemStatusDeviceUID) };
		}
	}

}
