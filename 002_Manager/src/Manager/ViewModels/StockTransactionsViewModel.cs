using Welvinex.DAL.Entities;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;

namespace Manager.ViewModels
{
    /// <summary>
    /// Filter of the stock transactions: their time, operator, kind and product.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockTransactionsFilterViewModel : TransactionFilterViewModelBase<StockTransactionsFilterView>
    {
        private StockTransactionType? type;
        private int? productId;

        [ImportingConstructor]
        public StockTransactionsFilterViewModel(StockTransactionsFilterView view) : base(view)
        {
        }

        [Import]
        public IViewModelLocatorList<ProductDisplayViewModel> Products { get; private set; }

        [FilterProperty(nameof(StockTransaction.Type), Op.Equal)]
        public StockTransactionType? Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }

        [FilterProperty(nameof(StockTransaction.ProductId), Op.Equal)]
        public int? ProductId
        {
            get => productId;
            set => SetProperty(ref productId, value);
        }

        public override IFilterSet GetFilters()
        {
            return new FilterSet(base.GetFilters().Where(x => x.PropertyName != nameof(UserId) && x.PropertyName != nameof(IsVoided))) { Take = MaximumResults };
        }
    }

    /// <summary>
    /// The stock transactions of the sales module.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockTransactionsViewModel : ItemsListViewModelBase<StockTransactionViewModel, StockTransactionsView>
    {
        [ImportingConstructor]
        public StockTransactionsViewModel(StockTransactionsView view) : base(view)
        {
        }

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public StockTransactionsFilterViewModel Filter { get; private set; }
    }
}
