using System;
using System.Collections.Generic;

namespace Welvinex.DAL.Entities
{
    /// <summary>
    /// What every sellable product has: price, stock, taxes and availability.
    /// </summary>
    [Serializable]
    public abstract class ProductBase : EntityBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Barcode { get; set; }
        public int ProductGroupId { get; set; }
        public int DisplayOrder { get; set; }
        public decimal Price { get; set; }
        public decimal? Cost { get; set; }
        public int? Points { get; set; }
        public int? PointsPrice { get; set; }
        public PurchaseOptionType PurchaseOptions { get; set; }
        public OrderOptionType OrderOptions { get; set; }
        public StockOptionType StockOptions { get; set; }
        public decimal StockAlert { get; set; }
        public int? StockProductId { get; set; }
        public decimal StockProductAmount { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime? ModifiedTime { get; set; }
        public ProductPeriod Period { get; set; }
        public ISet<ProductTax> Taxes { get; set; } = new HashSet<ProductTax>();
        public ISet<ProductImage> Images { get; set; } = new HashSet<ProductImage>();
        public ISet<ProductUserPrice> UserGroupPrices { get; set; } = new HashSet<ProductUserPrice>();
        public ISet<ProductUserDisallowed> DisallowedUserGroups { get; set; } = new HashSet<ProductUserDisallowed>();
        public ISet<ProductHostHidden> HiddenHostGroups { get; set; } = new HashSet<ProductHostHidden>();
    }

    /// <summary>
    /// A plain product.
    /// </summary>
    [Serializable]
    public class Product : ProductBase
    {
    }

    /// <summary>
    /// A time offer: minutes of use that expire by its rules.
    /// </summary>
    [Serializable]
    public class ProductTime : ProductBase
    {
        public int Minutes { get; set; }
        public int? AppGroupId { get; set; }
        public int UseOrder { get; set; }
        public int ExpiresAfter { get; set; }
        public ExpireAfterType ExpireAfterType { get; set; }
        public int ExpireAtDayTimeMinute { get; set; }
        public ProductTimeExpirationOptionType ExpirationOptions { get; set; }
        public ExpireFromOptionType ExpireFromOptions { get; set; }
        public ProductTimePeriod UsePeriod { get; set; }
        public ISet<ProductTimeHostDisallowed> DisallowedHostsGroup { get; set; } = new HashSet<ProductTimeHostDisallowed>();
    }

    /// <summary>
    /// A bundle of other products sold together.
    /// </summary>
    [Serializable]
    public class ProductBundle : ProductBase
    {
        public BundleStockOptionType BundleStockOptions { get; set; }
        public ISet<BundleProduct> BundledProducts { get; set; } = new HashSet<BundleProduct>();
    }

    /// <summary>
    /// A product inside a bundle.
    /// </summary>
    [Serializable]
    public class BundleProduct : EntityBase
    {
        public int ProductBundleId { get; set; }
        public int ProductId { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public int DisplayOrder { get; set; }
        public ProductBundleOptionType Options { get; set; }
        public ISet<BundleProductUserPrice> UserPrices { get; set; } = new HashSet<BundleProductUserPrice>();
    }

    /// <summary>
    /// The price of a bundled product for a user group.
    /// </summary>
    [Serializable]
    public class BundleProductUserPrice : EntityBase
    {
        public int BundleProductId { get; set; }
        public int UserGroupId { get; set; }
        public decimal? Price { get; set; }
    }

    /// <summary>
    /// A group products are listed in.
    /// </summary>
    [Serializable]
    public class ProductGroup : EntityBase
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
        public ProductSortOptionType SortOption { get; set; }
    }

    /// <summary>
    /// An image of a product.
    /// </summary>
    [Serializable]
    public class ProductImage : EntityBase
    {
        public int ProductId { get; set; }
        public byte[] Image { get; set; }
    }

    /// <summary>
    /// A tax applied to a product.
    /// </summary>
    [Serializable]
    public class ProductTax : EntityBase
    {
        public int ProductId { get; set; }
        public int TaxId { get; set; }
        public int UseOrder { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// The price of a product for a user group.
    /// </summary>
    [Serializable]
    public class ProductUserPrice : EntityBase
    {
        public int ProductId { get; set; }
        public int UserGroupId { get; set; }
        public decimal? Price { get; set; }
        public int? PointsPrice { get; set; }
        public PurchaseOptionType PurchaseOptions { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// Whether the users of a group may buy a product.
    /// </summary>
    [Serializable]
    public class ProductUserDisallowed : EntityBase
    {
        public int ProductId { get; set; }
        public int UserGroupId { get; set; }
        public bool IsDisallowed { get; set; }
    }

    /// <summary>
    /// Whether a product is hidden on the hosts of a host group.
    /// </summary>
    [Serializable]
    public class ProductHostHidden : EntityBase
    {
        public int ProductId { get; set; }
        public int HostGroupId { get; set; }
        public bool IsHidden { get; set; }
    }

    /// <summary>
    /// Whether a time offer may be used on the hosts of a host group.
    /// </summary>
    [Serializable]
    public class ProductTimeHostDisallowed : EntityBase
    {
        public int ProductTimeId { get; set; }
        public int HostGroupId { get; set; }
        public bool IsDisallowed { get; set; }
    }

    /// <summary>
    /// A tax rate.
    /// </summary>
    [Serializable]
    public class Tax : EntityBase
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
        public int UseOrder { get; set; }
    }
}
