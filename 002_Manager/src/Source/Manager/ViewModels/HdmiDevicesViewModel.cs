/*
 * Manages the HDMI device list. Each add or edit opens a fresh HdmiDeviceEditViewModel dialog, and
 * the result is copied into list rows only when the dialog returns true.
 */
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    public class HdmiDevicesViewModel : ItemsListViewModelBase<HdmiDeviceEditViewModelProxy, IView>
    {
        [ImportingConstructor]
        public HdmiDevicesViewModel(HdmiDevicesView view)
            : base(view)
        {
            IsTrackingModifications = true;
        }

        [Import]
        public CompositionService CompostionService { get; set; }

        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        protected override void OnAddCommand(object parameter)
        {
            var deviceEditViewModel = CompostionService.GetExportedValue<HdmiDeviceEditViewModel>();
            // Validating before the dialog is shown lets the still-empty required UniqueId be
            // flagged from the start.
            deviceEditViewModel.Validate();

            bool? result = deviceEditViewModel.ShowDialog();

            if (result == true)
            {
                // Any dialog result other than true adds nothing.
                var editDevice = new HdmiDeviceEditViewModelProxy(deviceEditViewModel.ToSource());

                this.Add(editDevice);
            }
        }

        protected override void OnEditCommand(object parameter)
        {
            var device = this.SelectedItem;
            var deviceEditViewModel = CompostionService.GetExportedValue<HdmiDeviceEditViewModel>();
            // The dialog is seeded from the row's Entity. On success the row is reloaded from a
            // newly built entity, so its Entity reference changes.
            deviceEditViewModel.FromSource(device.Entity);
            deviceEditViewModel.Validate();

            var result = deviceEditViewModel.ShowDialog();

            if (result == true)
            {
                var source = deviceEditViewModel.ToSource();
                device.FromSource(source);
            }
        }
    }
}
