using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the Depth device category
	/// </summary>
	[Serializable]
	public class DepthDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the DepthDeviceUID class
		/// </summary>
		public DepthDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the DepthDeviceUID class using a long value
		/// </summary>
		public DepthDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the DepthDeviceUID class using a UIDType value
		/// </summary>
		public DepthDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the reserved UID which represents a manually specified depth value.
		/// </summary>
		public static DepthDeviceUID Manual
		{
			// A new instance is built on each read.
			get
			{
				// -2 marks a depth entered by hand. HeadingDeviceUID.Manual uses the same number,
				// so the type is what tells them apart.
				return new DepthDeviceUID(-2);
			}
		}

		/// <summary>
		/// Returns the reserved UID which represents a manually computed depth value.
		/// </summary>
		public static DepthDeviceUID Computed
		{
			get
			{
				// -3 is the second reserved value and sits next to Manual's -2.
				return new DepthDeviceUID(-3);
			}
		}
		/// <summary>
		/// Returns the category name of this UID type, used for UID grouping in the UIDManager.
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// CategoryName is the source string. Name returns it, so changing it here changes
				// both.
				return "Depth";
			}
		}
		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			get
			{
				// Name passes CategoryName through, so the two cannot drift apart.
				return CategoryName;
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("DepthDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so Manual, Computed and device UIDs share one
			// hash.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from DepthUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is returned on each call.
			return new List<Type>() { typeof(DepthDeviceUID) };
		}
	}

}
