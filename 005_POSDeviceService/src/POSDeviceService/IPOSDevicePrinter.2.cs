using System.Collections.Generic;
using System.Threading.Tasks;

namespace POSDeviceService
{
    public interface IPOSDevicePrinter : IPOSDeviceGenericPrinter, IPOSDevice
    {
        void Print(byte[] data);

        void Print(System.Windows.Documents.FixedDocument document);

        bool RawCommand(byte[] command);

        bool RawCommand(string command);

        System.Printing.PrintQueue Queue { get; }

        Task<bool> RawCommandAsync(string command);
    }
}
