/*
 * Lists environment variables in an editable collection that, per the constructor, validates new
 * items, tracks modifications and updates item order. Each new row is a VariableViewModel obtained
 * from composition and then given every scope flag.
 */
using SharedLib;
using SharedLib.Views;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using SkinInterfaces;
using Manager.Services;

namespace Manager.ViewModels
{
    [Export]
    public class EnvironmentViewModel : ItemsListViewModelBase<VariableViewModel, IView>
    {
        [ImportingConstructor]
        public EnvironmentViewModel(Manager.Views.EnvironmentView view)
            : base(view)
        {
            IsValidatingNewItems = true;
            IsTrackingModifications = true;
            IsUpdatingItemOrder = true;
        }

        [Import]
        private LocalizationService LocalizationService { get; set; }

        [Import]
        private CompositionService CompositionService { get; set; }

        protected override VariableViewModel OnCreateNew()
        {
            return CompositionService.GetExportedValue<VariableViewModel>();
        }

        protected override void OnInitializeNew(VariableViewModel item)
        {
            // New variables start with all three scope flags combined by bitwise OR.
            item.Scope = ModuleScopes.Cafe | ModuleScopes.Client | ModuleScopes.Server;
        }
    }
}
