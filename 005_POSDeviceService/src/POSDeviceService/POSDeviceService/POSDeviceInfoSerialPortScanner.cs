using System;

namespace POSDeviceService
{
    public sealed class POSDeviceInfoSerialPortScanner : POSDeviceInfoBase
    {
        public POSDeviceInfoSerialPortScanner(string name, IPOSDeviceDiscoveryService pOSDeviceDiscoveryService) : base(name)
        {
            DiscoveryService = pOSDeviceDiscoveryService;
        }

        public override POSDeviceType Type => POSDeviceType.Scanner;
    }
}
