/*
 * The list of asset types, held as AssetTypeEditProxyViewModel entries and edited through
 * AssetTypeEditViewModel dialogs. Edit turns the selected entry into an entity, loads it into a
 * new dialog, and on confirmation reloads the same entry from the dialog's result. Add shows an
 * empty dialog and on confirmation appends a newly composed entry built from the result. Item
 * property changes and modifications are tracked.
 */
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib.ViewModels;

// ReSharper disable once CheckNamespace
namespace Manager.ViewModels
{
    [Export]
    public class AssetTypesViewModel : ItemsListViewModelBaseOfType<AssetTypeEditProxyViewModel, AssetsTypeEditView>
    {
        [ImportingConstructor]
        public AssetTypesViewModel(AssetsTypeEditView view) : base(view)
        {
            IsItemsPropertyChangeTracking = true;
            IsTrackingModifications = true;
        }

        [Import] private Services.ILocalizationService ILocalizationService { get; set; }

        [Import] private Services.ICompositionService CompositionService { get; set; }

        [Import] private Services.ManagerMessageService MessageService { get; set; }

        protected override bool OnCanEditCommand(object parameter)
        {
            // Edit needs exactly one selected entry, on top of the base class's conditions.
            if (!IsSingleSelected)
                return false;
            return base.OnCanEditCommand(parameter);
        }

        protected override void OnEditCommand(object parameter)
        {
            var proxy = SelectedItem;
            var viewModel = CompositionService.GetExportedValue<AssetTypeEditViewModel>();
            // Proxy is set before FromSource because loading validates the name, and that check
            // must skip this same entry.
            viewModel.Proxy = proxy;
            viewModel.FromSource(proxy.ToSource());
            // On cancel the entry is left exactly as it was.
            if (viewModel.ShowDialog().GetValueOrDefault())
            {
                var result = viewModel.ToSource();
                proxy.FromSource(result);
            }
        }

        protected override void OnAddCommand(object parameter)
        {
            var viewModel = CompositionService.GetExportedValue<AssetTypeEditViewModel>();
            // Validating the empty dialog up front shows the required-name error right away.
            viewModel.Validate();
            if (viewModel.ShowDialog().GetValueOrDefault())
            {
                var result = viewModel.ToSource();
                var proxy = CompositionService.GetExportedValue<AssetTypeEditProxyViewModel>();
                proxy.FromSource(result);
                Add(proxy);
            }
        }
    }
}
