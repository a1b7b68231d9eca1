using SharedLib;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model of the stock level of a product.
    /// </summary>
    public class StockTransactionViewModel : PropertyChangedBase
    {
        public StockTransactionViewModel(StockTransaction source)
        {
            ProductId = source.ProductId;
        }

        /// <summary>
        /// Gets the id of the product whose stock the transaction changed.
        /// </summary>
        public int ProductId { get; }
    }
}
