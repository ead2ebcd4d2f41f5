using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// API Extra v5 uid for observation data objects. Within its API Extra v5 UIDs are strictly partitioned from other data object UIDs
	/// </summary>
	[Serializable]
	public class LatLongObsUID : ObservationUID
	{

		/// <summary>
		/// Initializes a new instance of the LatLongObsUID class
		/// </summary>
		public LatLongObsUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the LatLongObsUID class using a long value
		/// </summary>
		public LatLongObsUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the LatLongObsUID class using a UIDType value
		/// </summary>
		public LatLongObsUID(UIDType tUID) : base(tUID)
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
				return "LatLongObs";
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
			return string.Format("LatLongObsUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash comes from the runtime type's name, so a GPSLatLongObsUID hashes as its own
			// type.
			return GetType().ToString().GetHashCode();
		}

		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from LatLongObsUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. GPSLatLongObsUID derives from it but is not added
			// here.
			List<Type> types = new List<Type>() { typeof(LatLongObsUID) };
			// A new list is returned on each call.
			return types;
		}
	}

}
