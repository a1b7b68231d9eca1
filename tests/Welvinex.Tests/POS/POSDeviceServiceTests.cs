using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Atol.Drivers10.Fptr;
using Microsoft.PointOfService;
using POSDeviceService;
using POSDeviceService.Service;
using Xunit;

namespace Welvinex.Tests.POS
{
    /// <summary>
    /// Declares the stand-in devices in their settings files for the time of the tests.
    /// </summary>
    public sealed class DeclaredDevices : IDisposable
    {
        private static readonly string PosExplorerSettings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PosExplorer.settings");
        private static readonly string FptrSettings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fptr.settings");

        public DeclaredDevices()
        {
            File.WriteAllLines(PosExplorerSettings, new[] { "CashDrawer;Drawer", "PosPrinter;Receipt printer", "Scanner;Scanner", "LineDisplay;Display" });
            File.WriteAllLines(FptrSettings, new[] { "ModelName=АТОЛ 30Ф", "SerialNumber=00106100000001" });
        }

        public void Dispose()
        {
            File.Delete(PosExplorerSettings);
            File.Delete(FptrSettings);
        }
    }

    public class POSDeviceServiceTests : IClassFixture<DeclaredDevices>
    {
        [Export]
        public class DeviceService : POSDeviceGenericService
        {
        }

        private static readonly POSReceipt Receipt = new POSReceipt
        {
            Entries = new[]
            {
                new POSReceiptItemEntry { Description = "Coffee", UnitName = "cup", UnitPrice = 40, Quantity = 2, Total = 80, TaxRate = 20 },
                new POSReceiptItemEntry { Description = "1 hour", UnitPrice = 70, Quantity = 1, Total = 70, TaxRate = 0 }
            },
            Payments = new[]
            {
                new POSReceiptPaymentEntry { PaymentMethod = FiscalPrinterPaymentMethods.CreditCard, Amount = 50 },
                new POSReceiptPaymentEntry { PaymentMethod = FiscalPrinterPaymentMethods.Cash, Amount = 100 }
            }
        };

        [Fact]
        public void DiscoveryFindsTheDeclaredDevicesByType()
        {
            // Windows print queues (POSPrinterDeviceDiscoveryService) need System.Printing, which Mono lacks.
            var catalog = new TypeCatalog(typeof(DeviceService), typeof(POSNETDiscoveryService), typeof(POSAtolDeviceDiscoveryService), typeof(SerialPortScannerDiscoveryService));
            using (var container = new CompositionContainer(catalog))
            {
                var service = container.GetExportedValue<DeviceService>();

                Assert.Equal(new[] { "Drawer" }, service.Get(POSDeviceType.CashDrawer).Select(device => device.Name));
                Assert.Equal(new[] { "Receipt printer" }, service.Get(POSDeviceType.Printer).Select(device => device.Name));
                Assert.Contains("Scanner", service.Get(POSDeviceType.BarcodeScanner).Select(device => device.Name));
                Assert.Equal(new[] { "АТОЛ 30Ф" }, service.Get(POSDeviceType.FiscalPrinter).Select(device => device.Name));
                Assert.Empty(service.Get(POSDeviceType.LineDisplay));
            }
        }

        [Fact]
        public void CashDrawerOpensOnlyOnceOpenedClaimedAndEnabled()
        {
            var discovery = new POSNETDiscoveryService();
            discovery.OnImportsSatisfied();
            var drawer = discovery.Get(POSDeviceType.CashDrawer).Single().CreateInstance<IPOSDeviceCashDrawer>();
            bool? reported = null;
            drawer.DrawerStatusChangeEvent += (sender, e) => reported = e.IsOpen;

            var closed = Assert.Throws<POSException>(() => drawer.Claim());
            Assert.IsType<PosControlException>(closed.InnerException);
            drawer.Open();
            Assert.Throws<PosControlException>(() => drawer.OpenDrawer());

            drawer.Claim();
            drawer.DeviceEnabled = true;
            drawer.OpenDrawer();
            Assert.True(drawer.IsDrawerOpen);
            Assert.True(reported);

            drawer.WaitForDrawerClose();
            Assert.False(drawer.IsDrawerOpen);
            Assert.False(reported);
        }

        [Fact]
        public void PrinterPrintsOnTheReceiptStation()
        {
            var device = new PosPrinter();
            var printer = new POSNETDevicePrinter(device, new POSNETDiscoveryService());
            printer.Open();
            printer.Claim();
            printer.DeviceEnabled = true;

            printer.Print("Receipt 1");

            Assert.Equal(new[] { new KeyValuePair<PrinterStation, string>(PrinterStation.Receipt, "Receipt 1") }, device.Printed);
        }

        [Fact]
        public async Task FiscalReceiptLeavesItsItemsTotalAndPaymentsInTheRegister()
        {
            var printer = new POSAtolDeviceDiscoveryService().Get(POSDeviceType.FiscalPrinter).Single().CreateInstance<IPOSDeviceFiscalPrinter>();

            var status = await printer.ReceiptPrintAsync(Receipt);

            Assert.Equal(FiscalPrinterReceiptPrintStatus.OK, status.Status);
            var printed = Fptr.Receipts.Last();
            Assert.Equal((uint)FiscalPrinterAtolReceiptTypes.LIBFPTR_RT_SELL, printed.Type);
            Assert.Equal(new[] { ("Coffee", 40.0, 2.0, 80.0, 7u, "cup"), ("1 hour", 70.0, 1.0, 70.0, 5u, null) },
                printed.Positions.Select(p => (p.Name, p.Price, p.Quantity, p.Sum, p.TaxType, p.MeasurementUnit)));
            Assert.Equal(150.0, printed.Total);
            Assert.Equal(new[] { (1u, 50.0), (0u, 100.0) }, printed.Payments.Select(p => (p.Type, p.Sum)));
        }

        [Fact]
        public async Task VoidedReceiptIsReturnedWithItsItemsAndPayments()
        {
            var printer = new POSAtolDeviceDiscoveryService().Get(POSDeviceType.FiscalPrinter).Single().CreateInstance<IPOSDeviceFiscalPrinter>();

            await printer.ReceiptVoidAsync(Receipt);

            var returned = Fptr.Receipts.Last();
            Assert.Equal((uint)FiscalPrinterAtolReceiptTypes.LIBFPTR_RT_SELL_RETURN, returned.Type);
            Assert.Equal(new[] { "Coffee", "1 hour" }, returned.Positions.Select(p => p.Name));
            Assert.Equal(150.0, returned.Total);
            Assert.Equal(new[] { (1u, 50.0), (0u, 100.0) }, returned.Payments.Select(p => (p.Type, p.Sum)));
        }

        [Fact]
        public void ScanMatchesABarcodeOnTheDecodedDataAndANameOnTheRawData()
        {
            var scan = new ScannerDataEventArgs(Encoding.ASCII.GetBytes("0104601234567893"), Encoding.ASCII.GetBytes("04601234567893"), BarCodeSymbology.Unknown);

            Assert.True(scan.Match("04601234567893", true));
            Assert.False(scan.Match("04601234567893"));
            Assert.True(scan.Match("0104601234567893"));
            Assert.False(scan.Match(null, true));
        }
    }
}
