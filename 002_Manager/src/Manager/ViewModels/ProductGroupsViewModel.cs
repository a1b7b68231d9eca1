using System.ComponentModel.Composition;
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents the view model of the configuration's product groups and, in <see cref="GroupProducts"/>, the order of the
    /// products of the selected group.
    /// </summary>
    [Export]
    public class ProductGroupsViewModel : ItemsListViewModelBaseOfType<ProductGroupViewModel, ProductGroupsView>
    {
        [ImportingConstructor]
        public ProductGroupsViewModel(ProductGroupsView view) : base(view)
        {
            IsValidatingNewItems = true;
            IsTrackingModifications = true;
            IsUpdatingItemOrder = true;
        }

        [Import]
        private CompositionService CompositionService { get; set; }

        [Import]
        public GroupProductsViewModel GroupProducts { get; protected set; }

        protected override ProductGroupViewModel OnCreateNew()
        {
            return CompositionService.GetExportedValue<ProductGroupViewModel>();
        }

        protected override void OnSelectedItemChangedCompleted(ProductGroupViewModel newItem, ProductGroupViewModel oldItem)
        {
            base.OnSelectedItemChangedCompleted(newItem, oldItem);
            GroupProducts.SelectedProductGroupId = newItem?.Id;
        }
    }
}
