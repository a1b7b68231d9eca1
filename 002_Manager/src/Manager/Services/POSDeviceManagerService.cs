/*
 * Drives a point-of-sale barcode scanner, cash drawer and receipt printer from the devices section
 * of the app configuration. InitializeAsync loads that section and checks whether PosExplorer can
 * be created. InitDevicesAsync and DeInitDevicesAsync share one semaphore, so they never overlap.
 * InitDevicesAsync resolves each device through GetCurrent, which matches the configured provider
 * to an inherited discovery service by full type name and then matches the device by name.
 * DeInitDevicesAsync releases the devices in reverse order. A drawer can be opened directly or
 * through the printer, using raw commands decoded by GetRawPrinterCommands.
 */
using Microsoft.PointOfService;
using Newtonsoft.Json;
using POSDeviceService;
using SharedLib.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Manager.Services
{
    /// <summary>
    /// Exported under both the concrete type and the interface, so importers of either contract can
    /// receive it.
    /// </summary>
    [Export]
    [Export(typeof(IPOSDeviceManagerService))]
    public class POSDeviceManagerService : POSDeviceGenericService, IPOSDeviceManagerService
    {
        /// <summary>
        /// These device fields are filled by InitDevicesAsync and reset to null by
        /// DeInitDevicesAsync; the public properties only read them from outside.
        /// </summary>
        private IPOSDeviceScanner barcodeScanner;
        public IPOSDeviceScanner BarcodeScanner { get => barcodeScanner; private set => barcodeScanner = value; }

        private IPOSDeviceCashDrawer cashDrawer;
        public IPOSDeviceCashDrawer CashDrawer { get => cashDrawer; private set => cashDrawer = value; }

        private IPOSDeviceGenericPrinter receiptPrinter;
        public IPOSDeviceGenericPrinter ReceiptPrinter { get => receiptPrinter; private set => receiptPrinter = value; }

        /// <summary>
        /// Stays null until InitializeAsync runs, so the configuration-based flags below report
        /// false before then.
        /// </summary>
        public DevicesConfig Configuration { get; protected set; }

        /// <summary>
        /// True when a dedicated drawer is named, or when a named printer also has an open-drawer
        /// command; a command without a printer name does not count.
        /// </summary>
        public bool HasAnyCashDrawer
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Configuration?.CashDrawer?.Name))
                    return true;
                if (!string.IsNullOrWhiteSpace(Configuration?.Printer?.Name))
                    if (!string.IsNullOrWhiteSpace(Configuration?.Printer?.OpenCashDrawerCommand))
                        return true;
                return false;
            }
        }

        public bool HasPrinterConfiguration => !string.IsNullOrWhiteSpace(Configuration?.Printer?.Name);

        public bool POSNetInstalled { get; protected set; }

        /// <summary>
        /// Count 1 with max 1 makes this a mutex shared by device init and de-init.
        /// </summary>
        private readonly SemaphoreSlim DEVICE_INIT_LOCK = new SemaphoreSlim(1, 1);

        #region Private Methods

        /// <summary>
        /// Decodes a '|'-separated list of commands, each a ';'-separated list of decimal character
        /// codes; e.g. "65;66|67" yields "AB" then "C". The iterator is lazy, so a non-numeric code
        /// throws FormatException from int.Parse only while the caller enumerates.
        /// </summary>
        private IEnumerable<string> GetRawPrinterCommands(string commandString)
        {
            if (string.IsNullOrWhiteSpace(commandString))
                yield break;

            // RemoveEmptyEntries drops empty segments, so "65||66" gives two commands rather than
            // three.
            var commands = commandString.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var command in commands)
            {
                var chars = command
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(charString => int.Parse(charString))
                    .Select(charInt => (char)charInt)
                    .ToArray();

                var sb = new StringBuilder();
                sb.Append(chars);

                yield return sb.ToString();
            }
        }

        /// <summary>
        /// Logs instead of rethrowing, which lets one failing device not block the others.
        /// </summary>
        private void OnException(string message, Exception ex)
        {
            ManagerLogService.AddError(message, ex);
        }

        #endregion

        #region Events

        public event EventHandler<EventArgs> DevicesInitialized;

        public event EventHandler<EventArgs> DevicesDeinitialized;

        public event EventHandler<EventArgs> Initialized;

        #endregion

        #region Imports

        [Import]
        ConfigurationService ConfigurationService { get; set; }

        [Import]
        ManagerLogService ManagerLogService { get; set; }

        /// <summary>
        /// The constructor takes no arguments; the imported properties are assigned after
        /// construction, so they are not yet usable here.
        /// </summary>
        [ImportingConstructor]
        public POSDeviceManagerService()
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps T to its configuration section and device type; any other T leaves config null and
        /// returns default. A blank provider or name also returns default, but a configured
        /// provider or device that cannot be found throws.
        /// </summary>
        public T GetCurrent<T>() where T : IPOSDevice
        {
            // Only an initial value; every branch that finds a config assigns the real type.
            POSDeviceService.POSDeviceType type = POSDeviceService.POSDeviceType.CashDrawer;

            SharedLib.Configuration.POSDeviceConfig config = null;
            if (typeof(T) == typeof(IPOSDeviceScanner))
            {
                config = ConfigurationService?.Current?.Devices?.BarcodeScanner;
                type = POSDeviceService.POSDeviceType.Scanner;
            }
            else if (typeof(T) == typeof(IPOSDeviceGenericPrinter))
            {
                config = ConfigurationService?.Current?.Devices?.Printer;
                type = POSDeviceService.POSDeviceType.Printer;
            }
            else if (typeof(T) == typeof(IPOSDeviceCashDrawer))
            {
                config = ConfigurationService?.Current?.Devices?.CashDrawer;
                type = POSDeviceService.POSDeviceType.CashDrawer;
            }

            if (config != null)
            {
                if (string.IsNullOrWhiteSpace(config.Provider))
                {
                    return default(T);
                }

                if (string.IsNullOrWhiteSpace(config.Name))
                {
                    return default(T);
                }

                // SingleOrDefault throws InvalidOperationException if more than one discovery
                // service has the same full type name.
                var discovery = DiscoveryServices
                    .Where(x => x.GetType().FullName == config.Provider)
                    .SingleOrDefault();
                if (discovery == null)
                {
                    throw new POSServiceNotFoundException(config.Provider);
                }

                // Same rule for devices: two devices with the configured name cause a throw rather
                // than a choice.
                var info = discovery
                    .Get(type)
                    .ToList()
                    .Where(x => x.Name == config.Name)
                    .SingleOrDefault();
                if (info == null)
                {
                    throw new POSDeviceNotFoundException(config.Name);
                }

                return discovery
                    .Create<T>(info);
            }

            return default(T);
        }

        #endregion

        #region Async Methods

        /// <summary>
        /// Reads GetConfiguration(), whereas GetCurrent and OpenPrinterCashDrawerAsync read
        /// ConfigurationService.Current.
        /// </summary>
        public async Task InitializeAsync(CancellationToken ct)
        {
            // load the configuration
            Configuration = ConfigurationService.GetConfiguration()?.Devices;

            // check for posnet
            await Task.Run(() =>
            {
                // Only NullReferenceException is treated as "not installed"; any other exception
                // from PosExplorer propagates out of InitializeAsync.
                try
                {
                    var explorer = new PosExplorer();
                    POSNetInstalled = true;
                }
                catch (NullReferenceException)
                {
                    POSNetInstalled = false;
                }
            }).ConfigureAwait(false);

            // notify that we are initialized
            Initialized?.Invoke(this, new EventArgs());
        }

        public Task InitDevicesAsync()
        {
            return InitDevicesAsync(CancellationToken.None);
        }

        /// <summary>
        /// If the wait is cancelled, WaitAsync throws before the try, so the semaphore is correctly
        /// not released.
        /// </summary>
        public async Task InitDevicesAsync(CancellationToken ct)
        {
            await DEVICE_INIT_LOCK.WaitAsync(ct);

            try
            {
                //Get the POS devices
                try
                {
                    // The field is assigned before opening, so a device that fails in OpenAsync or
                    // ClaimAsync stays referenced and will still be closed by DeInitDevicesAsync.
                    barcodeScanner = GetCurrent<IPOSDeviceScanner>();

                    if (barcodeScanner != null)
                    {
                        await barcodeScanner.OpenAsync();
                        await barcodeScanner.ClaimAsync();
                        barcodeScanner.DeviceEnabled = true;
                    }
                }
                catch (Exception deviceException)
                {
                    OnException("Failed to initialize Barcode Scanner: " + deviceException.Message + ".", deviceException);
                }

                // Each device has its own try, so a failure is logged and the next device is still
                // attempted.
                try
                {
                    cashDrawer = GetCurrent<IPOSDeviceCashDrawer>();

                    // The drawer is only opened and enabled here; it is claimed in
                    // OpenCashDrawerAsync each time it is used.
                    if (cashDrawer != null)
                    {
                        await cashDrawer.OpenAsync();
                        cashDrawer.DeviceEnabled = true;
                    }
                }
                catch (Exception deviceException)
                {
                    OnException("Failed to initialize Cash Drawer: " + deviceException.Message + ".", deviceException);
                }

                try
                {
                    receiptPrinter = GetCurrent<IPOSDeviceGenericPrinter>();

                    if (receiptPrinter != null)
                    {
                        await receiptPrinter.OpenAsync();
                        await receiptPrinter.ClaimAsync();
                        receiptPrinter.DeviceEnabled = true;
                    }
                }
                catch (Exception deviceException)
                {
                    OnException("Failed to initialize Receipt Printer: " + deviceException.Message + ".", deviceException);
                }

                //Notify that the devices were initalized
                DevicesInitialized?.Invoke(this, new EventArgs());
            }
            catch
            {
                throw;
            }
            finally
            {
                DEVICE_INIT_LOCK.Release();
            }
        }

        public Task DeInitDevicesAsync()
        {
            return DeInitDevicesAsync(CancellationToken.None);
        }

        /// <summary>
        /// Releases the printer, then the drawer, then the scanner, the reverse of init order.
        /// </summary>
        public async Task DeInitDevicesAsync(CancellationToken ct)
        {
            await DEVICE_INIT_LOCK.WaitAsync(ct);

            try
            {
                if (receiptPrinter != null)
                {
                    try
                    {
                        receiptPrinter?.Disable();
                        await receiptPrinter?.CloseAsync();
                    }
                    catch (Exception deviceException)
                    {
                        OnException("Failed to de-initialize Receipt Printer: " + deviceException.Message + ".", deviceException);
                    }
                    finally
                    {
                        // Cleared in finally even when closing fails, so a later InitDevicesAsync
                        // starts from null fields.
                        receiptPrinter = null;
                    }
                }

                if (cashDrawer != null)
                {
                    try
                    {
                        cashDrawer?.Disable();
                        await cashDrawer?.CloseAsync();
                    }
                    catch (Exception deviceException)
                    {
                        OnException("Failed to de-initialize Cash Drawer: " + deviceException.Message + ".", deviceException);
                    }
                    finally
                    {
                        cashDrawer = null;
                    }
                }

                if (barcodeScanner != null)
                {
                    try
                    {
                        barcodeScanner?.Disable();
                        await barcodeScanner?.CloseAsync();
                    }
                    catch (Exception deviceException)
                    {
                        OnException("Failed to de-initialize Barcode Scanner: " + deviceException.Message + ".", deviceException);
                    }
                    finally
                    {
                        barcodeScanner = null;
                    }
                }

                //Notify that the devices were deinitialized
                DevicesDeinitialized?.Invoke(this, new EventArgs());
            }
            catch
            {
                throw;
            }
            finally
            {
                DEVICE_INIT_LOCK.Release();
            }
        }

        /// <summary>
        /// Runs only when the receipt printer also implements IPOSDevicePrinter; otherwise it
        /// returns without doing anything.
        /// </summary>
        public async Task OpenPrinterCashDrawerAsync()
        {
            var printer = this.ReceiptPrinter as IPOSDevicePrinter;
            if (printer != null)
            {
                //Send the POSNET cash drawer command
                string printerCommand = ConfigurationService?.Current?.Devices?.Printer?.OpenCashDrawerCommand;
                if (!string.IsNullOrWhiteSpace(printerCommand))
                {
                    // Commands are sent one at a time and each is awaited; a malformed code throws
                    // partway through, after earlier commands were already sent.
                    foreach (var commandChars in GetRawPrinterCommands(printerCommand))
                    {
                        await printer.RawCommandAsync(commandChars);
                    }
                }
            }
        }

        /// <summary>
        /// The local copies the property once, so the null check and both calls use the same
        /// instance.
        /// </summary>
        public async Task OpenCashDrawerAsync()
        {
            var cashDrawer = this.CashDrawer;
            if (cashDrawer != null)
            {
                // Claims on every call, because InitDevicesAsync opens the drawer but never claims
                // it.
                await cashDrawer.ClaimAsync();
                await cashDrawer.OpenDrawerAsync();
            }
        }

        /// <summary>
        /// The printer path runs first; if it throws, the dedicated drawer is not opened.
        /// </summary>
        public async Task OpenAllCashDrawersAsync()
        {
            await this.OpenPrinterCashDrawerAsync();
            await this.OpenCashDrawerAsync();
        }

        #endregion
    }
}
