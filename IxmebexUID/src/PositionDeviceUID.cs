using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the Position device category
	/// </summary>
	[Serializable]
	public class PositionDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the PositionDeviceUID class
		/// </summary>
		public PositionDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PositionDeviceUID class using a long value
		/// </summary>
		public PositionDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the PositionDeviceUID class using a UIDType value
		/// </summary>
		public PositionDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static, so it is resolved from the type at compile time with no virtual
			// dispatch.
			get
			{
				// This category string is not the same as the class name. Grouping or lookup by
				// Name must match this text exactly.
				return "GNSS";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the fixed prefix and the Base64 form of the value.
			return string.Format("PositionDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash depends only on the type name, so all PositionDeviceUID instances share one
			// hash. This keeps the value out of the hash.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from PositionUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is built on every call, so callers
			// may change it freely.
			return new List<Type>() { typeof(PositionDeviceUID) };
		}
	}

}
