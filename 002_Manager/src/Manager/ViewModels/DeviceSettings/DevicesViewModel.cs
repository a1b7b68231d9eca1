using System;
using System.Collections.Generic;
using SharedLib;
using SharedLib.Configuration;
using Microsoft.PointOfService;
using System.ComponentModel.Composition;
using System.Linq;
using POSDeviceService;
using SharedLib.ViewModels;
using Manager.Views;
using Manager.Services;

namespace Manager.ViewModels
{
    /// <summary>
    /// Items is filled by MEF with every exported DeviceViewModel subclass.
    /// </summary>
    [Export]
    public class DevicesViewModel : ItemsListViewModelBaseOfType<DeviceViewModel, DevicesView>, IPartImportsSatisfiedNotification
    {
        private bool posNetInstalled = false;

        [ImportingConstructor]
        public DevicesViewModel(DevicesView view)
            : base(view)
        {
        }

        [Import]
        private ManagerLogService ManagerLogService { get; set; }

        /// <summary>
        /// Gets the list of device view models that are available for selection.
        /// </summary>
        [IgnorePropertyModification]
        [ImportMany]
        public override IList<DeviceViewModel> Items
        {
            get { return base.Items; }
            set { base.Items = value; }
        }

        /// <summary>
        /// Checks to see if Pos-Net is installed
        /// </summary>
        [IgnorePropertyModification]
        public bool POSNetInstalled
        {
            get { return posNetInstalled; }
            set { SetProperty(ref posNetInstalled, value); }
        }

        /// <summary>
        /// Get the configuration for all of the devices.
        /// </summary>
        /// <returns></returns>
        public DevicesConfig GetConfiguration()
        {
            // Each device view model type is expected at most once. SingleOrDefault throws if two
            // of the same type are imported, and a missing type leaves its entry null. The printer
            // and RFID results are cast with as, so a config of any other type also becomes null.
            return new DevicesConfig
            {
                Printer = ItemsOfType<PosPrinterDeviceViewModel>().SingleOrDefault()?.GetConfiguration() as POSDevicePrinterConfig,
                CashDrawer = ItemsOfType<PosCashDrawerDeviceViewModel>().SingleOrDefault()?.GetConfiguration(),
                BarcodeScanner = ItemsOfType<PosBarcodeScannerDeviceViewModel>().SingleOrDefault()?.GetConfiguration(),
                RFIDScanner = ItemsOfType<PosRfidDeviceViewModel>().SingleOrDefault()?.GetConfiguration() as POSDeviceRFIDConfig
            };
        }

        /// <summary>
        /// Handles the selected item being changed when the change has been completed.
        /// </summary>
        /// <param name="newItem"></param>
        /// <param name="oldItem"></param>
        protected override void OnSelectedItemChangedCompleted(DeviceViewModel newItem, DeviceViewModel oldItem)
        {
            try
            {
                base.OnSelectedItemChangedCompleted(newItem, oldItem);
                // Need to enumerate the item since it has changed
                newItem.Enumerate();
                // Set only after Enumerate returns without throwing. After a failed enumeration,
                // GetConfiguration on that device keeps returning the saved settings.
                newItem.HasEnumerated = true;
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the selection change still stands.
                ManagerLogService.AddError($"Failed to enumerate printers. Error {e.Message}", e);
            }
        }

        /// <summary>
        /// Handle when dependecies have been satisifed by MEF
        /// </summary>
        public void OnImportsSatisfied()
        {
            try
            {
                // The PosExplorer is created only as a probe for POS for .NET and is then
                // discarded. Only these two exception types count as not installed; any other
                // exception propagates out of MEF composition.
                new PosExplorer();
                POSNetInstalled = true;
            }
            catch (TypeInitializationException)
            {
                POSNetInstalled = false;
            }
            catch (NullReferenceException)
            {
                POSNetInstalled = false;
            }
        }
    }
}
