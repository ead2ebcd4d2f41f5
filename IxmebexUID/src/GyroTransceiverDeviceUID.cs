namespace Ixmebex.UID
{
	using System;
	using System.Collections.Generic;
	
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the GyroTransceiver device category
	/// </summary>
	[Serializable]
	public class GyroTransceiverDeviceUID : TransceiverDeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the GyroTransceiverDeviceUID class
		/// </summary>
		public GyroTransceiverDeviceUID()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the GyroTransceiverDeviceUID class using a long value
		/// </summary>
		public GyroTransceiverDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the GyroTransceiverDeviceUID class using a UIDType value
		/// </summary>
		public GyroTransceiverDeviceUID(UIDType tUID) : base(tUID)
		{
		}
		
		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static, so it is read through the type and a derived class hides it instead
			// of overriding it.
			get
			{
				// This category text differs from the class name, so lookups by Name must use this
				// exact string.
				return "GyroTransceiver";
			}
		}
		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the fixed prefix followed by the Base64 text of the UID value. Code
			// that parses this text depends on the prefix staying the same.
			return string.Format("GyroTransceiverDeviceUID: {0}", ValueAsBase64String());
		}
		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash is taken from the type name alone, so every GyroTransceiverDeviceUID
			// returns the same value whatever UID it holds. String hash codes from .NET are only
			// certain to be the same within one process run.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from GyroTransceiverUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. A subclass added later must be added here, or
			// lookups by category will not find it.
			return new List<Type>() { typeof(GyroTransceiverDeviceUID) };
		}
	}
}
