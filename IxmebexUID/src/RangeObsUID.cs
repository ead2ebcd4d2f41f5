using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// API Extra v5 uid for observation data objects. Within its API Extra v5 UIDs are strictly partitioned from other data object UIDs
	/// </summary>
	[Serializable]
	public class RangeObsUID : ObservationUID
	{

		/// <summary>
		/// Initializes a new instance of the RangeObsUID class
		/// </summary>
		public RangeObsUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the RangeObsUID class using a long value
		/// </summary>
		public RangeObsUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the RangeObsUID class using a UIDType value
		/// </summary>
		public RangeObsUID(UIDType tUID) : base(tUID)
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
				return "RangeObs";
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
			return string.Format("RangeObsUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash comes from the runtime type's name, so the LBL and USBL subtypes each hash
			// differently.
			return GetType().ToString().GetHashCode();
		}

		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from RangeObsUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// The list gives this type, then the LBL subtree, then the USBL subtree: three entries
			// in that order.
			List<Type> types = new List<Type>() { typeof(RangeObsUID) };
			// Add all derived types
			types.AddRange(Ixmebex.UID.LBLRangeObsUID.GetDerivedTypes());
			// Each subtree call returns its own list, which is copied in here.
			types.AddRange(Ixmebex.UID.USBLRangeObsUID.GetDerivedTypes());
			// ObservationUID.GetDerivedTypes adds this list as one block.
			return types;
		}
	}

}
