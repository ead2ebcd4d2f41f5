/*
 * Holder for a UDP link's transmit and receive modes, addresses and ports, plus an optional NSH
 * power port, filled by EthernetHelpers.DecodeUDPString.
 */
namespace Ixmebex.Communication
{
	public class UDPSettings
	{
		public UDPSettings()
		{ }

		public UDPTransferMode TransmitMode { get; set; }
		public string TransmitIPAddress { get; set; }
		public int TxPort { get; set; }

		public UDPTransferMode ReceiveMode { get; set; }
		public string ReceiveIPAddress { get; set; }
		public int RxPort { get; set; }

		public string NSHPowerPort { get; set; }
	}
}
