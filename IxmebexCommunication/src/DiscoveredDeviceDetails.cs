using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;

namespace Ixmebex.Communication
{
	/// <summary>
	/// Carries one decoded identify message, plus discovery bookkeeping such as first and last seen
	/// times and the message count.
	/// </summary>
	[Serializable]
	public class  DiscoveredDeviceDetails : EventArgs
	{
		public enum EDeviceConnectionStatus
		{
			Unknown				= 0,
			FirstSeen			= 1,
			Online				= 2,
			Offline				= 3,
			Reconfigured		= 4
		}

		/// <summary>
		/// DecodeFromBytes stops early unless the protocol version and manufacturer fields equal
		/// these strings exactly.
		/// </summary>
		const string m_szREFERENCE_PROTOCOL_VERSION = "1.0";
		const string m_szREFERENCE_MANUFACTURER_NAME = "Ixmebex";
		const int m_n32_MESSAGETYPEIDENTIFY = 0;
		public enum EDeviceTypes
		{
			Unknown = -1,
			IxmebexPC = 8026,
			HPT = 8142,
			Lodestar = 8084
		}
		public enum EDeviceStatus
		{
			Unknown = -1,
			InBootloader = 0,
			CommandPortNotConnected = 1,
			CommandPortConnected = 2,
			Offline = 3
		}

		// Instance Details of the Lodestar, could be of different instruments
		public enum EDeviceInstances_Lodestar
		{
			Unknown						= -1,
			AHRSSurfaceSingleTCVR		= 1,
			AHRSSurfaceDualTCVR			= 0,
			AHRSSubsea1km4Conn			= 11,
			AHRSSubsea1km5Conn			= 1110,
			AHRSSubsea3km5Conn			= 3110,
			AHRSSubsea5km5Conn			= 5310,
		}

		private string m_szProtocolVersion;
		private string m_szManufacturer;
		private EDeviceTypes m_eDeviceType;
		/// <summary>
		/// Stores the raw signed instance value. HPTInstance and LodestarInstance read the same
		/// field in different ways.
		/// </summary>
		private int m_n32_DeviceInstance;
		private EDeviceStatus m_eDeviceStatus;
		private uint m_u32_IxmebexUniqueID;
		private string m_szDeviceName;
		private IPAddress m_oSubnetMask;
		private IPAddress m_oIPAddress;
		private ushort m_u16_TcpPortNumber;
		private bool bMessageValid;
		private DateTime m_oUtcTimeFirstSeen;
		private DateTime m_oUtcTimeLastSeen;
		private int m_n32_NumberOfIdentifyMessagesReceived;
		private EDeviceConnectionStatus m_oConnectionStatus;

		/// <summary>
		/// Stays at -1 until the discovery code assigns a slot.
		/// </summary>
		private int m_n32_DeviceIndex; // hard reference to this within the discover class used for control screen

		// device type property.
		public EDeviceTypes DeviceType
		{
			get { return m_eDeviceType; }
		}

		// Device instance - only for HPT to know which HPT type it is.
		public int HPTInstance
		{
			get { return m_n32_DeviceInstance; }
		}

		// Device instance - only for Lodestar to know which lodestar type it is.
		public EDeviceInstances_Lodestar LodestarInstance
		{
			// Values outside EDeviceInstances_Lodestar cast through unchanged and do not map to a
			// named member.
			get { return (EDeviceInstances_Lodestar)m_n32_DeviceInstance; }
		}

		// device status property.
		public EDeviceStatus DeviceStatus
		{
			get { return m_eDeviceStatus; }
			set { m_eDeviceStatus = value; }
		}

		// Device protocol version property.
		public string ProtocolVersion
		{
			get { return m_szProtocolVersion; }
		}

		// Device manufacturer property.
		public string Manufacturer
		{
			get { return m_szManufacturer; }
		}

		// device ixmebex unique ID property.
		public uint IxmebexUID
		{
			get { return m_u32_IxmebexUniqueID; }
		}

		// UID property too
		private Int64 m_n64_UniqueID;
		public Int64 UniqueID
		{
			get { return m_n64_UniqueID; }
		}


		// Device IP address property.
		public IPAddress DeviceIPAddress
		{
			get { return m_oIPAddress; }
		}

		// Device subnet mask property.
		public IPAddress DeviceSubnetMask
		{
			get { return m_oSubnetMask; }
		}

		// Device name property.
        public string DeviceName
        {
            get { return m_szDeviceName; }
        }

		// Device TCP command port property.
		public ushort TCPCommandPort
		{
			get { return m_u16_TcpPortNumber; }
		}


		// Valid message indicator property.
		public bool IsMessageValid
		{
			get { return bMessageValid; }
		}

		public DateTime UtcTimeFirstSeen
		{
			get { return m_oUtcTimeFirstSeen; }
		}

		public DateTime UtcTimeLastSeen
		{
			get { return m_oUtcTimeLastSeen; }
			set { m_oUtcTimeLastSeen = value; }
		}

		public int NumberOfIdentifyMessagesReceived
		{
			get { return m_n32_NumberOfIdentifyMessagesReceived; }
			set { m_n32_NumberOfIdentifyMessagesReceived = value; }
		}

		public EDeviceConnectionStatus ConnectionStatus
		{
			get { return m_oConnectionStatus; }
			set { m_oConnectionStatus = value; }
		}

		public int DeviceIndex
		{
			get { return m_n32_DeviceIndex; }
			set { m_n32_DeviceIndex = value; }
		}

		// Default ctor - means no more functions need specifying.
		public DiscoveredDeviceDetails()
		{
			m_szProtocolVersion = "0.0";
			m_szManufacturer = "Unknown";
			m_eDeviceType = EDeviceTypes.Unknown;
            m_n32_DeviceInstance = -1;
			m_eDeviceStatus = EDeviceStatus.Unknown;
			m_n64_UniqueID = 0;
			m_u32_IxmebexUniqueID = 0;
			m_szDeviceName = "Unknown";
			m_oSubnetMask = IPAddress.Parse("0.0.0.0");
			m_oIPAddress = IPAddress.Parse("0.0.0.0");
			m_u16_TcpPortNumber = 0;
			m_oUtcTimeFirstSeen = DateTime.UtcNow;
			m_oUtcTimeLastSeen = DateTime.UtcNow;
			m_n32_NumberOfIdentifyMessagesReceived = 0;
			m_oConnectionStatus = EDeviceConnectionStatus.Unknown;	
			m_n32_DeviceIndex = -1;

			bMessageValid = false;
		}

		/// <summary>
		/// Reads a big-endian identify message that starts at n32_offsetIndex. Field offsets from
		/// the start: type 0, version 4, manufacturer 8, device type 24, instance 28, status 32,
		/// 64-bit UID 36, 32-bit UID 44, name 48, mask 80, IP 84, port 100. At least 102 bytes must
		/// follow the offset, or Array.Copy throws. An early return leaves the earlier fields set
		/// and IsMessageValid unchanged.
		/// </summary>
		public void DecodeFromBytes(byte[] aby_ReceivedData, int n32_offsetIndex)
		{
			int n32_CP = 0;
			byte[] aby_ReConvert = new byte[2];
			byte[] aby_ReConvertInt = new byte[4];
			byte[] aby_ReConvertInt64 = new byte[8];

			ASCIIEncoding Encoding = new ASCIIEncoding();

			//MESSAGE Type
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt, 0, 4);
			if (BitConverter.IsLittleEndian)            //reverse the bytes to get the right value
				aby_ReConvertInt.Reverse().ToArray();
			Int32 n32_MessageType = BitConverter.ToInt32(aby_ReConvertInt, 0);
			n32_CP += 4;
			if (n32_MessageType != m_n32_MESSAGETYPEIDENTIFY)
				return;

			//PROTOCOL VERSION
			String szTestStr = Encoding.GetString(aby_ReceivedData, (n32_CP + n32_offsetIndex), 4).TrimEnd('\0');
			if (szTestStr != m_szREFERENCE_PROTOCOL_VERSION)
				return;
			m_szProtocolVersion = szTestStr;
			n32_CP += 4;

			//MANUFACTURER NAME
			szTestStr = Encoding.GetString(aby_ReceivedData, (n32_CP + n32_offsetIndex), 16);
			// The 16-byte manufacturer field is cut at its first NUL before it is compared.
			Int32 n32_tempindex = szTestStr.IndexOf('\0');
			if (n32_tempindex >= 0)
				szTestStr = szTestStr.Remove(n32_tempindex);
			if (szTestStr != m_szREFERENCE_MANUFACTURER_NAME)
				return;
			m_szManufacturer = szTestStr;
			n32_CP += 16;

			
			//DEVICE TYPE
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt, 0, 4);
			if (BitConverter.IsLittleEndian)            //reverse the bytes to get the right value
				Array.Reverse(aby_ReConvertInt);
			m_eDeviceType = (EDeviceTypes)BitConverter.ToInt32(aby_ReConvertInt, 0);
			n32_CP += 4;

			//DEVICE INSTANCE
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt, 0, 4);
			if (BitConverter.IsLittleEndian)            //reverse the bytes to get the right value
				Array.Reverse(aby_ReConvertInt);
			m_n32_DeviceInstance = BitConverter.ToInt32(aby_ReConvertInt, 0);
			n32_CP += 4;
			
			
			//DEVICE STATUS
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt, 0, 4);
			if (BitConverter.IsLittleEndian)            //reverse the bytes to get the right value
				Array.Reverse(aby_ReConvertInt);
			m_eDeviceStatus = (EDeviceStatus)BitConverter.ToInt32(aby_ReConvertInt, 0);
			n32_CP += 4;

			//UNIQUE ID v2 : 8 bytes
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt64, 0, 8);
			if (BitConverter.IsLittleEndian)            //reverse the bytes to get the right value
				Array.Reverse(aby_ReConvertInt64);
			m_n64_UniqueID = BitConverter.ToInt64(aby_ReConvertInt64, 0);
			n32_CP += 8;


			//UNIQUE ID v1 : OLD
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt, 0, 4);
			if (BitConverter.IsLittleEndian)            //reverse the bytes to get the right value
				Array.Reverse(aby_ReConvertInt);
			m_u32_IxmebexUniqueID = BitConverter.ToUInt32(aby_ReConvertInt, 0);
			n32_CP += 4;

			//DEVICE NAME
			m_szDeviceName = Encoding.GetString(aby_ReceivedData, (n32_CP + n32_offsetIndex), 32);
			n32_CP += 32;
			

			//SUBNET MASK
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt, 0, 4);
			// Address bytes are used in wire order and are not reversed, because IPAddress takes
			// network byte order.
			m_oSubnetMask = new IPAddress(aby_ReConvertInt);
			n32_CP += 4;


			//DEVICE IP ADDRESS
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvertInt, 0, 4);
			m_oIPAddress = new IPAddress(aby_ReConvertInt);
			// The IP field takes 16 bytes on the wire, but only the first 4 are read. Advancing by
			// 16 puts the port at offset 100.
			n32_CP += 16;


			//DEVICE TCP PORT
			Array.Copy(aby_ReceivedData, (n32_CP + n32_offsetIndex), aby_ReConvert, 0, 2);
			if (BitConverter.IsLittleEndian)            //reverse the bytes to get the right value
				Array.Reverse(aby_ReConvert);
			m_u16_TcpPortNumber = BitConverter.ToUInt16(aby_ReConvert, 0);

			bMessageValid = true;

			// Counts only messages that pass every check and reach this point.
			m_n32_NumberOfIdentifyMessagesReceived++;  // another identify message has been received.


		}


		/// <summary>
		/// Orders by UniqueID in descending order: a larger ID sorts first. obj must be a
		/// DiscoveredDeviceDetails, or the cast throws.
		/// </summary>
		public int CompareTo(object obj)
		{
			DiscoveredDeviceDetails oOther = (DiscoveredDeviceDetails)obj;

			if (this.UniqueID < oOther.UniqueID)
				return 1;
			else if (this.UniqueID > oOther.UniqueID)
				return -1;
			else
				return 0;
		}

		/// <summary>
		/// This will be used to update several device details as we detect changes to 
		/// </summary>
		/// <param name="mNewDetails"></param>
		public void UpdateDetails(DiscoveredDeviceDetails mNewDetails)
		{
			m_oIPAddress = mNewDetails.DeviceIPAddress;
			m_oSubnetMask = mNewDetails.DeviceSubnetMask;
			m_szDeviceName = mNewDetails.DeviceName;
			m_eDeviceStatus = mNewDetails.DeviceStatus;
		}

	}
}
