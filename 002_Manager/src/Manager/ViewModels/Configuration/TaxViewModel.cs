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
    /// <summary>
    /// Represents the view model class for tax view.
    /// </summary>
    [Export()]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TaxViewModel : ValidateViewModelBase<NullView>, ISourceConverter<Tax>, IDisplayOrder
    {
        /// <summary>
        /// Creates a new instance of <see cref="TaxViewModel"/> class.
        /// </summary>
        [ImportingConstructor()]
        public TaxViewModel()
        {
        }
        /// <summary>
        /// Gets a value that represents parent of this view.
        /// </summary>
        [Import()]
        TaxesViewModel Parent { get; set; }
        /// <summary>
        /// Gets a value that represents localization service reference.
        /// </summary>
        [Import()]
        LocalizationService LocalizationService { get; set; }
        /// <summary>
        /// Gets or sets a value that represents identifier of this instance.
        /// </summary>
        public int Id { get; set; }
        private string name;
        /// <summary>
        /// Named like the setter's implicit parameter; the Value setter depends on that difference.
        /// </summary>
        private decimal value;
        /// <summary>
        /// Gets or sets name of tax.
        /// </summary>
        [StringLength(45)]
        [Required()]
        public string Name
        {
            get => name;
            set => SetPropertyAndValidate(ref name, value);
        }
        /// <summary>
        /// Gets or sets value of tax.
        /// </summary>
        public decimal Value
        {
            get => value;
            // this. is required here: inside a setter a plain value is the incoming argument, so
            // ref value would update only the argument and the field would never change.
            set => SetPropertyAndValidate(ref this.value, value);
        }

        private int displayOrder;
        /// <summary>
        /// Gets or sets display order.
        /// </summary>
        public int DisplayOrder
        {
            get => displayOrder;
            set => SetProperty(ref displayOrder, value);
        }

        protected override void AfterValidatePropery(string propertyName, object value)
        {
            if(propertyName == nameof(Name))
            {
                // Names must be unique among sibling taxes, ignoring case, so "VAT" and "vat"
                // clash. The current instance is excluded so it never conflicts with itself.
                // Parent must already be composed.
                int count = Parent.Items.Where(x => x != this && String.Compare(x.Name, Name, true) == 0).Count();
                if (count > 0)
                {
                    string message = LocalizationService.Loc("VE_NAME_USED");
                    AddError(propertyName, message);
                }
            }
        }

        public void FromSource(Tax source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            Id = source.Id;
            Name = source.Name;
            Value = source.Value;
            // The entity's UseOrder maps to DisplayOrder, and ToSource maps it back.
            DisplayOrder = source.UseOrder;
        }

        public Tax ToSource() => new Tax()
        {
            Id = Id,
            Name = Name,
            Value = Value,
            UseOrder = DisplayOrder
        };
    }
}
