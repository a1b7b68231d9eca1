/*
 * Provides static network helpers. It builds Wake-on-LAN magic packets and broadcasts them from
 * every up IPv4 Ethernet address. It resolves host names, looks up MAC addresses through the
 * IpHlpApi SendARP wrapper or by enumerating local interfaces, and does subnet mask arithmetic.
 * The SendARP overloads all end in the two-address form, which converts addresses with IpToInt,
 * and the mask builders CreateByNetBitLength and CreateByHostNumber both reduce to
 * CreateByHostBitLength. The only shared state is the read-only static fields, and the random
 * broadcast port is picked once, when the class is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Win32API.Headers;
using Win32API.Modules;

namespace NetLib
{
    public static class NetTool
    {
        /// <summary>
        /// Picked once per process when the type is initialized; Random.Next excludes its upper
        /// bound, so the port lies in 1024 to 65535. Wake sends to this port and to the fixed one
        /// below.
        /// </summary>
        public static readonly IPEndPoint RANDOM_PORT_BROADCAST_ENDPOINT = new IPEndPoint(IPAddress.Broadcast, new Random().Next(1024, 65536));
        /// <summary>
        /// The second, fixed broadcast destination that Wake sends every packet to.
        /// </summary>
        public static readonly IPEndPoint FIXED_PORT_BROADCAST_ENDPOINT = new IPEndPoint(IPAddress.Broadcast, 9);

        /// <summary>
        /// Masks for /8, /16 and /24 networks.
        /// </summary>
        public static readonly IPAddress CLASS_A_IP_ADDRESS = IPAddress.Parse("255.0.0.0");
        public static readonly IPAddress CLASS_B_IP_ADDRESS = IPAddress.Parse("255.255.0.0");
        public static readonly IPAddress CLASS_C_IP_ADDRESS = IPAddress.Parse("255.255.255.0");

        /// <summary>
        /// Six zero bytes formatted as hyphen-separated hex pairs; TryGetMacAddress uses this
        /// string as its "no address found" result.
        /// </summary>
        public static readonly String EMTPY_MAC_ADDRESS = BitConverter.ToString(new byte[6], 0, 6);

        /// <summary>
        /// Returns true if at least one local address sent both packets. It returns false on blank
        /// input, a count other than six parts, no usable local address, or any exception outside
        /// the per-address loop, such as the FormatException byte.Parse throws for a non-hex part.
        /// </summary>
        public static bool Wake(string macAddress)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(macAddress))
                {
                    return false;
                }

                // Only hyphens are accepted as separators; a colon-separated address yields one
                // part and is rejected.
                var parts = macAddress.Split('-');
                if (parts.Length != 6)
                {
                    return false;
                }

                // Layout is 6 bytes of 0xFF followed by 16 copies of the 6-byte MAC: 6 + 16 * 6 =
                // 102 bytes.
                var magicPacket = new byte[102];
                var mac = new byte[]
                {
                    byte.Parse(parts[0], System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(parts[1], System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(parts[2], System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(parts[3], System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(parts[4], System.Globalization.NumberStyles.HexNumber),
                    byte.Parse(parts[5], System.Globalization.NumberStyles.HexNumber),
                };

                for (int i = 0; i <= 5; i++)
                {
                    magicPacket[i] = 255;
                }

                // j starts at 1 so copy j begins at offset j * 6: copy 1 fills bytes 6 to 11, and
                // copy 16 fills 96 to 101, the last index.
                for (int j = 1; j <= 16; j++)
                {
                    for (int k = 0; k <= 5; k++)
                    {
                        magicPacket[j * 6 + k] = mac[k];
                    }
                }

                // Only IPv4 addresses on up Ethernet interfaces serve as sources, so wireless
                // adapters never send the packet.
                var operationalAddresses = GetOperationalAddresses(NetworkInterfaceType.Ethernet, OperationalStatus.Up, AddressFamily.InterNetwork);

                if (!operationalAddresses.Any())
                {
                    return false;
                }

                var transmissionCount = 0;
                foreach (var ipAddress in operationalAddresses)
                {
                    // Each address has its own try so that one failing interface, for example on
                    // Bind, is simply left uncounted while the others still send.
                    try
                    {
                        using (var uclient = new UdpClient())
                        {
                            // DontRoute keeps the datagrams off gateways. Binding to the interface
                            // address with port 0 ties the send to that interface and lets the OS
                            // choose the source port.
                            uclient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
                            var ipEndPoint = new IPEndPoint(ipAddress, 0);
                            uclient.Client.Bind(ipEndPoint);
                            // Connect on a UDP client only sets the default destination, so the
                            // same packet goes first to the random port and then to the fixed one.
                            uclient.Connect(RANDOM_PORT_BROADCAST_ENDPOINT);
                            uclient.Send(magicPacket, magicPacket.Length);
                            uclient.Connect(FIXED_PORT_BROADCAST_ENDPOINT);
                            uclient.Send(magicPacket, magicPacket.Length);
                            // Counted only after both sends completed without throwing.
                            transmissionCount++;
                        }
                    }
                    catch
                    {
                        
                    }                    
                }

                return transmissionCount > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the synchronous Wake on the thread pool; the result and failure rules are the same.
        /// </summary>
        public static Task<bool> WakeAsync(string macAddress)
        {
            return Task.Run<bool>(() =>
            {
                return Wake(macAddress);
            });
        }

        /// <summary>
        /// Exceptions from Dns.GetHostEntry propagate; the list may mix IPv4 and IPv6 addresses.
        /// </summary>
        public static IPAddress[] ResolveIp(string hostNameOrAddress)
        {
            var entry = Dns.GetHostEntry(hostNameOrAddress);
            return entry.AddressList;
        }

        /// <summary>
        /// IPAddress.Parse throws FormatException on bad text. The six returned bytes are formatted
        /// as uppercase hyphenated hex, such as "00-1A-2B-3C-4D-5E".
        /// </summary>
        public static string SendARP(string ipAddress)
        {
            var physicalAddress = SendARP(IPAddress.Parse(ipAddress));
            return BitConverter.ToString(physicalAddress.GetAddressBytes(), 0, 6);
        }

        /// <summary>
        /// Passes IPAddress.Any as the source address.
        /// </summary>
        public static PhysicalAddress SendARP(IPAddress destIpAddress)
        {
            return SendARP(destIpAddress, IPAddress.Any);
        }

        /// <summary>
        /// Throws ArgumentNullException for either null argument and ArgumentException for a
        /// non-IPv4 destination. Any result other than NO_ERROR is thrown as a plain Exception
        /// whose message is the error name.
        /// </summary>
        public static PhysicalAddress SendARP(IPAddress destIpAddress, IPAddress srcIpAddress)
        {
            if (destIpAddress == null)
            {
                throw new ArgumentNullException();
            }

            if (srcIpAddress == null)
            {
                throw new ArgumentNullException();
            }

            if (destIpAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException();
            }

            // A six-byte buffer is handed over with its length passed by reference.
            var mac = new byte[6];
            var len = mac.Length;

            var error = IphlpApi.SendARP(IpToInt(destIpAddress), IpToInt(srcIpAddress), mac, ref len);
            if (error != ARP_ERROR.NO_ERROR)
            {
                throw new Exception(error.ToString());
            }

            return new PhysicalAddress(mac);
        }

        /// <summary>
        /// Considers only up, IPv4-capable Ethernet or Wi-Fi interfaces and matches the address by
        /// comparing string forms through IPComparer.AreEqual. Returns the MAC of the first owner,
        /// or null when none has the address.
        /// </summary>
        public static PhysicalAddress GetPhysicalByIpV4(IPAddress ipAddress)
        {
            var interfaces =
                (from x in NetworkInterface.GetAllNetworkInterfaces()
                where x.Supports(NetworkInterfaceComponent.IPv4) &&
                (x.NetworkInterfaceType == NetworkInterfaceType.Ethernet || x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                x.OperationalStatus == OperationalStatus.Up
                where x.GetIPProperties().UnicastAddresses.Where(uadd => IPComparer.AreEqual(uadd.Address.ToString(), ipAddress.ToString())).Any()
                select x).ToList();

            if (interfaces.Any())
            {
                return interfaces.First().GetPhysicalAddress();
            }

            return null;
        }

        /// <summary>
        /// Throws on a null connection, then starts the out value at the empty-MAC string. Returns
        /// true with that string for loopback, true with an interface MAC, and false only when no
        /// candidate interface exists.
        /// </summary>
        public static bool TryGetMacAddress(IConnection connection, out String macAddress)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            macAddress = EMTPY_MAC_ADDRESS;

            var connectionAddress = IPAddress.Any;

            Socket connectionSocket = null;
            // Exceptions while reading IsConnected or the socket are swallowed, which leaves
            // connectionAddress at IPAddress.Any and falls through to the first-interface
            // fallback.
            try
            {
                if (connection.IsConnected)
                {
                    if (connection is ISocketConnection sc)
                    {
                        connectionSocket = sc.Socket;
                    }
                    else if (connection is ClientWebSocketConnection wsc)
                    {
                        connectionSocket = wsc.Socket;
                    }
                }
            }
            catch
            {
                // Ignore exception                
            }

            if (connectionSocket != null)
            {
                // Uses the local end of the connection, so the MAC found belongs to this machine,
                // not the peer.
                connectionAddress = ((IPEndPoint)connectionSocket.LocalEndPoint).Address;
            }            

            // Always true here, since macAddress was set to the empty-MAC string above and nothing
            // has changed it.
            if (macAddress == EMTPY_MAC_ADDRESS)
            {
                // A loopback address has no physical interface, so success is reported with the
                // empty-MAC string.
                if (IPAddress.IsLoopback(connectionAddress))
                {
                    return true;
                }

                NetworkInterface networkInterface = null;
                // Candidates are up Ethernet or Wi-Fi interfaces supporting either IP version; the
                // non-short-circuit | evaluates both Supports calls.
                var validNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces().Where(
                    x => (x.Supports(NetworkInterfaceComponent.IPv4) | x.Supports(NetworkInterfaceComponent.IPv6)) &&
                    (x.NetworkInterfaceType == NetworkInterfaceType.Ethernet || x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                    x.OperationalStatus == OperationalStatus.Up).AsQueryable();

                // IPAddress does not overload !=, so this is a reference check against the
                // IPAddress.Any instance assigned above; it is true whenever the socket's address
                // replaced it. Matching compares raw address bytes, so an address only matches one
                // of the same family.
                if (connectionAddress != IPAddress.Any)
                {
                    networkInterface = validNetworkInterfaces.Where(x => x.GetIPProperties().UnicastAddresses.Where(uadd => uadd.Address.GetAddressBytes().SequenceEqual(connectionAddress.GetAddressBytes())).Any()).FirstOrDefault();
                }

                // When no interface owns the address, the first candidate is used, so its MAC may
                // belong to a different adapter than the connection.
                if (networkInterface == null)
                {
                    networkInterface = validNetworkInterfaces.FirstOrDefault();
                }

                if (networkInterface != null)
                {
                    var physicalAddress = networkInterface.GetPhysicalAddress();
                    if (physicalAddress != null)
                    {
                        macAddress = BitConverter.ToString(physicalAddress.GetAddressBytes(), 0, 6);
                    }
                }
                else
                {
                    return false;
                }                
            }

            return true;
        }

        private static uint IpToInt(IPAddress ipAddress)
        {
            return BitConverter.ToUInt32(ipAddress.GetAddressBytes(), 0);
        }

        /// <summary>
        /// With IPAddress.Any every interface of the given status and type is returned; otherwise
        /// only owners of the address, compared by value with Equals. The result is empty when no
        /// network is available. The non-short-circuit &amp; and | evaluate both sides.
        /// </summary>
        public static IList<NetworkInterface> GetInterfaceByIp(IPAddress ipAddress, OperationalStatus status = OperationalStatus.Up, NetworkInterfaceType type = NetworkInterfaceType.Ethernet)
        {
            var interfaceList = new List<NetworkInterface>();
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                var interfaces = NetworkInterface.GetAllNetworkInterfaces().Where(e => e.OperationalStatus == status & e.NetworkInterfaceType == type);
                foreach (var iface in interfaces)
                {
                    if (iface.GetIPProperties().UnicastAddresses.Where(address => address.Address.Equals(ipAddress)).Count() > 0 | IPAddress.Any.Equals(ipAddress))
                    {
                        interfaceList.Add(iface);
                    }
                }
            }
            return interfaceList;
        }

        /// <summary>
        /// Uses GetInterfaceByIp's defaults, so only up Ethernet interfaces count.
        /// </summary>
        public static bool IsAddressExists(IPAddress ipAddress)
        {
            return GetInterfaceByIp(ipAddress).Count > 0;
        }

        /// <summary>
        /// Checks once, sleeps for time milliseconds if the address is absent, then checks again;
        /// there is a single wait, not a polling loop.
        /// </summary>
        public static bool WaitForAddress(IPAddress ipAddress, int time)
        {
            if (IsAddressExists(ipAddress) == false) { Thread.Sleep(time); }
            return IsAddressExists(ipAddress);
        }

        /// <summary>
        /// Takes the first Ethernet interface in enumeration order whatever its status, and returns
        /// its first IPv4 unicast address, or IPAddress.Any when there is none.
        /// </summary>
        public static IPAddress GetFirstLocalIPV4Address()
        {
            var connections = NetworkInterface.GetAllNetworkInterfaces().Where(i => i.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
            if (connections.Count() > 0)
            {
                var IPs = connections.ElementAt(0).GetIPProperties().UnicastAddresses.Where(i => i.Address.AddressFamily == AddressFamily.InterNetwork);
                if (IPs.Count() > 0)
                {
                    return IPs.ElementAt(0).Address;
                }
            }
            return IPAddress.Any;
        }

        /// <summary>
        /// Same selection as the IPv4 version but for IPv6 addresses; when none is found it returns
        /// IPAddress.Any.
        /// </summary>
        public static IPAddress GetFirstLocalIPV6Address()
        {
            var connections = NetworkInterface.GetAllNetworkInterfaces().Where(i => i.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
            if (connections.Count() > 0)
            {
                var IPs = connections.ElementAt(0).GetIPProperties().UnicastAddresses.Where(i => i.Address.AddressFamily == AddressFamily.InterNetworkV6);
                if (IPs.Count() > 0)
                {
                    return IPs.ElementAt(0).Address;
                }
            }

            return IPAddress.Any;
        }

        /// <summary>
        /// Matches addresses by string form through IPComparer.AreEqual; ToList runs the query at
        /// once, so the interfaces are read at call time.
        /// </summary>
        public static IEnumerable<NetworkInterface> GetInterface(IPAddress address, NetworkInterfaceComponent component = NetworkInterfaceComponent.IPv4,
            NetworkInterfaceType type = NetworkInterfaceType.Ethernet, OperationalStatus status = OperationalStatus.Up)
        {
            return NetworkInterface.GetAllNetworkInterfaces().Where(x => x.Supports(component) && x.NetworkInterfaceType == type && x.OperationalStatus == status)
                .Where(x => x.GetIPProperties().UnicastAddresses.Where(uadd => IPComparer.AreEqual(uadd.Address.ToString(), address.ToString())).Count() > 0).ToList();
        }

        /// <summary>
        /// The query is deferred and re-runs on each enumeration. Wake calls Any() and then foreach
        /// on it, so interfaces are read twice and may differ between the two reads.
        /// </summary>
        public static IEnumerable<IPAddress> GetOperationalAddresses(NetworkInterfaceType networkInterfaceType = NetworkInterfaceType.Ethernet, OperationalStatus operationalStatus = OperationalStatus.Up, AddressFamily addressFamily = AddressFamily.InterNetwork)
        {
            var ifaceAddressQuery = from nic in NetworkInterface.GetAllNetworkInterfaces()
                                    where nic.OperationalStatus == operationalStatus
                                    where nic.NetworkInterfaceType == networkInterfaceType
                                    from address in nic.GetIPProperties().UnicastAddresses
                                    where address.Address.AddressFamily == addressFamily
                                    select address.Address;
            return ifaceAddressQuery;
        }

        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            var ipAddressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();
            if (ipAddressBytes.Length != subnetMaskBytes.Length) { throw new ArgumentException("Lengths of IP address and subnet mask do not match."); }
            var broadcastAddress = new byte[ipAddressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++) { broadcastAddress[i] = (byte)(ipAddressBytes[i] | (subnetMaskBytes[i] ^ 255)); }
            return new IPAddress(broadcastAddress);
        }

        public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
        {
            var ipAddressBytes = address.GetAddressBytes();
            var subnetMaskBytes = subnetMask.GetAddressBytes();
            if (ipAddressBytes.Length != subnetMaskBytes.Length) { throw new ArgumentException("Lengths of IP address and subnet mask do not match."); }
            var broadcastAddress = new byte[ipAddressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++) { broadcastAddress[i] = (byte)(ipAddressBytes[i] & (subnetMaskBytes[i])); }
            return new IPAddress(broadcastAddress);
        }

        public static bool IsInSameSubnet(this IPAddress address2, IPAddress address, IPAddress subnetMask)
        {
            var network1 = address.GetNetworkAddress(subnetMask);
            var network2 = address2.GetNetworkAddress(subnetMask);
            return network1.Equals(network2);
        }

        /// <summary>
        /// Requires at least two network bits, so hostpartLength must be 30 or less. Each octet is
        /// 255 if it lies wholly in the network part, 0 if it lies wholly after it, and otherwise a
        /// run of ones padded to eight bits. Host length 12 gives net length 20, so octet 2 gets
        /// four ones, 11110000 = 240, giving 255.255.240.0. Zero or negative host lengths give
        /// 255.255.255.255.
        /// </summary>
        public static IPAddress CreateByHostBitLength(int hostpartLength)
        {
            int netPartLength = 32 - hostpartLength; if (netPartLength < 2)
                throw new ArgumentException("Number of hosts is to large for IPv4");

            Byte[] binaryMask = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                if (i * 8 + 8 <= netPartLength) { binaryMask[i] = (byte)255; }
                else if (i * 8 > netPartLength) { binaryMask[i] = (byte)0; }
                else
                {
                    int oneLength = netPartLength - i * 8;
                    string binaryOctet = string.Empty.PadLeft(oneLength, '1').PadRight(8, '0');
                    binaryMask[i] = Convert.ToByte(binaryOctet, 2);
                }
            }
            return new IPAddress(binaryMask);
        }

        /// <summary>
        /// A prefix of 24 becomes 8 host bits, giving 255.255.255.0.
        /// </summary>
        public static IPAddress CreateByNetBitLength(int netpartLength)
        {
            return CreateByHostBitLength(32 - netpartLength);
        }

        public static IPAddress CreateByHostNumber(int numberOfHosts)
        {
            String b = Convert.ToString(numberOfHosts + 1, 2);
            return CreateByHostBitLength(b.Length);
        }        
    }
}
