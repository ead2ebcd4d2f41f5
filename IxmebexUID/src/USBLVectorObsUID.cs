using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// USBL GPS Range Observation UID - backwards compatible with API Extra v5
	/// </summary>
	[Serializable]
	public class USBLVectorObsUID : ObservationUID
	{

		/// <summary>
		/// Initializes a new instance of the USBLVectorObsUID class
		/// </summary>
		public USBLVectorObsUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the USBLVectorObsUID class using a long value
		/// </summary>
		public USBLVectorObsUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the USBLVectorObsUID class using a UIDType value
		/// </summary>
		public USBLVectorObsUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the category name of this UID class
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// CategoryName is the grouping key, and Name returns it.
				return "USBLVectorObs";
			}
		}

		/// <summary>
		/// Returns the name of this UID class
		/// </summary>
		public static string Name
		{
			get
			{
				// Name passes CategoryName through.
				return CategoryName;
			}
		}
		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("USBLVectorObsUID: {0}", ValueAsBase64String());
		}
		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so the value plays no part in it.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from USBLVectorObsUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. ObservationUID includes it through a direct call.
			return new List<Type>() { typeof(USBLVectorObsUID) };
		}
	}

}
