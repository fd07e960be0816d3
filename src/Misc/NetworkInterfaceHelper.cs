using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace PCSpeedUp.Misc
{
    public static class NetworkInterfaceHelper
    {
        /// <summary>
        /// The MAC addresses of the network adapters that have one, joined with ','
        /// </summary>
        public static string GetAllMACAddresses()
        {
            return String.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(a => a.Length > 0));
        }
    }
}
