using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the PAN device category
	/// </summary>
	[Serializable]
	public class PANDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the PANDeviceUID class
		/// </summary>
		public PANDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PANDeviceUID class using a long value
		/// </summary>
		public PANDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PANDeviceUID class using a UIDType value
		/// </summary>
		public PANDeviceUID(UIDType tUID) : base(tUID)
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
				// Here the category string matches the class name prefix.
				return "PAN";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("PANDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash comes from the type name alone, not the value, so all PANDeviceUID
			// instances share it.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from PANUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is made on each call.
			return new List<Type>() { typeof(PANDeviceUID) };
		}
	}

}
