using System.Collections.Generic;
using System.IO.Ports;
using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Lists this PC's serial ports and opens them as StandardSerial devices.
    /// </summary>
    public class SerialController : ICommunicationsController
    {
        /// <summary>The names of this PC's serial ports.</summary>
        public List<string> GetAvailablePorts()
        {
            return new List<string>(SerialPort.GetPortNames());
        }

        /// <summary>This PC's serial ports for the type "Serial", else none.</summary>
        public List<string> GetAvailablePorts(string sPortType)
        {
            return sPortType.ToUpper() == "SERIAL" ? GetAvailablePorts() : new List<string>();
        }

        /// <summary>Opens the named port; throws when it cannot be opened.</summary>
        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp, bool bHighPriority = false)
        {
            return new StandardSerial(sPort, bHighPriority);
        }

        /// <summary>A description of this controller.</summary>
        public override string ToString()
        {
            return "Serial Resource Provider";
        }
    }
}
