using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// API Extra v5 uid for observation data objects. Within its API Extra v5 UIDs are strictly partitioned from other data object UIDs
	/// </summary>
	[Serializable]
	public class ObservationUID : DataObjectUID
	{

		/// <summary>
		/// Initializes a new instance of the ObservationUID class
		/// </summary>
		public ObservationUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ObservationUID class using a long value
		/// </summary>
		public ObservationUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ObservationUID class using a UIDType value
		/// </summary>
		public ObservationUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the category name of this UID class
		/// </summary>
		public static string CategoryName
		{
			get
			{
				// This string is the grouping key for the whole observation tree. Name returns the
				// same value.
				return "Observation";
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
			// The output is the prefix and the Base64 text of the value. Subclasses replace the
			// prefix with their own.
			return string.Format("ObservationUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the runtime type's name, so each observation subtype gets its own
			// hash.
			return GetType().ToString().GetHashCode();
		}

		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from ObservationUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This type comes first, then each subtree in the order listed below, depth first. For
			// example, the range subtree adds RangeObsUID, LBLRangeObsUID and USBLRangeObsUID as a
			// block. The result has 21 entries: this type, 3 from the range subtree and 17
			// single-type lists.
			List<Type> types = new List<Type>() { typeof(ObservationUID) };
			// Add all derived types
			types.AddRange(Ixmebex.UID.RangeObsUID.GetDerivedTypes());
			// Nothing removes duplicates, so a type reachable through two entries would appear
			// twice.
			types.AddRange(Ixmebex.UID.USBLVectorObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.AccelerationObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.DisplacementObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.DepthObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.HeadingObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.PitchRollObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.PitchRollHeadingObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.LatLongObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.GridPositionObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.VelocityObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.PressureObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.SalinityObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.SpeedObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.TemperatureObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.SoundSpeedObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.NoiseObsUID.GetDerivedTypes());
			types.AddRange(Ixmebex.UID.ERAObsUID.GetDerivedTypes());
			// Each call builds a fresh list, so callers may change it freely.
			return types;
		}
	}

}
