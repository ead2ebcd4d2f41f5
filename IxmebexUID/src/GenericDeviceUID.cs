using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the Generic device category
	/// </summary>
	[Serializable]
	public class GenericDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the GenericDeviceUID class
		/// </summary>
		public GenericDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the GenericDeviceUID class using a long value
		/// </summary>
		public GenericDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GenericDeviceUID class using a UIDType value
		/// </summary>
		public GenericDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the category name of this UID type, used for UID grouping in the UIDManager.
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// CategoryName is the grouping key, and Name returns the same value.
				return "Generic";
			}
		}

		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			get
			{
				// Name passes CategoryName through, so the two always agree.
				return CategoryName;
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("GenericDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so every GenericDeviceUID hashes the same.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from GenericUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. A subclass must be added here to be included.
			return new List<Type>() { typeof(GenericDeviceUID) };
		}
	}

}
