using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the INS device category
	/// </summary>
	[Serializable]
	public class INSDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the INSDeviceUID class
		/// </summary>
		public INSDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the INSDeviceUID class using a long value
		/// </summary>
		public INSDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the INSDeviceUID class using a UIDType value
		/// </summary>
		public INSDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 6 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static and is read from the type.
			get
			{
				// The category text has no link to the class name, so lookups must use this exact
				// string.
				return "Lodestar USBL";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("INSDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash comes from the type name only, not from the value.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from INSUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is made on each call.
			return new List<Type>() { typeof(INSDeviceUID) };
		}
	}

}
