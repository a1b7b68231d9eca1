/*
 * Abstract contract for fiscal printers built on the base device: receipt printing and voiding,
 * shift open and close, shift status and printer reset. Every operation returns a ValueTask, so an
 * implementation may complete synchronously without allocating a Task.
 */
using System.Threading.Tasks;

namespace POSDeviceService
{
    public abstract class POSDeviceFiscalPrinter : POSDeviceBase, IPOSDeviceFiscalPrinter
    {
        public POSDeviceFiscalPrinter(string name, IPOSDeviceDiscoveryService deviceDiscoveryService ) : base(name, deviceDiscoveryService)
        {

        }

        public abstract ValueTask<PosDeviceFiscalPrinterPrintStatus> ReceiptPrintAsync(POSReceipt receipt);

        public abstract ValueTask ReceiptVoidAsync(POSReceipt receipt);
       
        public abstract ValueTask<FiscalPrinterShiftInfo> GetShiftInfoAsync();

        public abstract ValueTask ResetPrinterAsync();

        public abstract ValueTask<PosDeviceFiscalPrinterPrintStatus> ShiftCloseAsync();

        public abstract ValueTask<PosDeviceFiscalPrinterPrintStatus> ShiftOpenAsync();
    }
}
