/*
 * Static helpers that inspect the local network adapters and addresses. GetAdapterProperties
 * builds a text report with one block per adapter and calls GetIPAddresses to add each adapter's
 * address lines. CheckForAmbiguousNetworkConfiguration pairs every up IPv4 address with every
 * other one and tests each pair through AreAdaptersOnSameNetwork. FindNetworkAdapters and
 * GetAvailableIPAddresses pick adapters and addresses; IPMulticastReceiver joins its group on the
 * addresses GetAvailableIPAddresses returns. GetFreePort asks the OS for an unused TCP port; no
 * state is kept between calls, so each method queries the system afresh.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using Ixmebex.Helpers;

namespace Ixmebex
{
   public class IPHelpers
   {
      /// <summary>
      /// Appends to sb one line per DNS server, anycast, multicast and unicast address of the
      /// adapter, in that fixed order. A null collection just skips its section. Lines end in CRLF
      /// to match the rest of GetAdapterProperties' report.
      /// </summary>
      static public void GetIPAddresses(IPInterfaceProperties adapterProperties, ref StringBuilder sb)
      {
         IPAddressCollection dnsServers = adapterProperties.DnsAddresses;
         if (dnsServers != null)
         {
            foreach (IPAddress dns in dnsServers)
            {
               sb.AppendFormat("  DNS Servers ............................. : {0}\r\n", dns.ToString());
            }
         }

         /// What are those Anycast addresses?
         IPAddressInformationCollection anycast = adapterProperties.AnycastAddresses;
         if (anycast != null)
         {
            foreach (IPAddressInformation any in anycast)
            {
               // A false flag leaves an empty slot, so the line can hold extra spaces, for example
               // a double space before "DNS Eligible" when the address is not transient.
               sb.AppendFormat("  Anycast Address .......................... : {0} {1} {2}\r\n", any.Address, any.IsTransient ? "Transient" : "", any.IsDnsEligible ? "DNS Eligible" : "");
            }
         }

               

         /// What about multicast addresses?
         MulticastIPAddressInformationCollection multicasts = adapterProperties.MulticastAddresses;
         if (multicasts != null)
         {
            foreach (IPAddressInformation multi in multicasts)
            {
               sb.AppendFormat("  Multicast Address ....................... : {0} {1} {2}\r\n", multi.Address, multi.IsTransient ? "Transient" : "", multi.IsDnsEligible ? "DNS Eligible" : "");
            }
         }

               

         /// What unicast addresses does this adapter have?
         UnicastIPAddressInformationCollection uniCasts = adapterProperties.UnicastAddresses;
         if (uniCasts != null)
         {
            // The day name, month name, day and year, then a 12-hour time with an AM/PM
            // designator, all rendered in the current culture.
            string dateTimeFormat = "dddd, MMMM dd, yyyy  hh:mm:ss tt";
            DateTime dt;
            foreach (UnicastIPAddressInformation uni in uniCasts)
            {
               sb.AppendFormat("  Unicast Address ......................... : {0}\r\n", uni.Address);
               // Mono does not implement the origins, DAD state and lifetimes: the address is then listed alone.
               try
               {
               sb.AppendFormat("     Prefix Origin ........................ : {0}\r\n", uni.PrefixOrigin);
               sb.AppendFormat("     Suffix Origin ........................ : {0}\r\n", uni.SuffixOrigin);
               sb.AppendFormat("     Duplicate Address Detection .......... : {0}\r\n", uni.DuplicateAddressDetectionState);
               // The lifetimes are counts of seconds from now, so each becomes an absolute local
               // time: a valid lifetime of 3600 shows the current time plus one hour.
               dt = (DateTime.UtcNow + TimeSpan.FromSeconds(uni.AddressValidLifetime)).ToLocalTime();
               sb.AppendFormat("     Valid Life Time ...................... : {0}\r\n", dt.ToString(dateTimeFormat, System.Globalization.CultureInfo.CurrentCulture));
               dt = (DateTime.UtcNow + TimeSpan.FromSeconds(uni.AddressPreferredLifetime)).ToLocalTime();
               sb.AppendFormat("     Preferred life time .................. : {0}\r\n", dt.ToString(dateTimeFormat, System.Globalization.CultureInfo.CurrentCulture));
               dt = (DateTime.UtcNow + TimeSpan.FromSeconds(uni.DhcpLeaseLifetime)).ToLocalTime();
               sb.AppendFormat("     DHCP Leased Life Time ................ : {0}\r\n", dt.ToString(dateTimeFormat, System.Globalization.CultureInfo.CurrentCulture));
               }
               catch (NotImplementedException)
               {
               }
            }
         }
         return;
      }

      /// <summary>
      /// Returns true when at least one pair of up IPv4 addresses, on one adapter or on two, falls
      /// in the same subnet, and fills ipAddressesWithConflicts with readable text naming the
      /// adapter pairs. Each pair is visited twice, as (A,B) and as (B,A), so a single overlapping
      /// pair already brings conflictingAdapterCount to 2. Any exception is logged; the method then
      /// returns false and leaves whatever text was built so far.
      /// </summary>
      static public bool CheckForAmbiguousNetworkConfiguration(out string ipAddressesWithConflicts)
      {
         bool retVal = false;
         ipAddressesWithConflicts = string.Empty;
         int conflictingAdapterCount = 0;

         try
         {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface firstAdapter in networkInterfaces)
            {
               if(firstAdapter != null && firstAdapter.GetIPProperties() != null && firstAdapter.GetIPProperties().UnicastAddresses != null)
               {
                  foreach (UnicastIPAddressInformation firstUnicastAddr in firstAdapter.GetIPProperties().UnicastAddresses)
                  {
                     // The subnet test needs a mask, so an address without IPv4Mask is never taken
                     // as the first of a pair.
                     if(firstUnicastAddr != null && firstUnicastAddr.Address != null && firstUnicastAddr.IPv4Mask != null)
                     {
                        if ((firstUnicastAddr.Address.AddressFamily == AddressFamily.InterNetwork) && (firstAdapter.OperationalStatus == OperationalStatus.Up))
                        {
                           byte[] firstAdapterAddressBytes = firstUnicastAddr.Address.GetAddressBytes();
                           byte[] firstAdapterSubnetBytes = firstUnicastAddr.IPv4Mask.GetAddressBytes();

                           foreach (NetworkInterface secondAdapter in networkInterfaces)
                           {
                              foreach (UnicastIPAddressInformation secondUnicastAddr in secondAdapter.GetIPProperties().UnicastAddresses)
                              {
                                 if (secondUnicastAddr != null && secondUnicastAddr.Address != null && secondUnicastAddr.IPv4Mask != null)
                                 {
                                    // Comparing the address text keeps an address from being
                                    // paired with itself; it also means two adapters holding the
                                    // very same address are not compared. A second address that is
                                    // IPv6 yields 16 bytes and is rejected by the length check in
                                    // AreAdaptersOnSameNetwork.
                                    if ((firstUnicastAddr.Address.AddressFamily == AddressFamily.InterNetwork) &&
                                       (firstUnicastAddr.Address.ToString() != secondUnicastAddr.Address.ToString()) &&
                                       (secondAdapter.OperationalStatus == OperationalStatus.Up))
                                    {
                                       byte[] secondAdapterAddressBytes = secondUnicastAddr.Address.GetAddressBytes();
                                       byte[] secondAdapterSubnetBytes = secondUnicastAddr.IPv4Mask.GetAddressBytes();

                                       if (AreAdaptersOnSameNetwork(firstAdapterAddressBytes, firstAdapterSubnetBytes, secondAdapterAddressBytes, secondAdapterSubnetBytes))
                                       {
                                          ++conflictingAdapterCount;

                                          // A pair is written only when neither adapter's
                                          // description already occurs in the text, so the
                                          // reversed (B,A) visit adds nothing.
                                          if ((ipAddressesWithConflicts.Contains(firstAdapter.Description) == false) &&
                                              (ipAddressesWithConflicts.Contains(secondAdapter.Description) == false))
                                          {
                                             if (ipAddressesWithConflicts != string.Empty)
                                                ipAddressesWithConflicts = ipAddressesWithConflicts + ", ";

                                             ipAddressesWithConflicts = ipAddressesWithConflicts + "Adapter '" + firstAdapter.Description + "' with IP address '" + firstUnicastAddr.Address?.ToString() + "' and Adapter '" + secondAdapter.Description + "' with IP address '" + secondUnicastAddr.Address?.ToString() + "' are on the same address family";
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }

            // Pairs are counted in both orders, so a count of 2 means one overlapping pair.
            if (conflictingAdapterCount > 1)
            {
               retVal = true;
            }

         }
         catch (Exception excpt)
         {
            WindowsEvent.Log(excpt);
         }
         return retVal;
      }

      public static bool AreAdaptersOnSameNetwork(byte[] firstAdapterAddressBytes, byte[] firstAdapterSubnetBytes, byte[] secondAdapterAddressBytes, byte[] secondAdapterSubnetBytes)
      {
         if(firstAdapterAddressBytes.Length != 4 ||
            firstAdapterSubnetBytes.Length != 4 || 
            secondAdapterAddressBytes.Length != 4 ||
            secondAdapterSubnetBytes.Length != 4)
         {
            return false;
         }
         return  (firstAdapterAddressBytes[0] & firstAdapterSubnetBytes[0]) == (secondAdapterAddressBytes[0] & secondAdapterSubnetBytes[0]) &&
                 (firstAdapterAddressBytes[1] & firstAdapterSubnetBytes[1]) == (secondAdapterAddressBytes[1] & secondAdapterSubnetBytes[1]) &&
                 (firstAdapterAddressBytes[2] & firstAdapterSubnetBytes[2]) == (secondAdapterAddressBytes[2] & secondAdapterSubnetBytes[2]) &&
                 (firstAdapterAddressBytes[3] & firstAdapterSubnetBytes[3]) == (secondAdapterAddressBytes[3] & secondAdapterSubnetBytes[3]);
      }

      /// <summary>
      /// Builds the whole report as one string. It starts with an adapter count line, then gives
      /// each adapter a dashed separator, its description, identity and status lines, and the
      /// address lines from GetIPAddresses. Non-loopback adapters also get DNS and interface flag
      /// lines, and a final separator closes the report.
      /// </summary>
      static public string GetAdapterProperties()
      {
         StringBuilder sb = new StringBuilder();

         NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

         sb.AppendFormat("\r\n\nNetwork Interfaces found .................. : {0}\r\n\r\n", adapters.Length);
         foreach (NetworkInterface adapter in adapters)
         {
            IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
            sb.AppendFormat("---------------------------------------------\r\n");
            // Appended as plain text, so a brace in the description is kept as it is.
            sb.Append(adapter.Description + "\r\n");
            sb.AppendFormat("  Name .................................... : {0}\r\n", adapter.Name);
            sb.AppendFormat("  Interface type .......................... : {0}\r\n", adapter.NetworkInterfaceType);
            sb.AppendFormat("  Physical (MAC) Address .................. : {0}\r\n", adapter.GetPhysicalAddress().ToString());
            sb.AppendFormat("  Operational status ...................... : {0}\r\n", adapter.OperationalStatus);
            // Speed is in bits per second and uses integer division, so 1,000,000,000 shows as
            // 1000 and anything below 1,000,000 shows as 0.
            sb.AppendFormat("  Speed (MBits/s).......................... : {0}\r\n", adapter.Speed / 1000000);

            // Ends up as "IPv4", "IPv6", "IPv4 IPv6" or empty.
            string versions = "";

            // Create a display string for the supported IP versions.
            if (adapter.Supports(NetworkInterfaceComponent.IPv4))
            {
               versions = "IPv4";
            }
            if (adapter.Supports(NetworkInterfaceComponent.IPv6))
            {
               if (versions.Length > 0)
               {
                  versions += " ";
               }
               versions += "IPv6";
            }
            sb.AppendFormat("  IP versions supported ................... : {0}\r\n", versions);

            GetIPAddresses(adapterProperties, ref sb);
            // Loopback adapters stop after their address lines and a blank line, skipping DNS
            // suffix, MTU and the flag lines.
            if (adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
            {
               sb.AppendFormat("\r\n");
               continue;
            }
            sb.AppendFormat("  DNS suffix .............................. : {0}\r\n", adapterProperties.DnsSuffix);


            // GetIPv4Properties is only called when the adapter reports IPv4 support.
            if (adapter.Supports(NetworkInterfaceComponent.IPv4))
            {
               IPv4InterfaceProperties ipOptions = adapterProperties.GetIPv4Properties();
               sb.AppendFormat("  MTU...................................... : {0}\r\n", ipOptions.Mtu);
            }

            sb.AppendFormat("  DNS enabled ............................. : {0}\r\n", adapterProperties.IsDnsEnabled.ToString());
            sb.AppendFormat("  Dynamically configured DNS .............. : {0}\r\n", adapterProperties.IsDynamicDnsEnabled.ToString());
            sb.AppendFormat("  Receive Only ............................ : {0}\r\n", adapter.IsReceiveOnly.ToString());
            sb.AppendFormat("  Multicast ............................... : {0}\r\n", adapter.SupportsMulticast.ToString());


            sb.AppendFormat("\r\n");
         }
         sb.AppendFormat("---------------------------------------------\r\n");

         return sb.ToString();
      }

      /// <summary>
      /// loopBackAdapter receives the last up, IPv4-capable loopback adapter found. bestAdapter
      /// starts as that adapter and is replaced by the fastest up, IPv4-capable non-loopback
      /// adapter. An adapter replaces the current choice only when its Speed is strictly greater,
      /// starting from 0, so ties keep the earlier adapter and a Speed of 0 never wins. If nothing
      /// qualifies, bestAdapter is the loopback adapter or null and bestIPAddress stays
      /// IPAddress.Loopback.
      /// </summary>
      static public void FindNetworkAdapters(ref NetworkInterface bestAdapter, ref NetworkInterface loopBackAdapter, ref IPAddress bestIPAddress)
      {
         NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

         long speed = 0;
         bestIPAddress = IPAddress.Loopback;
         bestAdapter = null;
         loopBackAdapter = null;
         foreach (NetworkInterface adapter in adapters)
         {
            IPInterfaceProperties adapterProperties = adapter.GetIPProperties();

            if (adapter.OperationalStatus == OperationalStatus.Up &&
               adapter.Supports(NetworkInterfaceComponent.IPv4) &&
               adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
            {
               loopBackAdapter = adapter;
            }
         }
         bestAdapter = loopBackAdapter;
         foreach (NetworkInterface adapter in adapters)
         {
            IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
            if (adapter.OperationalStatus == OperationalStatus.Up &&
               adapter.Supports(NetworkInterfaceComponent.IPv4) &&
               adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            {
               if (adapter.Speed > speed)
               {
                  speed = adapter.Speed;
                  bestAdapter = adapter;

                  // bestIPAddress ends as the last unicast address in the chosen adapter's
                  // collection, whatever its address family. An empty collection leaves the
                  // previous value in place.
                  UnicastIPAddressInformationCollection uniCasts = adapterProperties.UnicastAddresses;
                  {
                     foreach (UnicastIPAddressInformation uni in uniCasts)
                     {
                        bestIPAddress = uni.Address;
                     }
                  }
               }
            }
         }
         return;
      }

      /// <summary>
      /// Lists the addresses that DNS resolution of this machine's own host name returns, keeping
      /// IPv4 ones other than 127.0.0.1. When bIncludeLocalHost is set, IPAddress.Loopback comes
      /// first. A new list is built on each call.
      /// </summary>
      public static List<IPAddress> GetAvailableIPAddresses(bool bIncludeLocalHost)
      {
         IPHostEntry localMachineInfo = Dns.GetHostEntry(Dns.GetHostName());
         List<IPAddress> addresses = new List<IPAddress>();

         if (bIncludeLocalHost)
            addresses.Add(IPAddress.Loopback);

         foreach (IPAddress thisIPAddress in localMachineInfo.AddressList)
         {
            if (!thisIPAddress.Equals(IPAddress.Loopback) &&
                (thisIPAddress.AddressFamily != AddressFamily.InterNetworkV6))
            {
               addresses.Add(thisIPAddress);
            }
         }
         return addresses;
      }

      /// <summary>
      /// Binding to port 0 makes the OS assign a free port, which is read back before the socket is
      /// closed. The port is therefore only known to have been free at that moment. Any exception,
      /// for example an address not on this machine, leaves the result at 0, so 0 means no port was
      /// found.
      /// </summary>
      static public int GetFreePort(IPAddress ipAddress)
      {
         int port = 0;
         try
         {
            using (System.Net.Sockets.Socket tcpListener = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
            {
               tcpListener.Bind(new IPEndPoint(ipAddress, 0));
               port = ((IPEndPoint)tcpListener.LocalEndPoint).Port;
               tcpListener.Close();
            }
         }
         catch (System.Exception)
         {
         }
         return port;
      }
   }
}
