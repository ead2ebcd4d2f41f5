using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the VirtualBeacon device category
	/// </summary>
	[Serializable]
	public class VirtualBeaconDeviceUID : BeaconDeviceUID
	{
		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// VirtualBeaconDeviceUID declares no Name, GetStaticHashCode or GetDerivedTypes of its
			// own. Reading VirtualBeaconDeviceUID.Name gives the inherited value from
			// BeaconDeviceUID.
			return string.Format("VirtualBeaconDeviceUID: {0}", ValueAsBase64String());
		}
	}


	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the Beacon device category
	/// </summary>
	[Serializable]
	public class BeaconDeviceUID : AcousticDeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the BeaconDeviceUID class
		/// </summary>
		public BeaconDeviceUID() { }

		/// <summary>
		/// Initializes a new instance of the BeaconDeviceUID class using a long value
		/// </summary>
		public BeaconDeviceUID(long nValue) : base(nValue) { }

		/// <summary>
		/// Initializes a new instance of the BeaconDeviceUID class using a UIDType value
		/// </summary>
		public BeaconDeviceUID(UIDType tUID) : base(tUID) { }


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static and hides rather than overrides, so the value depends on the type
			// named at the call site.
			get { return "Beacon"; }
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>
		public override string ToString()
		{
			// The text is the fixed prefix plus the Base64 of the value. Each class keeps its own
			// prefix, so two UIDs with the same value print differently.
			return string.Format("BeaconDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// GetType() gives the runtime type, so this call on a subclass instance hashes the
			// subclass name, not "BeaconDeviceUID".
			return GetType().ToString().GetHashCode();
		}

		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from BeaconUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// VirtualBeaconDeviceUID is named by its type: it declares no GetDerivedTypes, so
			// calling it would come back here.
			return new List<Type>() { typeof(BeaconDeviceUID), typeof(VirtualBeaconDeviceUID) };
		}
	}

}
