using System;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Progress of an XModem upload: the share sent and acknowledged, and 0 or the error that ended
    /// the upload (see XModem.XmodemTransmit).
    /// </summary>
    public class XModemStatusEventArgs : EventArgs
    {
        /// <summary>Progress and error code.</summary>
        public XModemStatusEventArgs(double dPercentageComplete, int nError)
        {
            PercentageComplete = dPercentageComplete;
            Error = nError;
        }

        /// <summary>0 to 100.</summary>
        public double PercentageComplete { get; }

        /// <summary>0, or the negative result of XmodemTransmit.</summary>
        public int Error { get; }
    }
}
