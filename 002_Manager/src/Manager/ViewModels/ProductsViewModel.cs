using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents the view model of the configuration's products: adds and edits them in the <see cref="ProductEditDialog"/>
    /// and marks them deleted.
    /// </summary>
    [Export]
    public class ProductsViewModel : ItemsListViewModelBaseOfType<ProductEditProxyViewModel, ProductsView>
    {
        [ImportingConstructor]
        public ProductsViewModel(ProductsView view) : base(view)
        {
            IsTrackingModifications = true;
        }

        [Import]
        private CompositionService CompositionService { get; set; }
        [Import]
        private ServicesManagerService ServiceManager { get; set; }
        [Import]
        private ManagerMessageService MessageService { get; set; }
        [Import]
        private LocalizationService LocalizationService { get; set; }

        protected override void GetTypes()
        {
            ItemTypes = Enum.GetValues(typeof(ProductType)).OfType<ProductType>().Distinct().ToDictionary(x => (Enum)x, x => LocalizationService.Loc(x));
        }

        /// <summary>
        /// Adds a product of the type the parameter names (a plain product when it names none).
        /// </summary>
        protected override void OnAddCommand(object parameter)
        {
            ProductBase source;
            switch (parameter is ProductType type ? type : ProductType.Product)
            {
                case ProductType.Time:
                    source = new ProductTime();
                    break;
                case ProductType.Bundle:
                    source = new ProductBundle();
                    break;
                default:
                    source = new Product();
                    break;
            }

            var edited = Edit(source);
            if (edited != null)
            {
                var item = CompositionService.GetExportedValue<ProductEditProxyViewModel>();
                item.FromSource(edited);
                item.HasFullEntity = true;
                Add(item);
                SelectedItem = item;
            }
        }

        /// <summary>
        /// Edits the selected product; a product read without its parts is read whole first.
        /// </summary>
        protected override async void OnEditCommand(object parameter)
        {
            var selected = SelectedItem;
            try
            {
                if (!selected.HasFullEntity)
                {
                    selected.Entity = await ServiceManager.Current.ProductGetAsync(selected.Id);
                    selected.HasFullEntity = true;
                }

                var edited = Edit(selected.Entity);
                if (edited != null)
                {
                    selected.FromSource(edited);
                    selected.HasDeepModifications = true;
                    ModifiedItems.GetOrAdd(selected, x => new HashSet<string>()).Add(nameof(ProductEditProxyViewModel.Entity));
                    ResetCommands();
                }
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        /// <summary>
        /// Products are not removed: the selected ones are marked deleted.
        /// </summary>
        protected override void OnRemoveCommand(object parameter)
        {
            foreach (var item in SelectedItems.ToList())
            {
                item.Entity.IsDeleted = true;
                item.IsDeleted = true;
            }

            Refresh();
        }

        protected override bool OnFilter(object obj)
        {
            return IsShowingDeleted || !((ProductEditProxyViewModel)obj).IsDeleted;
        }

        private ProductBase Edit(ProductBase source)
        {
            var dialog = CompositionService.GetExportedValue<ProductEditDialog>();
            dialog.IsInitializing = true;
            dialog.EditContext.FromSource(source);
            dialog.IsInitializing = false;
            dialog.EditContext.Validate();
            return dialog.ShowDialog() == true ? dialog.EditContext.ToSource() : null;
        }
    }
}
