/*
 * Holds the editable view models for a product bundle: one bundled product line, a user group's
 * bundle price, and one user group's price override for a single line. BundledProductViewModel and
 * BundleProductUserPriceViewModel convert to and from their entities through FromSource and
 * ToSource. BundleProductUserGroupPriceViewModel sums its BundleProductUserPriceViewModel items.
 * Each user price row reads Quantity and Price from the BundledProductViewModel it links to. A
 * change to a line reaches the row totals and the group total only when Recalculate is called on
 * them, which ProductBundledViewModel does after a Quantity change.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BundledProductViewModel : ValidateViewModelBase<NullView>, ISourceConverter<BundleProduct>
    {
        int id;
        int productId;
        int productBundleId;
        int displayOrder;
        int quantity;
        decimal price;
        /// <summary>
        /// Derived value that is never read from or written to the entity; Recalculate keeps it
        /// equal to Price times Quantity.
        /// </summary>
        decimal totalPrice;
        ProductBundleOptionType options;

        public BundledProductViewModel()
        {
        }
        public BundledProductViewModel(BundleProduct source)
        {
            this.FromSource(source);
        }

        #region Properties

        /// <summary>
        /// Set by composition import; this is the product list that ProductName searches.
        /// </summary>
        [Import]
        Manager.Services.IEntityDependencyLocator EntityLocator { get; set; }

        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }

        public int ProductBundleId
        {
            get => productBundleId;
            set => SetProperty(ref productBundleId, value);
        }

        public int ProductId
        {
            get => productId;
            set
            {
                SetProperty(ref productId, value);
                // ProductName depends on ProductId, so bindings on the name are told to refresh as
                // well.
                RaisePropertyChanged(nameof(ProductName));
            }
        }

        /// <summary>
        /// Quantity must not be negative; SetPropertyAndValidate checks this range when the value
        /// is set.
        /// </summary>
        [Range(0, int.MaxValue)]
        public int Quantity
        {
            get => quantity;
            set => SetPropertyAndValidate(ref quantity, value);
        }

        public decimal Price
        {
            get => price;
            set => SetProperty(ref price, value);
        }

        public decimal TotalPrice
        {
            get => totalPrice;
            // Only the class and its subclasses can set this; for example, Price 2.50 and Quantity
            // 4 give 10.00.
            protected set => SetProperty(ref totalPrice, value);
        }

        public int DisplayOrder
        {
            get => displayOrder;
            set => SetProperty(ref displayOrder, value);
        }

        public ProductBundleOptionType Options
        {
            get => options;
            set => this.SetProperty(ref options, value);
        }



        /// <summary>
        /// Finds the display text of the entry whose Value equals ProductId; it is null when
        /// nothing matches, and SingleOrDefault throws if more than one entry matches.
        /// </summary>
        public string ProductName => EntityLocator.Products.Where(x => x.Value == ProductId).Select(x => x.DisplayValue).SingleOrDefault();

        #endregion Properties

        #region Methods

        /// <summary>
        /// Copies the entity through the property setters, so change notifications are raised just
        /// as for user edits.
        /// </summary>
        public void FromSource(BundleProduct source)
        {
            if (source == null) throw new ArgumentException(nameof(source));
            Id = source.Id;
            ProductBundleId = source.ProductBundleId;
            ProductId = source.ProductId;
            // The entity quantity is rounded to a whole number with midpoints away from zero: 2.5
            // becomes 3 and -2.5 becomes -3.
            Quantity = (int)Math.Round(source.Quantity, 0, MidpointRounding.AwayFromZero);
            Price = source.Price;
            DisplayOrder = source.DisplayOrder;
            Options = source.Options;
        }

        /// <summary>
        /// Builds a new entity from the current values; TotalPrice and ProductName are not stored.
        /// </summary>
        public BundleProduct ToSource()
        {
            return new BundleProduct()
            {
                Id = this.Id,
                ProductBundleId = this.ProductBundleId,
                ProductId = this.ProductId,
                Quantity = Quantity,
                Price = this.Price,
                DisplayOrder = this.DisplayOrder,
                Options = this.Options,
            };
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);
            // Only the two inputs of TotalPrice trigger a recalculation.
            if (args.PropertyName == nameof(Quantity) || args.PropertyName == nameof(Price))
                Recalculate();
        }

        public void Recalculate()
        {
            TotalPrice = Price * Quantity;
        }

        #endregion Methods
    }

    /// <summary>
    /// One user group's bundle price, built from one BundleProductUserPriceViewModel per bundled
    /// product.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BundleProductUserGroupPriceViewModel : ItemsListViewModelBase<BundleProductUserPriceViewModel, NullView>
    {
        private string userGroupName;
        private int userGroupId;
        private decimal? price;
        private int? pointsPrice;

        public BundleProductUserGroupPriceViewModel()
        {
            IsTrackingModifications = true;
        }

        #region Properties

        public LocalizationService LocalizationService { get; set; }

        public int UserGroupId
        {
            get => userGroupId;
            set => SetProperty(ref userGroupId, value);
        }

        public string UserGroupName
        {
            get => userGroupName;
            set => SetProperty(ref userGroupName, value);
        }

        public decimal? Price
        {
            get => price;
            // Only Recalculate sets this; null means no row in the group has an override.
            protected set => SetProperty(ref price, value);
        }

        public int? PointsPrice
        {
            get => pointsPrice;
            set => SetProperty(ref pointsPrice, value);
        }

        #endregion Properties

        #region Methods

        protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnItemPropertyChanged(sender, e);
            // Matches any item property named Price, which is the per-row override on
            // BundleProductUserPriceViewModel.
            if (e.PropertyName == nameof(Price))
                Recalculate();
        }

        /// <summary>
        /// If at least one row has an override, each row adds its override, or else the line's own
        /// price, times the line quantity. For example, an override of 5 on quantity 2 plus a 3.00
        /// line with quantity 1 and no override gives 5×2 + 3×1 = 13. With no overrides at all,
        /// Price is null rather than the plain bundle sum.
        /// </summary>
        internal void Recalculate()
        {
            if (Items.Any(x => x.Price.HasValue))
                Price = Items.Sum(x => (x.Price ?? x.BundleProduct.Price) * x.BundleProduct.Quantity);
            else
                Price = null;
        }
        #endregion Methods
    }

    /// <summary>
    /// An optional price override of one bundled product for one user group, with its total scaled
    /// by quantity.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class BundleProductUserPriceViewModel : ValidateViewModelBase<NullView>, ISourceConverter<BundleProductUserPrice>
    {
		int userGroupId;
		int id;
		int bundleProductId;
		decimal? price;
		decimal? totalPrice;
		private BundledProductViewModel bundleProduct;

		#region Constructors

		[ImportingConstructor]
		public BundleProductUserPriceViewModel()
		{
		}

		#endregion Constructors

		#region Properties

		public BundledProductViewModel BundleProduct
		{
			get
			{
				// Created empty on first read when unset, so Recalculate never meets a null line;
				// an empty line has Quantity 0, which makes any total 0.
				if (bundleProduct == null)
					bundleProduct = new BundledProductViewModel();
				return bundleProduct;
			}
			set
			{
				SetProperty(ref bundleProduct, value);
			}
		}


		public int Id
		{
			get => id;
			set => SetProperty(ref id, value);
		}

		public int UserGroupId
		{
			get => userGroupId;
			set => SetProperty(ref userGroupId, value);
		}

		public int BundleProductId
		{
			get => bundleProductId;
			set => SetProperty(ref bundleProductId, value);
		}

		public decimal? Price
		{
			get => price;
			set => SetProperty(ref price, value);
		}

		public decimal? TotalPrice
		{
			get => totalPrice;
			protected set => SetProperty(ref totalPrice, value);
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// A null Price gives a null TotalPrice; otherwise the override is multiplied by the linked
		/// line's Quantity, for example 4.00 × 3 = 12.00.
		/// </summary>
		internal void Recalculate()
		{
			if (Price.HasValue)
				TotalPrice = Price * BundleProduct.Quantity;
			else
				TotalPrice = null;
		}

		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
		{
			base.OnPropertyChanged(sender, args);
			if (args.PropertyName == nameof(Price))
				Recalculate();
		}

		/// <summary>
		/// Copies only the identifiers and the override and leaves the BundleProduct link as it is,
		/// so any total uses whichever line is linked at that moment.
		/// </summary>
		public void FromSource(BundleProductUserPrice source)
		{
			if (source == null) throw new ArgumentNullException(nameof(source));
			Id = source.Id;
			BundleProductId = source.BundleProductId;
			UserGroupId = source.UserGroupId;
			Price = source.Price;

		}

		/// <summary>
		/// TotalPrice and the linked line are not written to the entity.
		/// </summary>
		public BundleProductUserPrice ToSource()
		{
			return new BundleProductUserPrice()
			{
				Id = this.Id,
				BundleProductId = this.BundleProductId,
				UserGroupId = this.UserGroupId,
				Price = this.Price
			};
		}

		#endregion Methods
	}
}
