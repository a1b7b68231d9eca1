using System.Runtime.InteropServices;
using Win32API.Headers;

namespace Win32API.Modules
{
    /// <summary>
    /// Functions of iphlpapi.dll, the IP Helper API.
    /// </summary>
    public static class IphlpApi
    {
        /// <summary>
        /// Sends an ARP request to obtain the physical address of an IPv4 destination.
        /// </summary>
        /// <param name="destIP">Destination IPv4 address in network byte order.</param>
        /// <param name="srcIP">Source IPv4 address in network byte order, 0 to let the system choose.</param>
        /// <param name="pMacAddr">Receives the physical address.</param>
        /// <param name="phyAddrLen">Size of <paramref name="pMacAddr"/> on input, bytes written on output.</param>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        public static extern ARP_ERROR SendARP(uint destIP, uint srcIP, byte[] pMacAddr, ref int phyAddrLen);
    }
}
