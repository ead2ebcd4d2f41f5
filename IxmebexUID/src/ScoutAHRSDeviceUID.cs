using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the ScoutAHRS device category
	/// </summary>
	[Serializable]
	public class ScoutAHRSDeviceUID : PitchRollDeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the ScoutAHRSDeviceUID class
		/// </summary>
		public ScoutAHRSDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ScoutAHRSDeviceUID class using a long value
		/// </summary>
		public ScoutAHRSDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ScoutAHRSDeviceUID class using a UIDType value
		/// </summary>
		public ScoutAHRSDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 6 UIDs.
		/// </summary>
		public static string Name
		{
			// Name here hides PitchRollDeviceUID.Name. Code typed as the base class still reads
			// "PitchRoll".
			get
			{
				// The category text is not the same as the class name, so lookups must use this
				// exact string.
				return "Scout USBL";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 of the value. This override replaces the
			// base class's prefix.
			return string.Format("ScoutAHRSDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// This override repeats the base logic. GetType() already yields this type, so the
			// hash is the same either way.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from ScoutAHRSUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type, with no parent. PitchRollDeviceUID's list adds it.
			return new List<Type>() { typeof(ScoutAHRSDeviceUID) };
		}
	}

}
