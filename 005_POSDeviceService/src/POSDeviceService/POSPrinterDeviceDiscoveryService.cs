/*
 * Lists installed Windows printers as POS printers and creates POSDevicePrinter instances for
 * them. Each installed printer name is resolved to a PrintQueue: names of the form \\machine\queue
 * open on that print server, others on the local server. Get without a type delegates to
 * Get(PosPrinter), and any other requested type yields nothing.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Text.RegularExpressions;

namespace POSDeviceService
{
    /// <summary>Служба обнаружения устройств принтера.</summary>
    [Export(typeof(IPOSDeviceDiscoveryService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class POSPrinterDeviceDiscoveryService : POSDeviceDiscoveryServiceBase
    {
        [ImportingConstructor]
        public POSPrinterDeviceDiscoveryService()
        {
        }

        public override IEnumerable<IPOSDeviceInfo> Get()
        {
            return Get(POSDeviceType.PosPrinter);
        }

        public override IEnumerable<IPOSDeviceInfo> Get(POSDeviceType type)
        {
            if( type != POSDeviceType.PosPrinter )
            {
                return Enumerable.Empty<IPOSDeviceInfo>();
            }

            var localServer = new LocalPrintServer();
            var defaultPrinter = localServer.DefaultPrintQueue;

            var printQueryable = PrinterSettings.InstalledPrinters.Cast<string>().Select(printerName =>
            {
                // The lazy machine group stops at the first backslash after the leading pair. For
                // example, \\srv\office\Receipt gives machine \\srv and queue office\Receipt,
                // while a plain name like Receipt does not match.
                var match = Regex.Match(printerName, @"(?<machine>\\\\.*?)\\(?<queue>.*)");

                PrintQueue printer;
                if (match.Success)
                {
                    var printServer = new PrintServer(match.Groups["machine"].Value);
                    printer = (PrintQueue) printServer.GetPrintQueue(match.Groups["queue"].Value);
                }
                else
                {
                    printer = localServer.GetPrintQueue(printerName);
                }

                return printer;
            });
            // ToArray opens every queue once, right here. Only the wrapping into
            // POSDeviceInfoPrinter stays lazy.
            return printQueryable.ToArray().Select(printDevice => new POSDeviceInfoPrinter(printDevice, this) );
        }

        public override IPOSDevice Create(IPOSDeviceInfo deviceInfo)
        {
            if( deviceInfo == null )
            {
                throw new System.ArgumentNullException( nameof( deviceInfo ) );
            }

            // For any other info type, `as` gives null and the FullName access below throws
            // NullReferenceException.
            var deviceInfoPrinter = deviceInfo as POSDeviceInfoPrinter;

            Match match = Regex.Match(deviceInfoPrinter.FullName, @"(?<machine>\\\\.*?)\\(?<queue>.*)");
            PrintQueue printer;
            if (match.Success)
            {
                using (new PrintServer(match.Groups["machine"].Value).GetPrintQueue(match.Groups["queue"].Value))
                {
                    printer = new PrintServer(match.Groups["machine"].Value).GetPrintQueue(match.Groups["queue"].Value);
                }
            }
            else
            {
                using (var server = new PrintServer())
                {
                    printer = server.GetPrintQueue(deviceInfoPrinter.FullName);
                }
            }

            // The queue is handed to POSDevicePrinter, which disposes it when the device closes.
            return new POSDevicePrinter( printer, this );
        }
    }
}
