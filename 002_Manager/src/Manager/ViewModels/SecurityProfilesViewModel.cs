/*
 * Lists security profiles as proxies and edits them through a SecurityProfileEditViewModel dialog
 * obtained from the composition service. Changes are applied only when the dialog returns true.
 */
namespace Manager.ViewModels
{
    using Manager.Services;
    using Manager.Views;
    using SharedLib.ViewModels;
    using System.ComponentModel.Composition;

    [Export]
    public class SecurityProfilesViewModel : ItemsListViewModelBaseOfType<SecurityProfileEditViewModelProxy, SharedLib.Views.IView>
    {
        #region Construstor(s)
        [ImportingConstructor]
        public SecurityProfilesViewModel(SecurityProfilesView view)
            : base(view)
        {
            this.IsTrackingModifications = true;
        }
        #endregion

        #region Imports
        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        [Import]
        private CompositionService CompositionService { get; set; }
        #endregion

        protected override void OnAddCommand(object parameter)
        {
            var editPopup = this.CompositionService.GetExportedValue<SecurityProfileEditViewModel>();
            // Validating first makes the empty form's errors visible before the user enters
            // anything.
            editPopup.Validate();

            // Comparing with true treats any other result as cancel, so nothing is added.
            if (editPopup.ShowDialog() == true)
            {
                var sp = new SecurityProfileEditViewModelProxy(editPopup.ToSource());

                this.Add(sp);
            }
        }

        protected override void OnEditCommand(object parameter)
        {
            var sp = this.SelectedItem;

            var vm = this.CompositionService.GetExportedValue<SecurityProfileEditViewModel>();
            // The dialog loads from the stored entity, not from the proxy's fields. On accept,
            // FromSource replaces the proxy's values and its Entity with the dialog's result.
            vm.FromSource(sp.Entity);
            vm.Validate();

            if (vm.ShowDialog() == true)
            {
                var source = vm.ToSource();
                sp.FromSource(source);
            }
        }
    }
}
