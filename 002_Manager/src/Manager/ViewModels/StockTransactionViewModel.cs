using SharedLib;
using System;
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a stock transaction, and of the stock level of a product that its last transaction leaves.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockTransactionViewModel : PropertyChangedBase
    {
        private decimal amount;
        private decimal onHand;

        [ImportingConstructor]
        public StockTransactionViewModel()
        {
        }

        public StockTransactionViewModel(StockTransaction source)
        {
            FromSource(source);
        }

        /// <summary>
        /// Gets the id of the product whose stock the transaction changed.
        /// </summary>
        public int ProductId { get; private set; }

        public int Id { get; private set; }

        public StockTransactionType Type { get; private set; }

        public DateTime CreatedTime { get; private set; }

        public decimal Amount
        {
            get => amount;
            set => SetProperty(ref amount, value);
        }

        public decimal OnHand
        {
            get => onHand;
            set => SetProperty(ref onHand, value);
        }

        public ProductDisplayViewModel Product { get; set; }

        /// <summary>
        /// Gets or sets the product whose stock the sale of <see cref="Product"/> took, when it is another one.
        /// </summary>
        public ProductDisplayViewModel SourceProduct { get; set; }

        public IUserOperatorViewModel UserOperator { get; set; }

        public void FromSource(StockTransaction source)
        {
            Id = source.Id;
            ProductId = source.ProductId;
            Type = source.Type;
            CreatedTime = source.CreatedTime;
            Amount = source.Amount;
            OnHand = source.OnHand;
        }
    }
}
