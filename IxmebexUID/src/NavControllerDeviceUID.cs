using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the NavController device category
	/// </summary>
	[Serializable]
	public class NavControllerDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the NavControllerDeviceUID class
		/// </summary>
		public NavControllerDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the NavControllerDeviceUID class using a long value
		/// </summary>
		public NavControllerDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the NavControllerDeviceUID class using a UIDType value
		/// </summary>
		public NavControllerDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the category name of this UID type, used for UID grouping in the UIDManager.
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// This short grouping key is not the same as the class name or the ToString
				// prefix.
				return "NSH";
			}
		}

		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			get
			{
				// Name returns CategoryName, so both give the same key.
				return CategoryName;
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The ToString prefix is not the class name. Code that parses this text must expect
			// this prefix.
			return string.Format("NavigationSensorHubDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from NavControllerUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is made on each call.
			return new List<Type>() { typeof(NavControllerDeviceUID) };
		}
	}

}
