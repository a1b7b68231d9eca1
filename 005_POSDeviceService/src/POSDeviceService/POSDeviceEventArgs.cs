/*
 * Event payloads for a cash drawer open flag, a device description and scanned barcode data. Each
 * payload receives its values in the constructor; outside code can read them but not set them.
 */
using System;
using Microsoft.PointOfService;

namespace POSDeviceService
{
    public class CashDrawerEventArgs : EventArgs
    {
        public CashDrawerEventArgs(bool isOpen)
        {
            IsOpen = isOpen;
        }

        public bool IsOpen { get; protected set; }
    }

    public class POSDeviceEventArgs : EventArgs
    {
        public POSDeviceEventArgs(IPOSDeviceInfo device)
        {
            DeviceInfo = device ?? throw new ArgumentNullException(nameof(device));
        }

        public IPOSDeviceInfo DeviceInfo { get; protected set; }

    }

    public class ScannerDataEventArgs : EventArgs
    {
        public ScannerDataEventArgs(byte[] rawData, byte[] decodedData, POSBarCodeSymbology symbology)
        {
            // Raw scan bytes are required. Decoded data may be null and is stored as given, with
            // no copy made.
            if (rawData == null)
            {
                throw new ArgumentNullException(nameof(rawData));
            }

            RawData = rawData;
            DecodedData = decodedData;
            Symbology = symbology;
        }
        
        public byte[] RawData { get; protected set; }

        public byte[] DecodedData { get; protected set; }

        public POSBarCodeSymbology Symbology { get; protected set; }
    }

}
