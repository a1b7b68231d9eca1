/*
 * Wraps a ProductTax link between a product and a tax for binding. The constructor loads it
 * through FromSource, so a null entity throws ArgumentNullException. ToSource builds a new
 * ProductTax from Id, TaxId, ProductId and IsEnabled, mapping DisplayOrder to UseOrder. Name and
 * Value are neither loaded from the entity nor written back.
 */
using Welvinex.DAL.Entities;
using SharedLib;
using System;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    public class ProductTaxViewModel : PropertyChangedBase, ISourceConverter<ProductTax>, IDisplayOrder
    {
        bool isEnabled;
        string name;
        int taxId;
        int id;
        int displayOrder;
        int productId;
        decimal value;

        public ProductTaxViewModel(ProductTax entity)
        {
            FromSource(entity);
        }

        public int Id { get => id; set => SetProperty(ref id, value); }
        /// <summary>
        /// TaxId can only be changed from outside by calling FromSource, since its setter is
        /// protected.
        /// </summary>
        public int TaxId { get => taxId; protected set => SetProperty(ref taxId, value); }
        public int ProductId { get => productId; set => SetProperty(ref productId, value); }
        public string Name { get => name; set => SetProperty(ref name, value); }
        public decimal Value { get => value; set => SetProperty(ref this.value, value); }
        public bool IsEnabled { get => isEnabled; set => SetProperty(ref isEnabled, value); }
        public int DisplayOrder { get => displayOrder; set => SetProperty(ref displayOrder, value); }

        public ProductTax ToSource()
        {
            // This creates a fresh entity on each call instead of updating the one passed to
            // FromSource, and it leaves out Name and Value.
            var entity = new ProductTax
            {
                Id = Id,
                TaxId = TaxId,
                ProductId = ProductId,
                IsEnabled = IsEnabled,
                UseOrder = DisplayOrder,
            };
            return entity;
        }
        public void FromSource(ProductTax source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            TaxId = source.TaxId;
            IsEnabled = source.IsEnabled;
            // The entity's UseOrder is exposed as DisplayOrder, and ToSource maps it back to
            // UseOrder.
            DisplayOrder = source.UseOrder;
            ProductId = source.ProductId;
        }
    }
}
