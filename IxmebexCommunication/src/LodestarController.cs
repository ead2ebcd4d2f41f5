using System.Collections.Generic;
using Ixmebex.Helpers;
using Ixmebex.Communication;
using System;

using Ixmebex.UID;

namespace Ixmebex.Communication
{
	/// <summary>
	/// This class provides arrays of ICommunicationDevice objects on demand. Specifically which Apps want Lodestar communication channels.
	/// </summary>
	public class LodestarController : MarshalByRefObject, ICommunicationsController
	{
		// list of Lodestar comm device.
		private List<ICommunicationDevice> m_LodestarCommsList = new List<ICommunicationDevice>();
        /// <summary>
        /// A marshalled class although it does not reference a remote type
        /// Needed so when we Unmarshall Components you get an instance that does not point across and appdomain etc.
        /// Keeping references to an other app etc.
        /// </summary>
        public LodestarController()
        { }

        /// <summary>
        /// We make this infinite so while servicing the Unmarshalled class and now doing work we do not get lifetime problems.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // Returning null gives an infinite remoting lease, so the object is not collected
            // while remote callers still hold it.
            return null;
        }

		/// <summary>
		/// This function is to remove the device from the datalistener when port is deleted.
		/// </summary>
		/// <param name="iLodestarComms"></param>
		public void RemoveLodestarComms(ICommunicationDevice iLodestarComms)
		{
			int n32_Index = -1;

			// Matches by name, not by reference. If no name matches, the index ends on the last
			// entry.
			foreach (ICommunicationDevice iTemp in m_LodestarCommsList)
			{
				++n32_Index;
				if (iTemp.GetName() == iLodestarComms.GetName())
					break;
			}

			// The name is checked again because the loop leaves the index on the last entry even
			// when nothing matched.
			if (n32_Index != -1 && m_LodestarCommsList[n32_Index].GetName() == iLodestarComms.GetName())
			{
				m_LodestarCommsList.RemoveAt(n32_Index);
			}
		}

		/// <summary>
		/// This function is called when a Lodestar device is connected (or) it is added into the devices from BoardControl.
		/// </summary>
		/// <param name="iLodestarComms"></param>
		public void AddLodestarComms(ICommunicationDevice iLodestarComms)
		{
			// The membership check uses reference equality, so a different object with the same
			// name is added as a new entry.
			if (m_LodestarCommsList.Contains(iLodestarComms) == false)
				m_LodestarCommsList.Add(iLodestarComms);
			else
			{
				int n32_Index = -1;

				// this is added when device is connected
				foreach (ICommunicationDevice iTemp in m_LodestarCommsList)
				{
					++n32_Index;
					if (iTemp.GetName() == iLodestarComms.GetName())
						break;
				}

				if (n32_Index > 0)
				{
					m_LodestarCommsList[n32_Index] = iLodestarComms;
				}
			}
		}

        // in the closing of the application (or) after project is loaded, this function is called
		/// <summary>
		/// This function is called when device is disconnected or when application is closed.
		/// Cleaning the list after closing the comms connection.
		/// </summary>
		public void ClearLodestarController()
		{
			if (m_LodestarCommsList.Count > 0)
			{
				// Every device is closed before the list is emptied.
				for (var n32_Index = 0; n32_Index < m_LodestarCommsList.Count; n32_Index++)
				{
					m_LodestarCommsList[n32_Index].Close();
					m_LodestarCommsList[n32_Index] = null;
				}

				m_LodestarCommsList.Clear();
			}
		}

		/// <summary>
		/// This function is called from the Command Port Selector in the project, to display list of ports.
		/// all the devices that are detected (or) just listed yet to be, connected are displayed.
		/// </summary>
		/// <returns></returns>
		public List<string> GetAvailablePorts()
		{
			List<string> sList = new List<string>();

			foreach (ICommunicationDevice iTemp in m_LodestarCommsList)
			{
				sList.Add(iTemp.GetName());
			}

			return sList;
		}

		public List<String> GetAvailablePorts(string sPortType)
		{
			List<string> sList = new List<string>();

			// Only the "Lodestar" port type returns any names; any other type gives an empty list.
			if (sPortType == "Lodestar")
				sList = GetAvailablePorts();

			return sList;
		}

		/// <summary>
		/// This function is the connect to the Lodestar comms through the Comund Port Selector
		/// </summary>
		/// <param name="sPort"></param>
		/// <param name="itp"></param>
		/// <param name="bHighPriority"></param>
		/// <returns></returns>
        public ICommunicationDevice GetPort(string sPort, Ixmebex.Time.ITimeProvider itp, bool bHighPriority = false)
		{
			ICommunicationDevice iConnectedPort = null;

			foreach (ICommunicationDevice iDevice in m_LodestarCommsList)
			{
				if (iDevice.GetName() == sPort)
				{
					iConnectedPort = iDevice;
					break;
				}
			}

			return iConnectedPort;
		}

		// this function is used to debug
		public override string ToString()
		{
			return string.Format("Lodestar Resource Provider");
		}
	}
}
