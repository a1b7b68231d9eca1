/*
 * Manages the products inside one bundle and keeps the parent product's prices in step with them.
 * Candidate products come from a sorted, filtered view over the product locator. Choosing one
 * enables the add command, and the list base then creates, initializes and adds a
 * BundledProductViewModel. Adding or removing a line updates Parent.Price and adds or removes the
 * matching user group price rows in Parent.BundledPrices. Quantity changes recalculate those rows
 * and the group totals. Parent must be assigned before these paths run, because each of them reads
 * it.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProductBundledViewModel : ItemsListViewModelBase<BundledProductViewModel, NullView>
    {
        [ImportingConstructor]
        public ProductBundledViewModel()
        {
            IsTrackingModifications = true;
        }

        #region Properties

        [Import]
        CompositionService CompositionService { get; set; }

        [Import]
        IViewModelLocatorList<ProductDisplayViewModel> ProductLocator { get; set; }

        public ProductViewModel Parent { get; set; }

        ICollectionView assigmentView;

        public ICollectionView AssigmentList
        {
            get
            {
                // Built once on first read over the locator's list, sorted by Name and filtered by
                // OnAsigmentProductFilter.
                if (assigmentView == null)
                {
                    assigmentView = new ListCollectionView((System.Collections.IList)ProductLocator.ListSource);
                    assigmentView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    assigmentView.Filter = OnAsigmentProductFilter;
                }

                return assigmentView;
            }
        }

        private ProductDisplayViewModel assigmentItem;

        public ProductDisplayViewModel AssigmentItem
        {
            get => assigmentItem;
            set
            {
                SetProperty(ref assigmentItem, value);
                // Commands are queried again so that the add command follows whether a product is
                // selected.
                ResetCommands();
            }
        }

        public int ProductBundleId { get; set; }

        #endregion Properties

        #region Methods

        protected override bool OnCanAddCommand(object parameter) => AssigmentItem != null;

        protected override BundledProductViewModel OnCreateNew()
        {
            return CompositionService.GetExportedValue<BundledProductViewModel>();
        }

        protected override void OnInitializeNew(BundledProductViewModel item)
        {
            // A new line starts with quantity 1 and the chosen product's current price, under this
            // bundle's id.
            item.Quantity = 1;
            item.ProductBundleId = ProductBundleId;
            item.ProductId = AssigmentItem.Id;
            item.Price = AssigmentItem.Price;
        }

        protected override void OnAdded(BundledProductViewModel item)
        {
            base.OnAdded(item);
            Recalculate();
            // Each user group gets a row linked to the new line with no override, so the row's
            // TotalPrice starts as null.
            foreach (var userGroupPrice in Parent.BundledPrices)
            {
                var bup = new BundleProductUserPriceViewModel()
                {
                    BundleProductId = item.Id,
                    BundleProduct = item,
                    UserGroupId = userGroupPrice.UserGroupId,
                };
                bup.Recalculate();
                userGroupPrice.Add(bup);
            }
        }


        protected override void OnRemoved(BundledProductViewModel item)
        {
            base.OnRemoved(item);
            Recalculate();
            // Rows are matched to the removed line by reference and copied to a list first,
            // because removing them while enumerating Items would change the collection being
            // read.
            foreach (var userGroupPrice in Parent.BundledPrices)
                userGroupPrice.Items
                    .Where(x => x.BundleProduct == item)
                    .ToList()
                    .ForEach(x => userGroupPrice.Remove(x));
        }

        protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnItemPropertyChanged(sender, e);
            if (e.PropertyName == "Price" || e.PropertyName == "Quantity")
            {
                // Only a quantity change refreshes the user group rows and then each group's
                // Price; both price and quantity changes update the bundle price.
                if (e.PropertyName == "Quantity")
                {
                    Parent.BundledPrices.SelectMany(x => x.Items)
                        .Where(x => x.BundleProduct == sender)
                        .ToList()
                        .ForEach(x => x.Recalculate());
                    Parent.BundledPrices.ToList().ForEach(b => b.Recalculate());
                }
                Recalculate();
            }
        }

        public void Recalculate()
        {
            // Sets the bundle price to the sum of line prices times quantities, for example 4.50×2
            // + 1.00×3 = 12.00.
            Parent.Price = Items.Sum(x => x.Price * x.Quantity);
        }

        /// <summary>
        /// Hides deleted products, the bundle itself and any other bundle, so a bundle can contain
        /// neither itself nor another bundle.
        /// </summary>
        public bool OnAsigmentProductFilter(object item)
        {
            var product = item as ProductDisplayViewModel;
            if (product.IsDeleted)
                return false;
            if (product.Id == ProductBundleId)
                return false;
            if (product.Type == ProductType.BundleProduct)
                return false;
            return true;
        }


        #endregion Methods
    }
}
