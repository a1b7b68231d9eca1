using System;

namespace SharedLib.Configuration
{
    /// <summary>
    /// The point of sale devices the Manager uses.
    /// </summary>
    [Serializable]
    public class DevicesConfig
    {
        public POSDevicePrinterConfig Printer { get; set; }

        public POSDeviceConfig CashDrawer { get; set; }

        public POSDeviceConfig BarcodeScanner { get; set; }

        public POSDeviceRFIDConfig RFIDScanner { get; set; }
    }

    /// <summary>
    /// A point of sale device: its name and the full type name of the discovery service that provides it.
    /// </summary>
    [Serializable]
    public class POSDeviceConfig
    {
        public string Name { get; set; }

        public string Provider { get; set; }
    }

    /// <summary>
    /// The receipt printer.
    /// </summary>
    [Serializable]
    public class POSDevicePrinterConfig : POSDeviceConfig
    {
        /// <summary>
        /// Gets or sets the command sent to the printer to open the cash drawer attached to it.
        /// </summary>
        public string OpenCashDrawerCommand { get; set; }

        public bool ReceiptPrintEnabled { get; set; }

        public int? ReceiptCount { get; set; }

        public bool DepositReceiptEnabled { get; set; }

        public int? DepositReceiptCount { get; set; }
    }

    /// <summary>
    /// The RFID card scanner.
    /// </summary>
    [Serializable]
    public class POSDeviceRFIDConfig : POSDeviceConfig
    {
        public RFIDScanUserCardActions ScanUserCardDefaultAction { get; set; }
    }
}
