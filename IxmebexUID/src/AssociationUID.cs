using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// API Extra v5 uid for data object associations. Within its API Extra v5 UIDs are strictly partitioned from other data object UIDs
	/// </summary>
	[Serializable]
	public class AssociationUID : DataObjectUID
	{

		/// <summary>
		/// Initializes a new instance of the AssociationUID class
		/// </summary>
		public AssociationUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the AssociationUID class using a long value
		/// </summary>
		public AssociationUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AssociationUID class using a UIDType value
		/// </summary>
		public AssociationUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the category name of this UID class
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// This is the grouping key for associations, which stand apart from observations.
				// Name returns the same string.
				return "Association";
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
			return string.Format("AssociationUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so all AssociationUID instances share it.
			return GetType().ToString().GetHashCode();
		}

		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from AssociationUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// There are no subtypes here, so the list holds only this type.
			List<Type> types = new List<Type>() { typeof(AssociationUID) };
			// A new list is returned on each call.
			return types;
		}
	}

}
