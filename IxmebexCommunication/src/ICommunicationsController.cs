using System.Collections.Generic;
using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Lists a family of ports and opens them as devices.
    /// </summary>
    public interface ICommunicationsController
    {
        /// <summary>The names of the ports this controller offers.</summary>
        List<string> GetAvailablePorts();

        /// <summary>The names of the ports of the given type.</summary>
        List<string> GetAvailablePorts(string sPortType);

        /// <summary>Opens the named port, or returns null when it is not one of this controller's.</summary>
        ICommunicationDevice GetPort(string sPort, ITimeProvider itp, bool bHighPriority = false);
    }
}
