using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// An order of products for a user.
    /// </summary>
    [Serializable]
    public class ProductOrder : EntityBase
    {
        public int UserId { get; set; }
        public ISet<ProductOL> OrderLines { get; set; } = new HashSet<ProductOL>();
    }

    /// <summary>
    /// A line of a product order.
    /// </summary>
    [Serializable]
    public abstract class ProductOL : EntityBase
    {
        public int ProductOrderId { get; set; }
        public int UserId { get; set; }
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal UnitListPrice { get; set; }
        public decimal? UnitCost { get; set; }
        public int UnitPointsPrice { get; set; }
        public int? UnitPointsListPrice { get; set; }
        public decimal TaxRate { get; set; }
        public decimal PreTaxTotal { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal Total { get; set; }
        public int PointsTotal { get; set; }
        public OrderLinePayType PayType { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsVoided { get; set; }
    }

    /// <summary>
    /// An order line selling a product.
    /// </summary>
    [Serializable]
    public class ProductOLProduct : ProductOL
    {
        public int ProductId { get; set; }
        public string Mark { get; set; }
    }

    /// <summary>
    /// An order line selling a time offer.
    /// </summary>
    [Serializable]
    public class ProductOLTime : ProductOL
    {
        public int ProductTimeId { get; set; }
    }

    /// <summary>
    /// An order line selling fixed time.
    /// </summary>
    [Serializable]
    public class ProductOLTimeFixed : ProductOL
    {
    }

    /// <summary>
    /// Kind of order line.
    /// </summary>
    public enum OrderLineType
    {
        Product,
        ProductTime,
        ProductTimeFixed,
        ProductBundleProduct,
    }

    /// <summary>
    /// How an order line may be paid.
    /// </summary>
    public enum OrderLinePayType
    {
        All,
        Cash,
        Points,
        GameTime,
    }

    /// <summary>
    /// State of a product order.
    /// </summary>
    public enum OrderStatus
    {
        RESERVED,
        ACCEPTED,
        ReadyForDelivery,
        COMPLETED,
        CANCELED,
        NotAccepted,
    }
}
