using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the ERA device category
	/// </summary>
	[Serializable]
	public class ERA_DeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the ERA_DeviceUID class
		/// </summary>
		public ERA_DeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the ERA_DeviceUID class using a long value
		/// </summary>
		public ERA_DeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ERA_DeviceUID class using a UIDType value
		/// </summary>
		public ERA_DeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the reserved UID which is communicated from a device to UIDManager if the UID has not yet been set, backwards compatible with ApiExtra 6 UIDs.
		/// </summary>
		public static ERA_DeviceUID Internal
		{
			// Every read builds a new object that holds the reserved value.
			get
			{
				// -4 is the reserved "not yet set" value, the same number used by
				// PitchRollDeviceUID.Internal. The class type is what tells the two apart.
				return new ERA_DeviceUID(-4);
			}
		}

		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 6 UIDs.
		/// </summary>
		public static string Name
		{
			get
			{
				// Name is static and hides any inherited member of the same name. It does not
				// override it.
				return "ERA";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The prefix keeps the underscore that is in the class name.
			return string.Format("ERA_DeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so every ERA_DeviceUID hashes the same whatever
			// its value.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from ERAUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. The whole tree would need to be listed here if
			// subclasses are added.
			return new List<Type>() { typeof(ERA_DeviceUID) };
		}
	}

}
