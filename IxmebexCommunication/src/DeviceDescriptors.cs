/*
 * Holds one static read-only suffix string, " (iWAND)", with a leading space.
 */
namespace Ixmebex.Communication
{
	public class DeviceDescriptors
	{
        public static readonly string s__iWANDDescriptor = " (iWAND)";
	}
}
