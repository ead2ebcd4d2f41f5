using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// The management connection of a Navigation Sensor Hub: plain text commands and replies (and
    /// XModem uploads) over TCP. It connects when the hub calls Connect.
    /// </summary>
    public class NCUDataPort : AsynchronousNetworkClient
    {
        /// <summary>
        /// A connection not yet made; a high priority one receives on a thread of above normal
        /// priority.
        /// </summary>
        public NCUDataPort(bool bHighPriority, ITimeProvider itp)
            : base(bHighPriority)
        {
        }
    }
}
