using System.ComponentModel.Composition;
using Manager.Services;
using Manager.Views;
using POSDeviceService;
using SharedLib;
using SharedLib.Configuration;

namespace Manager.ViewModels
{
    public class PosRfidDeviceViewModel : DeviceViewModel
    {
        /// <summary>
        /// Held as an int for binding. Enumerate uses 0 when no RFID config is saved, and
        /// GetConfiguration casts it back to RFIDScanUserCardActions.
        /// </summary>
        private int scanUserCardDefaultAction;

        [ImportingConstructor]
        public PosRfidDeviceViewModel(RFIDDeviceView view) : base(view)
        {
            DeviceType = POSDeviceType.BarcodeScanner;
        }

        [Import]
        private RFIDScannerService RFIDScannerService { get; set; }

        /// <summary>
        /// The behaviour to use when scanning a user card
        /// </summary>
        public int ScanUserCardDefaultAction
        {
            get { return scanUserCardDefaultAction; }
            set { SetProperty(ref scanUserCardDefaultAction, value); }
        }

        /// <summary>
        /// Gets if the there are attached devices
        /// </summary>
        public bool HasAttachedDevices
        {
            get
            {
                // Reflects only whether the RFID scanner service has initialized; no devices are
                // counted.
                return RFIDScannerService.IsInitialized;
            }
        }

        /// <summary>
        /// Gets the header content for the scanner settings control.
        /// </summary>
        public override string Header => LocalizationService.LocUpper("DEVICE_RFID_SCANNER");

        /// <summary>
        /// Gets the icon resource name that should be used for the button.
        /// </summary>
        public override string IconResource => "appbar_connection_wifi_variant";

        /// <summary>
        /// Only the default card action is loaded here. Unlike the other device view models, this
        /// does not fill Items or change SelectedItem.
        /// </summary>
        public override void Enumerate()
        {
            var config = ConfigurationService?.Current?.Devices?.RFIDScanner;

            ScanUserCardDefaultAction = config != null ? (int)config.ScanUserCardDefaultAction : 0;
        }

        public override POSDeviceConfig GetConfiguration()
        {
            // The int is cast back without checking that it is a defined RFIDScanUserCardActions
            // value.
            var config = new POSDeviceRFIDConfig
            {
                Name = SelectedItem?.Name,
                Provider = SelectedItem?.DiscoveryService?.GetType().FullName,
                ScanUserCardDefaultAction = (RFIDScanUserCardActions)ScanUserCardDefaultAction
            };

            return config;
        }

    }
}
