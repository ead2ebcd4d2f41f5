using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the AlarmReport device category
	/// </summary>
	[Serializable]
	public class AlarmReportDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the AlarmReportDeviceUID class
		/// </summary>
		public AlarmReportDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the AlarmReportDeviceUID class using a long value
		/// </summary>
		public AlarmReportDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AlarmReportDeviceUID class using a UIDType value
		/// </summary>
		public AlarmReportDeviceUID(UIDType tUID) : base(tUID)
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
				// The category string has a space, so it does not match the class name.
				return "Alarm Report";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 of the value.
			return string.Format("AlarmReportDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash comes from the type name alone, so all AlarmReportDeviceUID instances share
			// it.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from AlarmReportUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is made on every call.
			return new List<Type>() { typeof(AlarmReportDeviceUID) };
		}
	}

}
