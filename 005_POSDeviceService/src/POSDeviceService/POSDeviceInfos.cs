/*
 * Concrete device descriptions for three sources: a configured fiscal printer with an operator
 * display name and password, a Windows print queue, and a device reported by the POS for .NET
 * library. Each one stores the discovery service that will create its device.
 */
using System;
using System.Printing;
using Microsoft.PointOfService;

namespace POSDeviceService
{
    public class POSDeviceFiscalPrinterInfo : POSDeviceInfoBase
    {
        public POSDeviceFiscalPrinterInfo(string name, IPOSDeviceDiscoveryService discoveryService) : base(name)
        {
            DiscoveryService = discoveryService ?? throw new ArgumentNullException(nameof(discoveryService));
        }

        public override POSDeviceType Type => POSDeviceType.FiscalPrinter;

        public string DisplayName { get; set; }

        public string AccessPassword { get; set; }
    }

    public class POSDeviceInfoPrinter : POSDeviceInfoBase
    {
        /// <summary>
        /// The name and FullName are copied from the print queue once, at construction time.
        /// </summary>
        public POSDeviceInfoPrinter(PrintQueue deviceInfo, IPOSDeviceDiscoveryService discoveryService) : base(deviceInfo.Name)
        {
            if (deviceInfo == null)
            {
                throw new ArgumentNullException(nameof(deviceInfo));
            }

            FullName = deviceInfo.FullName;

            DiscoveryService = discoveryService ?? throw new ArgumentNullException(nameof(discoveryService));
        }

        public string FullName { get; protected set; }

        public override POSDeviceType Type => POSDeviceType.PosPrinter;
    }

    public class POSNETDeviceInfo : POSDeviceInfoBase, IPOSNETDeviceInfo
    {
        public POSNETDeviceInfo(DeviceInfo deviceInfo, IPOSDeviceDiscoveryService discoveryService) : base(deviceInfo.ServiceObjectName)
        {
            DiscoveryService = discoveryService ?? throw new ArgumentNullException(nameof(discoveryService));
            DeviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
        }

        /// <summary>
        /// Parses the Type string of the device info on every read. Enum.Parse here is
        /// case-sensitive and throws ArgumentException when the string names no POSDeviceType
        /// member.
        /// </summary>
        public override POSDeviceType Type => (POSDeviceType)Enum.Parse(typeof(POSDeviceType), DeviceInfo.Type);

        public DeviceInfo DeviceInfo { get; protected set; }
    }
}
