using System;
using System.Net;

namespace NetLib
{
    /// <summary>
    /// Compares IP addresses given as text.
    /// </summary>
    public static class IPComparer
    {
        /// <summary>
        /// Returns true if both texts name the same IP address, e.g. "::1" and "0:0:0:0:0:0:0:1".
        /// Texts that are no IP addresses are compared as text.
        /// </summary>
        public static bool AreEqual(string address1, string address2)
        {
            if (IPAddress.TryParse(address1, out IPAddress ip1) && IPAddress.TryParse(address2, out IPAddress ip2))
            {
                return ip1.Equals(ip2);
            }

            return string.Equals(address1, address2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
