/*
 * Describes a serial port as a Scanner device entry, keeping the port name and the discovery
 * service that created it.
 */
using System;

namespace POSDeviceService
{
    public sealed class POSDeviceInfoSerialPortScanner : POSDeviceInfoBase
    {
        public POSDeviceInfoSerialPortScanner(string name, IPOSDeviceDiscoveryService discoveryService) : base(name)
        {
            DiscoveryService = discoveryService;
        }

        public override POSDeviceType Type => POSDeviceType.Scanner;
    }
}
