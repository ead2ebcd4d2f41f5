using System;
using System.Collections.Generic;

namespace Ixmebex.UID
{
	/// <summary>
	/// Represents a device UID which is backwards compatible with ApiExtra 5 UIDs for the DeploymentMachine device category
	/// </summary>
	[Serializable]
	public class DeploymentMachineDeviceUID : DeviceUID
	{

		/// <summary>
		/// Initializes a new instance of the DeploymentMachineDeviceUID class
		/// </summary>
		public DeploymentMachineDeviceUID()
		{
		}

		/// <summary>
		/// Initializes a new instance of the DeploymentMachineDeviceUID class using a long value
		/// </summary>
		public DeploymentMachineDeviceUID(long nValue) : base(nValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the DeploymentMachineDeviceUID class using a UIDType value
		/// </summary>
		public DeploymentMachineDeviceUID(UIDType tUID) : base(tUID)
		{
		}


		/// <summary>
		/// Returns the name of this device category, backwards compatible with ApiExtra 5 UIDs.
		/// </summary>
		public static string Name
		{
			// Name is static, so it is resolved from the type at the call site.
			get
			{
				// The category text is shorter than the class name, so lookups must use this exact
				// string.
				return "Deployment";
			}
		}

		/// <summary>
		/// Gets a string representation of the current UID
		/// </summary>		
		public override string ToString()
		{
			// The output is the prefix and the Base64 text of the value.
			return string.Format("DeploymentMachineDeviceUID: {0}", ValueAsBase64String());
		}

		/// <summary>
		/// This method is required as .NET will hash the object type with the UID value otherwise
		/// </summary>
		/// <returns>A .NET hash code</returns>
		public override int GetStaticHashCode()
		{
			// The hash uses only the type name, so instances with different values still collide.
			return GetType().ToString().GetHashCode();
		}
		/// <summary>
		/// List all the UID types which derive from the UID type tree represented by the fully-qualified type 'this'.
		/// </summary>
		/// <returns>A list of the types derived from DeploymentMachineUID</returns>
		public static List<Type> GetDerivedTypes()
		{
			// This list holds only this type. A subclass must be added here to be grouped with it.
			return new List<Type>() { typeof(DeploymentMachineDeviceUID) };
		}
	}

}
