/*
 * Adds to the common device contract an event carrying scanned data.
 */
using System;

namespace POSDeviceService
{
    public interface IPOSDeviceScanner : IPOSDevice
    {
        event EventHandler<ScannerDataEventArgs> ScanDataEvent;
    }
}
