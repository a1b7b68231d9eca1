namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// Kind of product a product list is filtered to.
    /// </summary>
    public enum ProductFilterTypes
    {
        [Localized("PRODUCT_TYPE_PRODUCT"), CanUserAssign(true)]
        Product,
        [Localized("PRODUCT_TYPE_BUNDLE"), CanUserAssign(true)]
        Bundle,
        [Localized("PRODUCT_TYPE_TIME"), CanUserAssign(true)]
        Time,
    }

    /// <summary>
    /// Stock level a product list is filtered to.
    /// </summary>
    public enum ProductStockFilterTypes
    {
        OutOfStock,
        StockBelowThreshold,
    }

    /// <summary>
    /// Kind of stock transaction.
    /// </summary>
    public enum StockTransactionType
    {
        [Localized("STOCK_TRANSACTION_ADD")]
        Add,
        [Localized("STOCK_TRANSACTION_REMOVE")]
        Remove,
        [Localized("STOCK_TRANSACTION_SET")]
        Set,
        [Localized("STOCK_TRANSACTION_SALE")]
        Sale,
        [Localized("STOCK_TRANSACTION_RETURN")]
        Return,
    }
}
