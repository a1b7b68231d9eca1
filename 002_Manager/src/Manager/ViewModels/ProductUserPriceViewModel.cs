/*
 * Wraps a per-user-group product price entity as a validating view model for editing. Through MEF,
 * every import gets its own instance. Values come in through FromSource and go back out as a new
 * entity through ToSource. UserGroupName is only for display and is never copied either way. Price
 * is assigned through SetPropertyAndValidate, so its Range attribute takes part in validation as
 * it changes.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// NonShared creation makes MEF build a separate instance for each import, so price rows never
    /// share state.
    /// </summary>
    [Export] [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProductUserPriceViewModel : ValidateViewModelBase<NullView>, ISourceConverter<ProductUserPrice>
    {
        [ImportingConstructor]
        public ProductUserPriceViewModel()
        {
            
        }

        /// <summary>
        /// Copies an existing entity in at construction; a null source throws through FromSource.
        /// </summary>
        public ProductUserPriceViewModel(ProductUserPrice source)
        {
            FromSource(source);
        }

        public int Id
        {
            get { return id; }
            set { SetProperty(ref id, value, "Id"); }
        }

        public int ProductId
        {
            get { return productId; }
            set { SetProperty(ref productId, value, "ProductId"); }
        }

        public int UserGroupId
        {
            get { return userGroupId; }
            set { SetProperty(ref userGroupId, value, "UserGroupId"); }
        }

        /// <summary>
        /// Null passes a DataAnnotations Range check, so an empty price is valid. A value of -1 is
        /// outside 0 to Int32.MaxValue and fails validation.
        /// </summary>
        [Range(0, Int32.MaxValue)]
        public decimal? Price
        {
            get { return price; }
            set { SetPropertyAndValidate(ref price, value, "Price"); }
        }

        /// <summary>
        /// This setter uses SetProperty, not SetPropertyAndValidate.
        /// </summary>
        [Range(0, Int32.MaxValue)]
        public int? PointsPrice
        {
            get { return pointsPrice; }
            set { SetProperty(ref pointsPrice, value, "PointsPrice"); }
        }

        public string UserGroupName
        {
            get { return userGroupName; }
            set { SetProperty(ref userGroupName, value, "UserGroupName"); }
        }

        public PurchaseOptionType PurchaseOptions
        {
            get { return purchaseOptions; }
            set { SetProperty(ref purchaseOptions, value, "PurchaseOptions"); }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value, "IsEnabled"); }
        }

        /// <summary>
        /// Returns a new entity holding the seven stored values; UserGroupName is not included.
        /// </summary>
        public ProductUserPrice ToSource()
        {
            return new ProductUserPrice
            {
                Id = Id,
                ProductId = ProductId,
                UserGroupId = UserGroupId,
                Price = Price,
                PointsPrice = PointsPrice,
                PurchaseOptions = PurchaseOptions,
                IsEnabled = IsEnabled
            };
        }

        public void FromSource(ProductUserPrice source)
        {
            // A null source throws ArgumentException before any field changes.
            if (source == null)
            {
                throw new ArgumentException("source");
            }

            Id = source.Id;
            ProductId = source.ProductId;
            UserGroupId = source.UserGroupId;
            Price = source.Price;
            PointsPrice = source.PointsPrice;
            PurchaseOptions = source.PurchaseOptions;
            IsEnabled = source.IsEnabled;
        }

        decimal? price;
        int? pointsPrice;
        string userGroupName;
        int id, productId, userGroupId;
        PurchaseOptionType purchaseOptions;
        bool isEnabled;
    }
}
