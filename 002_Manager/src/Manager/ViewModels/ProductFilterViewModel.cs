/*
 * Supplies the product picker for the product menu: a filtered, live-sorted view of product view
 * models, plus sorted views of product groups, preset times and preset money amounts. Products
 * come from the product locator through SetItemSource once MEF imports are satisfied. OnFilter
 * then shows a product only when it is not deleted, not hidden from the product menu, and either
 * belongs to the selected group or matches the search text. Typing into Filter clears the group,
 * while navigating to a group clears the text and switches sorting to that group's sort option.
 * UpdateStockAlerts and UpdateProductGroupsTotal recompute the per-group counts and alert flags
 * that the group view's filter relies on.
 */
using Manager.Views;
using SharedLib;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ProductFilterViewModel : SelectViewModelBase<ProductDisplayViewModel, NullView>, IPartImportsSatisfiedNotification
    {
        #region Fields

        /// <summary>
        /// Selected group id; when set, OnFilter decides by it alone and ignores the search text.
        /// </summary>
        private int? productGroupId;
        /// <summary>
        /// Search text matched against product display value and barcode; Filter and FilterInternal
        /// both read and write this one field.
        /// </summary>
        private string filter;
        private IExecutionChangedAwareCommand navigateCommand;
        /// <summary>
        /// The three views below are created on the first read of their property and reused after
        /// that.
        /// </summary>
        private ListCollectionView productGroupsView;
        private ListCollectionView timesView;
        private ListCollectionView moneyView;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public ProductFilterViewModel()
        {
            // Sets the base refresh delay to 100 ms, the delay behind the DeferrRefresh calls in
            // this class.
            this.DefaultRefreshDelay = TimeSpan.FromMilliseconds(100);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Group list that backs ProductGroups; it is also enumerated to recompute TotalItems and
        /// the alert counts.
        /// </summary>
        [Import]
        private IViewModelLocatorList<ProductGroupDisplayViewModel> ProductGroupLocator
        {
            get;
            set;
        }

        [Import]
        private IViewModelLocatorList<ProductDisplayViewModel> ProductLocator
        {
            get;
            set;
        }

        [Import]
        private IViewModelLocatorList<PresetTimeSaleMoneyViewModel> PresetMoneyLocator
        {
            get;
            set;
        }

        [Import]
        private IViewModelLocatorList<PresetTimeSaleViewModel> PresetTimeLocator
        {
            get;
            set;
        }

        /// <summary>
        /// Stock records read by UpdateStockAlerts and matched to products by ProductId.
        /// </summary>
        [Import]
        private IViewModelLocatorList<StockTransactionViewModel> StockLevelsLocator
        {
            get;
            set;
        }

        /// <summary>
        /// Used here only to subscribe to SelectedChanged, so that commands are re-evaluated when
        /// the selected user changes.
        /// </summary>
        [Import]
        private UserFilterViewModel UserFilter
        {
            get;
            set;
        }

        public ICollectionView Times
        {
            get
            {
                if (this.timesView == null)
                {
                    // Built over the locator's own list, so the view follows additions and
                    // removals; the as cast yields null if the list is not an ObservableCollection
                    // of this type.
                    this.timesView = new ListCollectionView(this.PresetTimeLocator.ListSource as System.Collections.ObjectModel.ObservableCollection<PresetTimeSaleViewModel>);
                    this.timesView.SortDescriptions.Add(new SortDescription("DisplayOrder", ListSortDirection.Ascending));
                    // Live sorting re-places an item as soon as its DisplayOrder changes, without
                    // a manual Refresh.
                    var liveView = this.timesView as ICollectionViewLiveShaping;
                    liveView.LiveSortingProperties.Add("DisplayOrder");
                    liveView.IsLiveSorting = true;
                }

                return this.timesView;
            }
        }

        public ICollectionView Money
        {
            get
            {
                if (this.moneyView == null)
                {
                    this.moneyView = new ListCollectionView(this.PresetMoneyLocator.ListSource as System.Collections.ObjectModel.ObservableCollection<PresetTimeSaleMoneyViewModel>);
                    this.moneyView.SortDescriptions.Add(new SortDescription("DisplayOrder", ListSortDirection.Ascending));
                    var liveView = this.moneyView as ICollectionViewLiveShaping;
                    liveView.LiveSortingProperties.Add("DisplayOrder");
                    liveView.IsLiveSorting = true;
                }

                return this.moneyView;
            }
        }

        public ICollectionView ProductGroups
        {
            get
            {
                if (this.productGroupsView == null)
                {
                    this.productGroupsView = new ListCollectionView(this.ProductGroupLocator.ListSource as System.Collections.ObjectModel.ObservableCollection<ProductGroupDisplayViewModel>);
                    this.productGroupsView.SortDescriptions.Add(new SortDescription("DisplayOrder", ListSortDirection.Ascending));
                    // Hides groups whose TotalItems is zero; UpdateProductGroupsTotal fills
                    // TotalItems and then refreshes this view so the filter runs again.
                    this.productGroupsView.Filter = OnProductGroupFilter;
                    var liveView = this.productGroupsView as ICollectionViewLiveShaping;
                    liveView.LiveSortingProperties.Add("DisplayOrder");
                    liveView.IsLiveSorting = true;
                }

                return this.productGroupsView;
            }
        }

        public IExecutionChangedAwareCommand NavigateCommand
        {
            get
            {
                if (this.navigateCommand == null)
                    this.navigateCommand = new SimpleCommand<object, object>(OnCanNavigateCommand, OnNavigateCommand);

                return this.navigateCommand;
            }
        }

        public int? ProductGroupId
        {
            get { return this.productGroupId; }
            set { SetProperty(ref this.productGroupId, value); }
        }

        public string Filter
        {
            get { return this.filter; }
            set
            {
                // Setting text drops any selected group, because OnFilter checks the group first
                // and would otherwise ignore the text; the refresh is then deferred.
                SetProperty(ref this.filter, value);
                this.ProductGroupId = null;
                DeferrRefresh();
            }
        }

        /// <summary>
        /// Writes the same field but reports the change as Filter, so navigation can clear the text
        /// without the Filter setter clearing the group and scheduling a refresh.
        /// </summary>
        protected string FilterInternal
        {
            get { return this.filter; }
            set { SetProperty(ref this.filter, value, nameof(Filter)); }
        }

        #endregion

        #region Commands

        private bool OnCanNavigateCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Ignores any parameter that is not a group. Inside one DeferRefresh scope it clears the
        /// text, selects the group and replaces the sort and live-sorting property with the group's
        /// SortOption, so the items view is reshaped once, when the scope ends. A SortOption
        /// outside the three cases leaves the view unsorted.
        /// </summary>
        private void OnNavigateCommand(object param)
        {
            if (!(param is ProductGroupDisplayViewModel groupModel))
                return;

            using (this.ItemsView.DeferRefresh())
            {
                this.FilterInternal = null;
                this.ProductGroupId = groupModel.Value;

                // Live sorting is switched off while its property list is replaced, then switched
                // back on after the switch.
                this.LiveShapingView.IsLiveSorting = false;
                this.LiveShapingView.LiveSortingProperties.Clear();

                this.ItemsView.SortDescriptions.Clear();

                switch (groupModel.SortOption)
                {
                    case ProductSortOptionType.DisplayOrder:
                        this.ItemsView.SortDescriptions.Add(new SortDescription("DisplayOrder", ListSortDirection.Ascending));
                        this.LiveShapingView.LiveSortingProperties.Add("DisplayOrder");
                        break;
                    case ProductSortOptionType.CreatedTime:
                        this.ItemsView.SortDescriptions.Add(new SortDescription("CreatedTime", ListSortDirection.Ascending));
                        this.LiveShapingView.LiveSortingProperties.Add("CreatedTime");
                        break;
                    case ProductSortOptionType.Name:
                        this.ItemsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                        this.LiveShapingView.LiveSortingProperties.Add("Name");
                        break;
                }

                this.LiveShapingView.IsLiveSorting = true;
            }

            // Schedules the same delayed refresh that the Filter setter uses.
            DeferrRefresh();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks run in order: deleted and menu-hidden products are always excluded, a selected
        /// group then decides alone, and otherwise the text must occur in DisplayValue or Barcode,
        /// ignoring case in the current culture. With no group and blank text nothing is shown.
        /// Example: the text "12" matches a barcode "0012345".
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            ProductDisplayViewModel model = obj as ProductDisplayViewModel;

            string filterValue = this.Filter;

            if (model.IsDeleted)
                return false;

            if (model.OrderOptions.HasFlag(OrderOptionType.HideFromProductMenu))
                return false;

            if (this.ProductGroupId != null)
                return model.PorductGroupId == this.ProductGroupId;

            if (!string.IsNullOrWhiteSpace(filterValue))
            {
                // A missing value makes ?. yield null, and null >= 0 is false, so a product
                // without a barcode can still match on its display value.
                return (model.DisplayValue?.IndexOf(filterValue, 0, StringComparison.CurrentCultureIgnoreCase) >= 0) ||
                    (model.Barcode?.IndexOf(filterValue, 0, StringComparison.CurrentCultureIgnoreCase) >= 0);
            }

            return false;
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // Lets bound controls re-query NavigateCommand after the base commands are reset.
            this.NavigateCommand?.RaiseCanExecuteChanged();
        }

        private bool OnProductGroupFilter(object obj)
        {
            // Only groups whose TotalItems is zero are hidden; any other object passes.
            if (obj is ProductGroupDisplayViewModel uModel && uModel.TotalItems == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Re-evaluates all commands through ResetCommands whenever the user filter's selection
        /// changes.
        /// </summary>
        private void OnCurrentUserChanged(object sender, SelectedChangeEventArgs<UserMemberViewModel> e)
        {
            ResetCommands();
        }

        /// <summary>
        /// Attached to the product-group list, so adding or removing a group re-runs the product
        /// filter after the refresh delay.
        /// </summary>
        private void OnProductChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            DeferrRefresh();
        }

        #endregion

        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// MEF calls this after all imports are set, the first point where the locators and
        /// UserFilter exist; the subscriptions are made here and the product list becomes the item
        /// source.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.UserFilter.SelectedChanged += OnCurrentUserChanged;

            if (this.ProductGroupLocator.ListSource is System.Collections.Specialized.INotifyCollectionChanged source)
                source.CollectionChanged += OnProductChanged;

            SetItemSource(this.ProductLocator.ListSource);
        }

        #endregion

        /// <summary>
        /// For each group, counts the non-deleted products whose PorductGroupId equals the group's
        /// Value; three live products and one deleted product give 3. The group view is refreshed
        /// on the UI dispatcher, and the refresh is skipped when there is no current Application.
        /// </summary>
        public void UpdateProductGroupsTotal()
        {
            foreach (var productGroup in this.ProductGroupLocator.ListSource)
            {
                productGroup.TotalItems = this.ProductLocator.ListSource.Where(a => !a.IsDeleted && a.PorductGroupId == productGroup.Value).Count();
            }

            System.Windows.Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                this.ProductGroups.Refresh();
            }));
        }

        /// <summary>
        /// Resets each group's alert flag and count, then computes OnHand from the stock records
        /// for every non-deleted, stock-tracked product in Items and flags that product's group
        /// when OnHand is at or below StockAlert. It ends with UpdateProductGroupsTotal, which also
        /// refreshes the group view.
        /// </summary>
        public void UpdateStockAlerts()
        {
            foreach (var productGroup in this.ProductGroupLocator.ListSource)
            {
                productGroup.TotalItems = this.ProductLocator.ListSource.Where(a => !a.IsDeleted && a.PorductGroupId == productGroup.Value).Count();
                productGroup.AlertWarning = false;
                productGroup.AlertItems = 0;
            }

            // Snapshot of the stock records, so every lookup below enumerates one fixed list.
            var stockTransactions = this.StockLevelsLocator.ListSource.ToList(); ;

            // ToList copies the matching products before the loop writes their OnHand values.
            foreach (var alert in this.Items.Where(a => !a.IsDeleted && a.StockOptions.HasFlag(StockOptionType.IsStockTracking)).ToList())
            {
                int targetProductId = -1;

                // A classification sub-item draws on another product's stock, so its OnHand is
                // that stock divided by the amount it uses per unit: 10 on hand at 2 per item
                // gives 5.
                if (alert.StockOptions.HasFlag(StockOptionType.IsClassificationSubItem) && alert.StockProductId != null)
                {
                    targetProductId = alert.StockProductId.Value;
                    var onHand = stockTransactions.Where(a => a.ProductId == targetProductId).FirstOrDefault();
                    if (onHand != null)
                    {
                        alert.OnHand = onHand.OnHand / alert.StockProductAmount;
                    }
                    else
                    {
                        // No stock record means nothing is on hand.
                        alert.OnHand = 0;
                    }
                }
                else
                {
                    targetProductId = alert.Id;
                    var onHand = stockTransactions.Where(a => a.ProductId == targetProductId).FirstOrDefault();
                    if (onHand != null)
                    {
                        alert.OnHand = onHand.OnHand;
                    }
                    else
                    {
                        alert.OnHand = 0;
                    }
                }

                // An OnHand at or below the alert level counts: with StockAlert 5, an OnHand of 5
                // flags the group and adds one to its AlertItems.
                if (alert.OnHand <= alert.StockAlert)
                {
                    var pg = this.ProductGroupLocator.ListSource.Where(a => a.Value == alert.PorductGroupId).FirstOrDefault();
                    if (pg != null)
                    {
                        pg.AlertWarning = true;
                        pg.AlertItems++;
                    }
                }
            }

            UpdateProductGroupsTotal();
        }
    }
}
