/*
 * Fills the barcode scanner settings page. The constructor fixes the device type, and Enumerate
 * reloads the device list from the device manager and reselects the scanner named in the saved
 * configuration. Once the device list has loaded, HasEnumerated is set, and from then on the
 * inherited GetConfiguration builds its result from the current selection instead of returning the
 * stored one.
 */
using System.ComponentModel.Composition;
using Manager.Views;
using POSDeviceService;
using System.Linq;

namespace Manager.ViewModels
{
    public class PosBarcodeScannerDeviceViewModel : DeviceViewModel
    {
        [ImportingConstructor]
        public PosBarcodeScannerDeviceViewModel(BarcodeDeviceView view) : base(view)
        {
            DeviceType = POSDeviceType.BarcodeScanner;
        }

        /// <summary>
        /// Gets the icon resource name that should be used for the button.
        /// </summary>
        public override string IconResource => "appbar_barcode";

        /// <summary>
        /// Enumerates the list of devices.
        /// </summary>
        public override void Enumerate()
        {
            Items = DeviceManager.Get(POSDeviceType.BarcodeScanner).ToList();

            var cfg = ConfigurationService?.Current?.Devices?.BarcodeScanner;
            var currentDeviceName = cfg?.Name;
            if (!string.IsNullOrWhiteSpace(currentDeviceName))
            {
                // If no listed device has the saved name, FirstOrDefault returns null and nothing
                // is selected.
                SelectedItem = Items.Where(device => device.Name == currentDeviceName).FirstOrDefault();
            }
            else
            {
                SelectedItem = null;
            }
        }
    }
}
