using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the RCD device category
	/// </summary>
	[Serializable]
	public class RCDDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the RCDDeviceUID class
		/// </summary>
		public RCDDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the RCDDeviceUID class using a long value
		/// </summary>
		public RCDDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the RCDDeviceUID class using a UIDType value
		/// </summary>
		public RCDDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static and is read through the type.
			get
			{
				// The category text is not the same as the class name, so grouping by Name uses
				// this exact word.
				return "Remote";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("RCDDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash depends only on the type name, so every RCDDeviceUID gives the same value.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from RCDUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. A subclass must be added here to be found.
			return new List<Type>() { typeof(RCDDeviceUID) };
		}
	}

}
