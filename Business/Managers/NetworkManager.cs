/*
 * Finds the IPv4 broadcast addresses that NodeManager uses to send discovery and reboot packets to
 * every local subnet. GetWorkingAdapters picks interfaces that are up and not loopback,
 * GetAllBroadcastAddresses walks their IPv4 unicast addresses, and CalculateBroadcastAddress turns
 * each address and mask into its broadcast address. No state is shared apart from the logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using log4net;
using System.Reflection;

namespace Business.Managers
{
    /// <summary>
    /// Provides methods to access functionality related to connections
    /// </summary>
    public static class NetworkManager
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // From http://stackoverflow.com/questions/1451134/calculate-network-broadcast-address-given-ip-address-and-subnet-mask
        public static string CalculateBroadcastAddress(IPAddress ip, IPAddress mask)
        {
            byte[] ipBytes = ip.GetAddressBytes();
            byte[] maskBytes = mask.GetAddressBytes();
            // An IPv4 address paired with an IPv6 mask (4 bytes against 16) would not line up, so
            // this throws rather than mix families.
            if (ipBytes.Length != maskBytes.Length)
            {
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            }
            byte[] broadcastBytes = new byte[ipBytes.Length];
            for (int i = 0; i < broadcastBytes.Length; i++)
            {
                broadcastBytes[i] = (byte)(ipBytes[i] | (maskBytes[i] ^ 255));
            }
            return (new IPAddress(broadcastBytes)).ToString();
        }

        /// <summary>
        /// Gets a list containing broadcast IPv4 ip addresses from a list of network interfaces
        /// </summary>
        /// <param name="adapters"></param>
        /// <returns></returns>
        public static List<string> GetAllBroadcastAddresses(List<NetworkInterface> adapters)
        {
            List<string> allBroadcastAddresses = new List<string>(); 

            foreach (NetworkInterface adapter in adapters)
            {
                // An adapter with several IPv4 addresses yields one entry per address, and
                // adapters on the same subnet yield the same broadcast address more than once;
                // duplicates are kept.
                foreach (UnicastIPAddressInformation unicastAddress in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        var ipAddress = unicastAddress.Address;
                        var subnetMask = unicastAddress.IPv4Mask;


                        allBroadcastAddresses.Add(CalculateBroadcastAddress(ipAddress, subnetMask));
                        log.DebugFormat("GetAllBroadcastAddresses: Detected working adapter {0}",ipAddress);
                    }
                }
            }

            return allBroadcastAddresses;
        }

        /// <summary>
        ///  Returns a list of network interfaces that are up and are not loopback interfaces
        /// </summary>
        /// <returns></returns>
        public static List<NetworkInterface> GetWorkingAdapters()
        {
            List<NetworkInterface> workingAdapters = new List<NetworkInterface>();

            // An interface that is up but has no IPv4 address still passes here;
            // GetAllBroadcastAddresses then adds nothing for it.
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    workingAdapters.Add(adapter);
                }
            }

            return workingAdapters;
        }
    }
}
