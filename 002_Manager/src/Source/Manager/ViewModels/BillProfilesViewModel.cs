/*
 * Lists bill profiles for editing, with modification tracking on. Add and edit both open a
 * BillProfileEditViewModel dialog and validate its context before showing it. When the dialog
 * returns true, the context is converted back to a BillProfile and loaded into a profile view
 * model. Edit reloads the selected item in place; add creates a new view model and appends it.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using Manager.Services;
using Manager.Views;
using SharedLib.Plugins;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    public class BillProfilesViewModel : ItemsListViewModelBaseOfType<BillProfileViewModel, BillProfilesView>
    {
        #region Constructor(s)
        [ImportingConstructor]
        public BillProfilesViewModel(BillProfilesView view) : base(view)
        {
            IsTrackingModifications = true;
        }
        #endregion
        #region Import(s)
        [Import]
        private LocalizationService LocalizationService { get; set; }
        [Import]
        private CompositionService CompositionService { get; set; }
        #endregion
        #region Override(s)
        protected override void OnEditCommand(object parameter)
        {
            var selected = SelectedItem;

            var editView = ImportComposer.Container.GetExportedValue<BillProfileEditViewModel>();
            // The dialog starts from selected.Entity, the entity given to that item's last
            // FromSource.
            editView.EditContext.FromSource(selected.Entity);
            editView.EditContext.Validate();
            if (editView.ShowDialog() == true)
            {
                var _profile = editView.EditContext.ToSource();
                selected.FromSource(_profile);

            }
        }
        protected override void OnAddCommand(object parameter)
        {
            var editView = CompositionService.GetExportedValue<BillProfileEditViewModel>();
            // A new profile starts with one default rate, charging every 1 after 0, so the edit
            // context finds a default rate instead of creating one.
            var rate = new BillRate()
            {
                IsDefault = true,
                ChargeAfter = 0,
                ChargeEvery = 1,
            };
            var source = new BillProfile();
            source.BillRates.Add(rate);
            editView.EditContext.FromSource(source);
            editView.EditContext.Validate();
       
            if (editView.ShowDialog() == true)
            {
                var _profile = editView.EditContext.ToSource();
                var vm = CompositionService.GetExportedValue<BillProfileViewModel>();
                vm.FromSource(_profile);
                Add(vm);
            }
        }
        #endregion
    }
}
