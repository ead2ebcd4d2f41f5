using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 6 UIDs for the SignalTower device category
	/// </summary>
	[Serializable]
	public class SignalTowerDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the SignalTowerDeviceUID class
		/// </summary>
		public SignalTowerDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the SignalTowerDeviceUID class using a long value
		/// </summary>
		public SignalTowerDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SignalTowerDeviceUID class using a UIDType value
		/// </summary>
		public SignalTowerDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 6 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static and is read from the type.
			get
			{
				// The category string has a space, so it does not match the class name.
				return "Signal Tower";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("SignalTowerDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so all instances collide and the value is not part
			// of the hash.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from SignalTowerUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. Any subclass must be added here to be grouped with
			// it.
			return new List<Type>() { typeof(SignalTowerDeviceUID) };
		}
	}

}
