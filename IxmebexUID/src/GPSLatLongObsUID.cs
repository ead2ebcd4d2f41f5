using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// API Extra v5 uid for observation data objects. Within its API Extra v5 UIDs are strictly partitioned from other data object UIDs
	/// </summary>
	[Serializable]
	public class GPSLatLongObsUID : LatLongObsUID
	{

		/// <summary>
		/// Initializes a new instance of the GPSLatLongObsUID class
		/// </summary>
		public GPSLatLongObsUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the GPSLatLongObsUID class using a long value
		/// </summary>
		public GPSLatLongObsUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GPSLatLongObsUID class using a UIDType value
		/// </summary>
		public GPSLatLongObsUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the category name of this UID class
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// This CategoryName hides LatLongObsUID.CategoryName, and Name here returns this
				// value.
				return "GPSLatLongObs";
			}
		}

		/// <summary>
		/// Returns the name of this UID class
		/// </summary>
		public static string Name
		{
			get
			{
				// Name passes this class's CategoryName through, not the base class's.
				return CategoryName;
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("GPSLatLongObsUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so it differs from the LatLongObsUID hash.
			return GetType().ToString().GetHashCode();
		}

		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from GPSLatLongObsUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, and a new list is returned on each call.
			return new List<Type>() { typeof(GPSLatLongObsUID) };
		}
	}

}
