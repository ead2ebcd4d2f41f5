using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the Heading device category
	/// </summary>
	[Serializable]
	public class HeadingDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the HeadingDeviceUID class
		/// </summary>
		public HeadingDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the HeadingDeviceUID class using a long value
		/// </summary>
		public HeadingDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the HeadingDeviceUID class using a UIDType value
		/// </summary>
		public HeadingDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the reserved UID which represents a manually specified heading value.
		/// </summary>
		public static HeadingDeviceUID Manual
		{
			// A new instance is built on each read. Both reserved values below are negative.
			get
			{
				// -2 marks a heading entered by hand. DepthDeviceUID.Manual uses the same number
				// in a different class.
				return new HeadingDeviceUID(-2);
			}
		}

		/// <summary>
		/// Returns the reserved UID which represents a computed heading value.
		/// </summary>
		public static HeadingDeviceUID Computed
		{
			get
			{
				// -3 marks a computed heading. It differs from Manual only by its value.
				return new HeadingDeviceUID(-3);
			}
		}
		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			get
			{
				// Name is static, so each category type gives its own string through the type, not
				// through an instance.
				return "Heading";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 of the value.
			return string.Format("HeadingDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash comes from the type name only, so Manual, Computed and real devices all
			// share one hash.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from HeadingUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is made on each call.
			return new List<Type>() { typeof(HeadingDeviceUID) };
		}
	}

}
