using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the Report device category
	/// </summary>
	[Serializable]
	public class ReportDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the ReportDeviceUID class
		/// </summary>
		public ReportDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ReportDeviceUID class using a long value
		/// </summary>
		public ReportDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ReportDeviceUID class using a UIDType value
		/// </summary>
		public ReportDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the category name of this UID type, used for UID grouping in the UIDManager.
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// CategoryName is the key used for grouping, and Name returns this same string.
				return "Report";
			}
		}

		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			get
			{
				// Name passes CategoryName through, so editing the category also changes Name.
				return CategoryName;
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("ReportDeviceUID: {0}", ValueAsBase64String());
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
		/// <returns>A list of the types derived from ReportUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. A subclass must be added here to be grouped with it.
			return new List<Type>() { typeof(ReportDeviceUID) };
		}
	}

}
