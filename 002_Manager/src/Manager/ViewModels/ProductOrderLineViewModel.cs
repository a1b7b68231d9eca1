/*
 * Holds one editable order line in the manager UI and converts it to and from the data-layer
 * ProductOL entity family. FromSource fills the line from an entity, and ToSource builds a new
 * entity whose concrete subclass depends on Type and ProductType. Clone copies the line into a
 * fresh instance through the public setters. Property changes go through the base class's
 * SetProperty or SetPropertyAndValidate, and setters that drive computed flags also raise change
 * events for those flags by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Text;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// With a NonShared creation policy, MEF builds a separate instance for every import, so two
    /// order lines never share one view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProductOrderLineViewModel : SelectViewModelBase<ProductOrderLineViewModel, NullView>, ISourceConverter<ProductOL>, ICloneable
    {
        #region Fields

        private int id;
        private int userId;
        private int productId;
        private int productOrderId;
        private string displayName;
        private string description;
        private decimal quantity;
        private decimal unitPrice;
        private decimal unitListPrice;
        private decimal total;
        private decimal taxRate;
        private decimal taxTotal;
        private decimal preTaxTotal;
        private decimal? cost;
        private decimal? untiCost;
        private int? unitPointsListPrice;
        private int unitPointsPrice;
        private int pointsTotal;
        private bool isDeleted;
        private bool isVoided;
        private PurchaseOptionType purchaseOption;
        private OrderLineType type;
        private StockOptionType stockOptions;
        private BundleStockOptionType bundleStockOptions;
        private OrderOptionType orderOptions;
        /// <summary>
        /// Starts at All, so a new line counts as both cash and points (IsCash and IsPoints both
        /// true) until PayType is set.
        /// </summary>
        private OrderLinePayType payType = OrderLinePayType.All;
        /// <summary>
        /// The three set fields are created lazily by their getters, so they may be null here even
        /// though the properties never return null.
        /// </summary>
        private HashSet<int> disallowedUserGroups;
        private HashSet<int> disallowedHostGroups;
        private PeriodOptionType periodOptions;
        private DateTime? periodStart;
        private DateTime? periodEnd;
        private HashSet<ProductPeriodDay> periodDays;
        private bool customPrice;
        private bool disallowed;
        private bool common;
        /// <summary>
        /// Only read by ToSource, where it is turned into the Mark text of a product entity.
        /// </summary>
        private byte[] rawData;

        #endregion Fields

        /// <summary>
        /// MEF calls this parameterless constructor; Clone also calls it, so every clone starts
        /// with modification tracking switched on before its initializer runs.
        /// </summary>
        [ImportingConstructor]
        public ProductOrderLineViewModel()
        {
            // Among the public settable properties, only Quantity, PayType, UnitPrice, TaxRate and
            // PreTaxTotal lack IgnorePropertyModification, so these are the ones this tracking is
            // set up to watch.
            IsTrackingModifications = true;
        }

        [IgnorePropertyModification]
        public bool IsProductBundleProduct
        {
            get
            {
                return this.Type == OrderLineType.ProductBundleProduct;
            }
        }

        [IgnorePropertyModification]
        public bool IsProductBundle
        {
            get
            {
                return this.Type == OrderLineType.ProductBundleProduct;
            }
        }

        [IgnorePropertyModification]
        public bool IsProduct
        {
            get
            {
                return this.Type == OrderLineType.Product;
            }
        }

        /// <summary>
        /// Type of the order line.
        /// </summary>
        [IgnorePropertyModification]
        public OrderLineType Type
        {
            get { return type; }
            set
            {
                // The three Is* flags are computed from Type and have no backing field, so their
                // change events are raised by hand here; renaming any of those properties requires
                // updating the strings below, or bound views keep stale values.
                SetProperty(ref type, value);
                RaisePropertyChanged("IsProductBundleProduct");
                RaisePropertyChanged("IsProductBundle");
                RaisePropertyChanged("IsProduct");
            }
        }

        [IgnorePropertyModification]
        public ProductType ProductType { get; set; }

        [IgnorePropertyModification]
        public decimal BundledQuantity { get; set; }

        [IgnorePropertyModification]
        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        [IgnorePropertyModification]
        public int ProductId
        {
            get { return productId; }
            set { SetProperty(ref productId, value); }
        }

        [IgnorePropertyModification]
        public int ProductOrderId
        {
            get { return productOrderId; }
            set { SetProperty(ref productOrderId, value); }
        }

        [IgnorePropertyModification]
        public int UserId
        {
            get { return userId; }
            set { SetProperty(ref userId, value); }
        }

        [IgnorePropertyModification]
        public string DisplayName
        {
            get { return displayName; }
            set { SetProperty(ref displayName, value); }
        }

        [IgnorePropertyModification]
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// Quantity of the product.
        /// </summary>
        [Range(1, int.MaxValue)]
        public decimal Quantity
        {
            get { return quantity; }
            // Goes through the validating setter against the Range of 1 to int.MaxValue, so a
            // quantity of 0 or a negative one is checked by validation rather than rejected by
            // this property itself.
            set { SetPropertyAndValidate(ref quantity, value); }
        }

        /// <summary>
        /// Total for this product x quantity.
        /// </summary>
        [IgnorePropertyModification]
        [Range(0, int.MaxValue)]
        public decimal Total
        {
            get { return total; }
            set { SetPropertyAndValidate(ref total, value); }
        }

        [IgnorePropertyModification]
        public int PointsTotal
        {
            get { return pointsTotal; }
            set { SetProperty(ref pointsTotal, value); }
        }
        public OrderLinePayType PayType
        {
            get { return payType; }
            set
            {
                // IsCash and IsPoints depend only on PayType, so their notifications follow the
                // PayType change in the same way as the Type setter does.
                SetProperty(ref payType, value);
                RaisePropertyChanged("IsCash");
                RaisePropertyChanged("IsPoints");
            }
        }
        [IgnorePropertyModification]
        public bool IsCash
        {
            get
            {
                // All counts as cash as well as points: for PayType Cash this is true and IsPoints
                // false; for All both are true.
                return PayType == OrderLinePayType.All || PayType == OrderLinePayType.Cash;
            }
        }
        [IgnorePropertyModification]
        public bool IsPoints
        {
            get
            {
                return PayType == OrderLinePayType.All || PayType == OrderLinePayType.Points;
            }
        }

        /// <summary>
        /// Unit price of a product.
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal UnitPrice
        {
            get { return unitPrice; }
            // UnitPrice, TaxRate and PreTaxTotal use the validating setter with a lower bound of
            // 0, whereas UnitListPrice and the points prices use plain SetProperty and carry no
            // range.
            set { SetPropertyAndValidate(ref unitPrice, value); }
        }

        /// <summary>
        /// Unit list price of a product.
        /// </summary>
        [IgnorePropertyModification]
        public decimal UnitListPrice
        {
            get { return unitListPrice; }
            set { SetProperty(ref unitListPrice, value); }
        }

        [IgnorePropertyModification]
        public int? UnitPointsListPrice
        {
            get { return unitPointsListPrice; }
            set { SetProperty(ref unitPointsListPrice, value); }
        }
        [IgnorePropertyModification]
        public int UnitPointsPrice
        {
            get { return unitPointsPrice; }
            set { SetProperty(ref unitPointsPrice, value); }
        }
        [IgnorePropertyModification]
        public decimal? Cost
        {
            get { return cost; }
            set { SetProperty(ref cost, value); }
        }
        [IgnorePropertyModification]
        public decimal? UnitCost
        {
            get { return untiCost; }
            set { SetProperty(ref untiCost, value); }
        }

        /// <summary>
        /// Tax rate for a product.
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal TaxRate
        {
            get { return taxRate; }
            set { SetPropertyAndValidate(ref taxRate, value); }
        }

        /// <summary>
        /// Total tax for [product x quantity].
        /// </summary>
        [IgnorePropertyModification]
        [Range(0, int.MaxValue)]
        public decimal TaxTotal
        {
            get { return taxTotal; }
            // The internal setter lets only code in this assembly change the tax total; FromSource
            // and Clone are inside the class and can still assign it.
            internal set { SetPropertyAndValidate(ref taxTotal, value); }
        }

        /// <summary>
        /// Total pre-tax for [product x quantity].
        /// </summary>
        [Range(0, int.MaxValue)]
        public decimal PreTaxTotal
        {
            get { return preTaxTotal; }
            set { SetPropertyAndValidate(ref preTaxTotal, value); }
        }

        [IgnorePropertyModification]
        public PurchaseOptionType PurchaseOptions
        {
            get { return purchaseOption; }
            set { SetProperty(ref purchaseOption, value); }
        }

        /// <summary>
        /// Indication whether the product order was deleted.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsDeleted
        {
            get { return isDeleted; }
            set { SetProperty(ref isDeleted, value); }
        }

        /// <summary>
        /// Indicates whether the product order was voided.
        /// </summary>
        [IgnorePropertyModification]
        public bool IsVoided
        {
            get { return isVoided; }
            set { SetProperty(ref isVoided, value); }
        }

        /// <summary>
        /// Whether the product affects the stock.
        /// </summary>
        [IgnorePropertyModification]
        public StockOptionType StockOptions
        {
            get { return stockOptions; }
            set { SetProperty(ref stockOptions, value); }
        }

        [IgnorePropertyModification]
        public BundleStockOptionType BundleStockOptions
        {
            get { return bundleStockOptions; }
            set { SetProperty(ref bundleStockOptions, value); }
        }

        /// <summary>
        /// Ordering behavior.
        /// </summary>
        [IgnorePropertyModification]
        public OrderOptionType OrderOptions
        {
            get { return orderOptions; }
            set { SetProperty(ref orderOptions, value); }
        }

        /// <summary>
        /// The ability to order the product may be different for each user group.
        /// </summary>
        [IgnorePropertyModification]
        public HashSet<int> DisallowedUserGroups
        {
            get
            {
                // The getter creates an empty set on first read without going through SetProperty,
                // so no change event is raised for it, and assigning null through the setter just
                // makes the next read create a new empty set.
                if (disallowedUserGroups == null)
                {
                    disallowedUserGroups = new HashSet<int>();
                }
                return disallowedUserGroups;
            }
            set { SetProperty(ref disallowedUserGroups, value); }
        }

        /// <summary>
        /// The ability to order the product may be different for each host group.
        /// </summary>
        [IgnorePropertyModification]
        public HashSet<int> DisallowedHostGroups
        {
            get
            {
                // Same lazy creation as DisallowedUserGroups: callers can add to the returned set
                // directly, and such additions raise no property change.
                if (disallowedHostGroups == null)
                {
                    disallowedHostGroups = new HashSet<int>();
                }
                return disallowedHostGroups;
            }
            set { SetProperty(ref disallowedHostGroups, value); }
        }

        /// <summary>
        /// In this variable, the <see cref="PeriodOptionType"/> entries are stored as flags.
        /// </summary>
        [IgnorePropertyModification]
        public PeriodOptionType PeriodOptions
        {
            get { return periodOptions; }
            set { SetProperty(ref periodOptions, value); }
        }

        [IgnorePropertyModification]
        public DateTime? PeriodStart
        {
            get { return periodStart; }
            set { SetProperty(ref periodStart, value); }
        }

        [IgnorePropertyModification]
        public DateTime? PeriodEnd
        {
            get { return periodEnd; }
            set { SetProperty(ref periodEnd, value); }
        }

        [IgnorePropertyModification]
        public HashSet<ProductPeriodDay> PeriodDays
        {
            get
            {
                // Same lazy creation as the group sets, so code reading PeriodDays never has to
                // check for null.
                if (periodDays == null)
                {
                    periodDays = new HashSet<ProductPeriodDay>();
                }
                return periodDays;
            }
            set { SetProperty(ref periodDays, value); }
        }

        /// <summary>
        /// Indicator whether the product order has an overridden unit price
        /// </summary>
        [IgnorePropertyModification]
        public bool CustomPrice
        {
            get { return customPrice; }
            set { SetProperty(ref customPrice, value); }
        }

        [IgnorePropertyModification]
        public bool Disallowed
        {
            get { return disallowed; }
            set { SetProperty(ref disallowed, value); }
        }

        [IgnorePropertyModification]
        public bool Common
        {
            get { return common; }
            set { SetProperty(ref common, value); }
        }
        [IgnorePropertyModification]
        public byte[] RawData
        {
            get { return rawData; }
            set { SetProperty(ref rawData, value); }
        }

        public ProductOL ToSource()
        {
            ProductOL productOL;

            // The concrete entity type is picked from Type, and for bundle entries also from
            // ProductType: a bundle entry whose ProductType is TimeBundle becomes a ProductOLTime,
            // any other bundle entry a ProductOLProduct, ProductTimeFixed a ProductOLTimeFixed,
            // ProductTime a ProductOLTime, and every other Type a ProductOLProduct.
            switch (Type)
            {
                case OrderLineType.ProductBundleProduct:
                    if (ProductType == ProductType.TimeBundle)
                    {
                        productOL = new ProductOLTime();
                    }
                    else
                    {
                        productOL = new ProductOLProduct();
                    }
                    break;

                case OrderLineType.ProductTimeFixed:
                    productOL = new ProductOLTimeFixed();
                    break;

                case OrderLineType.ProductTime:
                    productOL = new ProductOLTime();
                    break;

                default:
                    productOL = new ProductOLProduct();
                    break;
            }
            // These shared fields are set on the ProductOL base whatever subclass was chosen
            // above; ProductOrderId is not assigned here.
            productOL.Id = Id;
            productOL.UserId = UserId;
            productOL.ProductName = DisplayName;
            productOL.Quantity = Quantity;
            productOL.UnitPrice = UnitPrice;
            productOL.UnitListPrice = UnitListPrice;
            productOL.UnitPointsListPrice = UnitPointsListPrice;
            productOL.UnitPointsPrice = UnitPointsPrice;
            productOL.UnitCost = UnitCost;
            productOL.TaxRate = TaxRate;
            productOL.IsDeleted = IsDeleted;
            productOL.IsVoided = IsVoided;
            productOL.Total = Total;
            productOL.PointsTotal = PointsTotal;
            productOL.TaxTotal = TaxTotal;
            productOL.PreTaxTotal = PreTaxTotal;
            productOL.PayType = PayType;
            // ProductId is written to a different member depending on the entity type: ProductId
            // on product entities and ProductTimeId on time entities.
            if (productOL is ProductOLProduct product)
            {
                product.ProductId = ProductId;
                // A null RawData leaves Mark untouched; otherwise each byte becomes one ASCII
                // character, and .NET's ASCII decoding turns any byte above 127 into '?'.
                if (RawData != null)
                {
                    product.Mark = Encoding.ASCII.GetString(RawData);
                }
            }
            // This is a separate check rather than an else, so a subclass matching both patterns
            // would get both ids.
            if (productOL is ProductOLTime time)
            {
                time.ProductTimeId = ProductId;
            }
            return productOL;
        }

        public void FromSource(ProductOL source)
        {
            // A null source is rejected before any property is touched, so the line is never left
            // half-filled by a null argument.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // Copies values from the entity through the public setters, so each assignment raises
            // its own change notification and, for validated properties, runs validation against
            // their Range attributes.
            this.Id = source.Id;
            this.DisplayName = source.ProductName;
            this.ProductOrderId = source.ProductOrderId;
            this.UserId = source.UserId;
            this.Quantity = source.Quantity;
            this.UnitPrice = source.UnitPrice;
            this.UnitListPrice = source.UnitListPrice;
            this.UnitPointsPrice = source.UnitPointsPrice;
            this.TaxRate = source.TaxRate;
            this.IsDeleted = source.IsDeleted;
            this.IsVoided = source.IsVoided;
            this.Total = source.Total;
            this.PointsTotal = source.PointsTotal;
            this.TaxTotal = source.TaxTotal;
            this.PreTaxTotal = source.PreTaxTotal;
            // Assigned through the PayType setter, so IsCash and IsPoints are refreshed for the
            // loaded line as well.
            this.PayType = source.PayType;
        }

        /// <summary>
        /// Builds the copy through the object initializer, so every assignment goes through the
        /// setters in the listed order, and setting Type and PayType raises the flag notifications
        /// on the new instance.
        /// </summary>
        public object Clone()
        {
            return new ProductOrderLineViewModel()
            {
                BundledQuantity = this.BundledQuantity,
                BundleStockOptions = this.BundleStockOptions,
                Cost = this.Cost,
                Description = this.Description,
                DisallowedHostGroups = this.DisallowedHostGroups,
                DisallowedUserGroups = this.DisallowedUserGroups,
                DisplayName = this.DisplayName,
                Id = this.Id,
                IsDeleted = this.IsDeleted,
                IsVoided = this.IsVoided,
                OrderOptions = this.OrderOptions,
                PayType = this.PayType,
                PeriodDays = this.PeriodDays,
                PeriodEnd = this.PeriodEnd,
                PeriodOptions = this.PeriodOptions,
                PeriodStart = this.PeriodStart,
                PointsTotal = this.PointsTotal,
                PreTaxTotal = this.PreTaxTotal,
                ProductId = this.ProductId,
                ProductOrderId = this.ProductOrderId,
                ProductType = this.ProductType,
                PurchaseOptions = this.PurchaseOptions,
                Quantity = this.Quantity,
                StockOptions = this.StockOptions,
                TaxRate = this.TaxRate,
                TaxTotal = this.TaxTotal,
                Total = this.Total,
                Type = this.Type,
                UnitCost = this.UnitCost,
                UnitListPrice = this.UnitListPrice,
                UnitPointsListPrice = this.UnitPointsListPrice,
                UnitPointsPrice = this.UnitPointsPrice,
                UnitPrice = this.UnitPrice,
                UserId = this.UserId,
                CustomPrice = CustomPrice,
                RawData = RawData
            };
        }
    }
}
