/*
 * Exports a discovery service that lists one scanner entry per serial port name and creates a
 * POSDeviceSerialPortScanner for a chosen entry, passing itself as its discovery service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO.Ports;
using System.Linq;

namespace POSDeviceService.Service
{   /// <summary>
    /// Scanner discovery service for device type SerialPortScanner
    /// </summary> 
    [Export(typeof(IPOSDeviceDiscoveryService))]
    [Export(typeof(SerialPortScannerDiscoveryService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class SerialPortScannerDiscoveryService : POSDeviceDiscoveryServiceBase
    {
        public override IPOSDevice Create(IPOSDeviceInfo deviceInfo)
        {
            return new POSDeviceSerialPortScanner(deviceInfo.Name, this);
        }

        public override IEnumerable<IPOSDeviceInfo> Get()
        {
            // Port names are read once per call, and new info objects are created each time the
            // result is enumerated.
            return SerialPort.GetPortNames().Select(x => new POSDeviceInfoSerialPortScanner(x, this));
        }
    }

}
