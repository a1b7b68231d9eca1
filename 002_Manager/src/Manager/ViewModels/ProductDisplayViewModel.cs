using SharedLib;
using System;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model that shows a product in lists and menus.
    /// </summary>
    public class ProductDisplayViewModel : PropertyChangedBase
    {
        private decimal onHand;

        public ProductDisplayViewModel(ProductBase source)
        {
            Id = source.Id;
            DisplayValue = source.Name;
            Barcode = source.Barcode;
            PorductGroupId = source.ProductGroupId;
            DisplayOrder = source.DisplayOrder;
            CreatedTime = source.CreatedTime;
            Price = source.Price;
            Type = source is ProductBundle ? ProductType.Bundle : source is ProductTime ? ProductType.Time : ProductType.Product;
            IsDeleted = source.IsDeleted;
            OrderOptions = source.OrderOptions;
            StockOptions = source.StockOptions;
            BundleStockOptions = (source as ProductBundle)?.BundleStockOptions ?? BundleStockOptionType.None;
            StockProductId = source.StockProductId;
            StockProductAmount = source.StockProductAmount;
            StockAlert = source.StockAlert;
        }

        public int Id { get; }

        /// <summary>
        /// Gets the id, the value of the product in selections.
        /// </summary>
        public int Value => Id;

        /// <summary>
        /// Gets the name shown for the product.
        /// </summary>
        public string DisplayValue { get; }

        public string Name => DisplayValue;

        public string Barcode { get; }

        public int PorductGroupId { get; }

        public int DisplayOrder { get; }

        public DateTime CreatedTime { get; }

        public decimal Price { get; }

        public ProductType Type { get; }

        public bool IsDeleted { get; }

        public OrderOptionType OrderOptions { get; }

        public StockOptionType StockOptions { get; }

        public BundleStockOptionType BundleStockOptions { get; }

        public int? StockProductId { get; }

        public decimal StockProductAmount { get; }

        public decimal StockAlert { get; }

        /// <summary>
        /// Gets or sets the stock on hand of the product.
        /// </summary>
        public decimal OnHand
        {
            get => onHand;
            set => SetProperty(ref onHand, value);
        }
    }
}
