using Manager.Services;
using POSDeviceService;
using SharedLib;
using SharedLib.Configuration;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using SharedLib.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// InheritedExport makes every subclass a MEF export of DeviceViewModel. This is how the
    /// ImportMany Items list in DevicesViewModel is filled without each device view model being
    /// registered separately.
    /// </summary>
    [InheritedExport]
    public abstract class DeviceViewModel : SelectViewModelBaseOfType<IPOSDeviceInfo, IView>, IPartImportsSatisfiedNotification
    {
        [Import]
        protected POSDeviceManagerService DeviceManager { get; set; }

        [Import]
        protected ConfigurationService ConfigurationService { get; set; }

        protected DeviceViewModel(IView view) : base(view)
        {
        }

        /// <summary>
        /// Gets the localization service.
        /// </summary>
        [Import]
        protected LocalizationService LocalizationService { get; set; }

        /// <summary>
        /// Gets the header content for the printer settings control.
        /// </summary>
        [IgnorePropertyModification]
        public virtual string Header
        {
            get
            {
                // Device types without a key here fall through to "?". A subclass whose type is
                // not listed overrides Header instead.
                switch (DeviceType)
                {
                    case POSDeviceType.Printer:
                        return LocalizationService.LocUpper("DEVICE_POS_PRINTER");
                    case POSDeviceType.CashDrawer:
                        return LocalizationService.LocUpper("DEVICE_CASH_DRAWER");
                    case POSDeviceType.BarcodeScanner:
                        return LocalizationService.LocUpper("DEVICE_BARCODE_SCANNER");
                    default:
                        return "?";
                }
            }
        }

        /// <summary>
        /// Gets the icon resource name that should be used for the button.
        /// </summary>
        [IgnorePropertyModification]
        public abstract string IconResource { get; }

        /// <summary>
        /// Gets the device type the view model is for.
        /// </summary>
        [IgnorePropertyModification]
        public POSDeviceType DeviceType { get; set; }

        [IgnorePropertyModification]
        internal bool HasEnumerated { get; set; }

        public abstract void Enumerate();

        /// <summary>
        /// Gets the configuration object that contains the settings from the UI.
        /// </summary>
        /// <returns></returns>
        public virtual POSDeviceConfig GetConfiguration()
        {
            // Until Enumerate has succeeded there is no real selection, so the saved scanner or
            // drawer settings are returned as they are instead of being replaced with an empty
            // name. A null anywhere along the ConfigurationService chain yields null. Other device
            // types get an empty config.
            if (!HasEnumerated)
            {
                switch (DeviceType)
                {
                    case POSDeviceType.BarcodeScanner:
                        return ConfigurationService?.Current?.Devices?.BarcodeScanner;
                    case POSDeviceType.CashDrawer:
                        return ConfigurationService?.Current?.Devices?.CashDrawer;
                    default:
                        return new POSDeviceConfig();
                }
            }
            // Provider is the full type name of the discovery service that found the selected
            // device. With no selection, Name and Provider are both null.
            return new POSDeviceConfig
            {
                Name = SelectedItem?.Name,
                Provider = SelectedItem?.DiscoveryService.GetType().FullName
            };
        }

        /// <summary>
        /// Handle when dependecies have been satisifed by MEF
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
        }
    }
}
