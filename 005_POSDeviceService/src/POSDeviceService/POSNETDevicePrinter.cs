/*
 * Thin adapter over a POS for .NET PosPrinter. Print and PrintNormal both send the given text
 * unchanged to the receipt station, so they behave the same.
 */
using Microsoft.PointOfService;

namespace POSDeviceService
{
    public class POSNETDevicePrinter : POSNETDevice<PosPrinter>, IPOSNETDevicePrinter
    {
        #region Конструктор

        public POSNETDevicePrinter(PosPrinter device, IPOSDeviceDiscoveryService discoveryService) : base(device, discoveryService)
        {
        }

        #endregion

        #region IPOSDeviceGenericPrinter

        /// <summary>
        /// Печать сырых данных.
        /// </summary>
        public void Print(string data)
        {
            Device.PrintNormal(PrinterStation.Receipt, data);
        }

        #endregion

        #region IPOSNETDevicePrinter

        /// <summary>
        /// Implements IPOSNETDevicePrinter with the same receipt-station call as Print.
        /// </summary>
        public void PrintNormal(string line)
        {
            Device.PrintNormal(PrinterStation.Receipt, line);
        }

        #endregion
    }
}
