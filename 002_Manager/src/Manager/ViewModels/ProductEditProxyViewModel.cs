/*
 * Proxies a ProductBase entity for editing. FromSource copies the entity's fields into
 * change-notifying properties, keeps the same instance in Entity and records whether it is a time
 * or bundle product. ToSource writes only DisplayOrder back onto that instance and returns it.
 * Name is checked against data annotations, and the other setters only raise notifications.
 * GroupName is looked up through the imported IEntityDependencyLocator, and the stock flags derive
 * IsSelfStock and IsStockEnabled.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProductEditProxyViewModel : ValidateViewModelBase<NullView>, ISourceConverter<ProductBase>, ICheckable, IDisplayOrder
    {
        #region Services
        /// <summary>
        /// MEF sets this after construction, and GroupName reads through it on every get.
        /// </summary>
        [Import]
        IEntityDependencyLocator EntityLocator
        {
            get;
            set;
        }
        #endregion

        #region Variables
        private int displayOrder;
        private int id;
        private string name;
        private decimal price;
        private decimal? pointsPrice;
        private string description;
        private DateTime? modifiedTime;
        private DateTime createdTime;
        private bool isChecked;
        private int productGroupId;
        private PurchaseOptionType purchaseOptions;
        private bool isDeleted;
        private OrderOptionType orderOptions;
        #endregion

        #region Construction
        [ImportingConstructor]
        public ProductEditProxyViewModel()
        {
        }
        #endregion

        #region Properties

        public int Id
        {
            get { return id; }
            set
            {
                id = value;
                // This raises PropertyChanged on every assignment, even when the value is
                // unchanged, because it skips SetProperty's comparison.
                RaisePropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Name is the only property here that is validated when set. A null, empty or whitespace
        /// name fails Required, and more than 45 characters fails StringLength.
        /// </summary>
        [Required]
        [StringLength(45)]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value, nameof(Name)); }
        }

        public decimal Price
        {
            get { return price; }
            set { SetProperty(ref price, value, nameof(Price)); }
        }

        public PurchaseOptionType PurchaseOptions
        {
            get { return purchaseOptions; }
            set { SetProperty(ref purchaseOptions, value, nameof(PurchaseOptions)); }
        }

        /// <summary>
        /// StockOptions and BundleStockOptions are plain auto-properties that raise no change
        /// notification, and IsSelfStock and IsStockEnabled are computed from them.
        /// </summary>
        public StockOptionType StockOptions
        {
            get;
            set;
        }

        public BundleStockOptionType BundleStockOptions
        {
            get;
            set;
        }

        public decimal? PointsPrice
        {
            get { return pointsPrice; }
            set { SetProperty(ref pointsPrice, value, nameof(PointsPrice)); }
        }

        public string GroupName
        {
            get
            {
                // This yields null when no group has a matching Value. SingleOrDefault throws
                // InvalidOperationException if two groups share the same Value.
                return EntityLocator
                    .ProductGroups
                    .Where(x => x.Value == ProductGroupId)
                    .Select(x => x.DisplayValue)
                    .SingleOrDefault();
            }
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value, nameof(Description)); }
        }
        public int ProductGroupId
        {
            get { return productGroupId; }
            set
            {
                SetProperty(ref productGroupId, value, nameof(ProductGroupId));
                // GroupName is computed and has no setter of its own, so its notification is
                // raised by hand whenever the group id is set.
                RaisePropertyChanged(nameof(GroupName));
            }
        }

        public decimal OnHand
        {
            get;
            set;
        }


        public DateTime? ModifiedTime
        {
            get { return modifiedTime; }
            set { SetProperty(ref modifiedTime, value, nameof(ModifiedTime)); }
        }

        public DateTime CreatedTime
        {
            get { return createdTime; }
            set { SetProperty(ref createdTime, value, nameof(CreatedTime)); }
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
            set { SetProperty(ref isDeleted, value, nameof(IsDeleted)); }
        }

        public OrderOptionType OrderOptions
        {
            get { return orderOptions; }
            set { SetProperty(ref orderOptions, value, nameof(OrderOptions)); }
        }

        [IgnorePropertyModification]
        public bool IsSelfStock
        {
            get
            {
                // Any product whose StockOptions contain IgnoreStock gives false. Otherwise a
                // bundle gives true only if its BundleStockOptions contain SelfStock, and any
                // other type gives true.
                if (Type == ProductType.Bundle)
                    return !StockOptions.HasFlag(StockOptionType.IgnoreStock) && BundleStockOptions.HasFlag(BundleStockOptionType.SelfStock);
                return !StockOptions.HasFlag(StockOptionType.IgnoreStock);
            }
        }

        [IgnorePropertyModification]
        public bool IsStockEnabled => StockOptions.HasFlag(StockOptionType.IsOnHand);

        [IgnorePropertyModification]
        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value, nameof(IsChecked)); }
        }

        [IgnorePropertyModification]
        public ProductType Type
        {
            get;
            set;
        }

        [IgnorePropertyModification]
        public ProductBase Entity
        {
            get;
            set;
        }

        [IgnorePropertyModification]
        internal bool HasDeepModifications
        {
            get;
            set;
        }

        [IgnorePropertyModification]
        internal bool HasFullEntity
        {
            get;
            set;
        }


        public int DisplayOrder
        {
            get { return displayOrder; }
            set { SetProperty(ref displayOrder, value, nameof(DisplayOrder)); }
        }
        #endregion

        public void FromSource(ProductBase source)
        {
            // The passed instance itself is kept, not a copy, so ToSource later returns this same
            // object. A null source throws before any property is touched.
            Entity = source ?? throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            Name = source.Name;
            Price = source.Price;
            Description = source.Description;
            PointsPrice = source.PointsPrice.HasValue ? (decimal?)source.PointsPrice : null;
            ModifiedTime = source.ModifiedTime;
            CreatedTime = source.CreatedTime;
            ProductGroupId = source.ProductGroupId;
            PurchaseOptions = source.PurchaseOptions;
            IsDeleted = source.IsDeleted;
            StockOptions = source.StockOptions;
            OrderOptions = source.OrderOptions;
            DisplayOrder = source.DisplayOrder;

            // A source that is neither ProductTime nor ProductBundle leaves Type and
            // BundleStockOptions at their earlier values.
            if (source is ProductTime)
            {
                Type = ProductType.Time;
            }
            else if (source is ProductBundle bundle)
            {
                BundleStockOptions = bundle.BundleStockOptions;
                Type = ProductType.Bundle;
            }
        }
        public ProductBase ToSource()
        {
            // Only DisplayOrder is copied back; changes to Name, Price and the other fields stay
            // on the proxy. FromSource must run first, or Entity is null here.
            Entity.DisplayOrder = DisplayOrder;

            return Entity;

        }
    }
}
