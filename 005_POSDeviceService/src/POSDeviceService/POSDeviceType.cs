/*
 * Lists the kinds of device used to filter discovery and to describe devices.
 */
namespace POSDeviceService
{
    public enum POSDeviceType
    {
        PosPrinter = 0,
        /// <summary>
        /// Aliases share values, so Printer equals PosPrinter and BarcodeScanner equals Scanner.
        /// </summary>
        Printer = PosPrinter,
        Scanner = 1,
        BarcodeScanner = Scanner,
        CashDrawer = 2,
        Msr = 3,
        KeyLock = 4,
        CheckScanner = 5,
        LineDisplay = 6,
        PinPad = 7,
        PosKeyboard = 8,
        FiscalPrinter = 14
    }
}
