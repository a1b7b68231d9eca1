using System;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// Kind of product.
    /// </summary>
    public enum ProductType
    {
        [Localized("PRODUCT_TYPE_PRODUCT")]
        Product = 0,
        [Localized("PRODUCT_TYPE_BUNDLE")]
        Bundle = 1,
        [Localized("PRODUCT_TYPE_TIME")]
        Time = 2,
        Bundled = Bundle,
        BundleProduct = Bundle,
        TimeBundle = Time,
    }

    /// <summary>
    /// Who may buy a product.
    /// </summary>
    [Flags]
    public enum PurchaseOptionType
    {
        None = 0,
    }

    /// <summary>
    /// Ordering options of a product.
    /// </summary>
    [Flags]
    public enum OrderOptionType
    {
        None = 0,
        CannotBePurchased = 1,
        ScanBarcode = 2,
        HideFromProductMenu = 4,
    }

    /// <summary>
    /// Stock options of a product.
    /// </summary>
    [Flags]
    public enum StockOptionType
    {
        None = 0,
        Stock = 1,
        IsStockControlled = Stock,
        IsOnHand = Stock,
        IsStockTracking = Stock,
        Alert = 2,
        DifferentTarget = 4,
        UsesStockProduct = DifferentTarget,
        IsClassificationSubItem = DifferentTarget,
        IgnoreStock = 8,
    }

    /// <summary>
    /// Stock options of a bundle.
    /// </summary>
    [Flags]
    public enum BundleStockOptionType
    {
        None = 0,
        MainStock = 1,
        SelfStock = MainStock,
        IsBundleStockControlled = MainStock,
    }

    /// <summary>
    /// Options of a product inside a bundle.
    /// </summary>
    [Flags]
    public enum ProductBundleOptionType
    {
        None = 0,
    }

    /// <summary>
    /// How products of a group are sorted.
    /// </summary>
    public enum ProductSortOptionType
    {
        DisplayOrder,
        Name,
        CreatedTime,
    }

    /// <summary>
    /// How a time offer expires.
    /// </summary>
    [Flags]
    public enum ProductTimeExpirationOptionType
    {
        None = 0,
        TimeLeft = 1,
        DayTime = 2,
    }

    /// <summary>
    /// Unit of a time offer's expiry.
    /// </summary>
    public enum ExpireAfterType
    {
        Minute,
        Hour,
        Day,
    }

    /// <summary>
    /// From when a time offer's expiry counts.
    /// </summary>
    public enum ExpireFromOptionType
    {
        Purchase,
        Use,
    }
}
