/*
 * Empty serializable settings class with only a parameterless constructor.
 */
using System.Runtime.CompilerServices;
using System;

namespace Ixmebex.Communication
{
	[Serializable]
	public class DeviceCommunicationsSettings
    {
        public DeviceCommunicationsSettings()
        { }
	}
}
