using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;

namespace Manager.ViewModels
{
    /// <summary>
    /// The stock level of a stock controlled product.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockManagementItemViewModel : PropertyChangedBase
    {
        private decimal onHand;

        public ProductDisplayViewModel Product { get; set; }

        /// <summary>
        /// Gets or sets the product the product takes its stock from, if any.
        /// </summary>
        public ProductDisplayViewModel StockProduct { get; set; }

        public decimal OnHand
        {
            get => onHand;
            set => SetProperty(ref onHand, value);
        }
    }

    /// <summary>
    /// Filter of the stock levels: the stock level filters and the product group and stock state of the products shown.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockManagementFilterViewModel : TransactionFilterViewModelBase<StockManagementFilterView>
    {
        private const string PRODUCT_GROUP = nameof(ProductDisplayViewModel.PorductGroupId);

        private int? productGroupId;
        private ProductStockFilterTypes? productFilter;

        [ImportingConstructor]
        public StockManagementFilterViewModel(StockManagementFilterView view) : base(view)
        {
        }

        [Import]
        public IViewModelLocatorList<ProductGroupDisplayViewModel> ProductGroups { get; private set; }

        [FilterProperty(PRODUCT_GROUP, Op.Equal)]
        public int? ProductGroupId
        {
            get => productGroupId;
            set => SetProperty(ref productGroupId, value);
        }

        [FilterProperty(nameof(ProductFilter), Ignore = true)]
        public ProductStockFilterTypes? ProductFilter
        {
            get => productFilter;
            set => SetProperty(ref productFilter, value);
        }

        public override IFilterSet GetFilters()
        {
            return new FilterSet(base.GetFilters().Where(x => x.PropertyName != PRODUCT_GROUP)) { Take = MaximumResults };
        }

        /// <summary>
        /// Gets the filters of the products shown.
        /// </summary>
        public IEnumerable<Filter> GetProductFilters()
        {
            return base.GetFilters().Where(x => x.PropertyName == PRODUCT_GROUP).ToList();
        }
    }

    /// <summary>
    /// The stock levels of the products, and adding, removing and setting stock.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockManagementViewModel : ItemsListViewModelBase<StockManagementItemViewModel, StockManagementView>
    {
        private decimal amount;
        private IExecutionChangedAwareCommand stockAddCommand;
        private IExecutionChangedAwareCommand stockRemoveCommand;
        private IExecutionChangedAwareCommand stockSetCommand;

        [ImportingConstructor]
        public StockManagementViewModel(StockManagementView view) : base(view)
        {
        }

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public StockManagementFilterViewModel Filter { get; private set; }

        [Import]
        private ServicesManagerService ServiceManager { get; set; }

        [Import]
        private ManagerMessageService MessageService { get; set; }

        /// <summary>
        /// Gets or sets the amount of stock to add, remove or set.
        /// </summary>
        [IgnorePropertyModification]
        public decimal Amount
        {
            get => amount;
            set { SetProperty(ref amount, value); ResetCommands(); }
        }

        public IExecutionChangedAwareCommand StockAddCommand => stockAddCommand ?? (stockAddCommand = new SimpleCommand<object, object>(OnCanChangeStock, param => ChangeStock((service, id) => service.StockAddAsync(id, Amount))));

        public IExecutionChangedAwareCommand StockRemoveCommand => stockRemoveCommand ?? (stockRemoveCommand = new SimpleCommand<object, object>(OnCanChangeStock, param => ChangeStock((service, id) => service.StockRemoveAsync(id, Amount))));

        public IExecutionChangedAwareCommand StockSetCommand => stockSetCommand ?? (stockSetCommand = new SimpleCommand<object, object>(param => SelectedItem != null && Amount >= 0, param => ChangeStock((service, id) => service.StockSetAsync(id, Amount))));

        private bool OnCanChangeStock(object param) => SelectedItem != null && Amount > 0;

        /// <summary>
        /// Changes the stock of the selected product, or of the product it takes its stock from.
        /// </summary>
        private async void ChangeStock(Func<WelvinexService, int, System.Threading.Tasks.Task<StockTransaction>> change)
        {
            var item = SelectedItem;
            try
            {
                var transaction = await change(ServiceManager.Current, (item.StockProduct ?? item.Product).Id);
                if (item.StockProduct == null)
                    item.OnHand = transaction.OnHand;
            }
            catch (Exception ex)
            {
                await MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        protected override void OnSelectedItemChangedCompleted(StockManagementItemViewModel newItem, StockManagementItemViewModel oldItem)
        {
            base.OnSelectedItemChangedCompleted(newItem, oldItem);
            ResetCommands();
        }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            StockAddCommand.RaiseCanExecuteChanged();
            StockRemoveCommand.RaiseCanExecuteChanged();
            StockSetCommand.RaiseCanExecuteChanged();
        }
    }
}
