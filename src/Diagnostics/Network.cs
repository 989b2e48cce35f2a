/*
 * Reports basic local network facts: the machine's first IPv4 address as seen through DNS, and
 * whether any network interface is available.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace TELRERIX.Diagnostics
{
    class Network
    {
        static public string GetLocalIPAddress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                // IPv6 addresses are skipped, and the first IPv4 address in DNS order is returned.
                if(ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            // With no IPv4 address at all, the method throws instead of returning null.
            throw new Exception("Local IP Address Not Found!");
        }

        static public bool IsConnected()
        {
            // Only shows that some network interface is available, not that any server can be
            // reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
