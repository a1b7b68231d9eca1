/*
 * Holds one monetary unit for editing and copies Id, Name, Value and DisplayOrder to and from the
 * data-layer entity through FromSource and ToSource. After validation, Name is checked against the
 * other items of the imported parent list, so two units cannot share a name that differs only in
 * case.
 */
using Manager.Services;
using Manager.Views;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// Each import creates a new instance, so every unit has its own state and its own validation
    /// errors.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MonetaryUnitViewModel : ValidateViewModelBase<NullView>, ISourceConverter<Welvinex.DAL.Entities.MonetaryUnit>, SharedLib.IDisplayOrder
    {
        private int id;
        private string name;
        private decimal value;
        private int displayOrder;

        [ImportingConstructor]
        public MonetaryUnitViewModel()
        {
        }
        [Import]
        MonetaryUnitsViewModel Parent { get; set; }

        [Import]
        private LocalizationService LocalizationService { get; set; }

        public int Id
        {
            get => id;
            set => SetProperty(ref id, value);
        }
        [Required]
        [StringLength(45)]
        public string Name
        {
            get => name;
            set => SetPropertyAndValidate(ref name, value);
        }
        public decimal Value
        {
            get => value;
            set => SetPropertyAndValidate(ref this.value, value);
        }
        public int DisplayOrder
        {
            get => displayOrder;
            set => SetProperty(ref displayOrder, value);
        }

        /// <summary>
        /// This runs after the attribute checks on a property, and only Name gets the extra
        /// duplicate check. The check ignores case and skips this instance, so "Euro" clashes with
        /// an existing "euro" but not with itself. Parent must be imported before Name is
        /// validated, because its Items are read here.
        /// </summary>
        protected override void AfterValidatePropery(string propertyName, object value)
{
            if (propertyName == nameof(Name) && Parent.Items.Where(x => x != this && string.Compare(x.Name, Name, true) == 0).Count() > 0)
            {
                AddError(propertyName, LocalizationService.Loc("VE_NAME_USED"));
            }
        }

        /// <summary>
        /// Name and Value go through the validating setters, so loading a source also validates
        /// them.
        /// </summary>
        public void FromSource(Welvinex.DAL.Entities.MonetaryUnit source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            Id = source.Id;
            Name = source.Name;
            Value = source.Value;
            DisplayOrder = source.DisplayOrder;
        }

        /// <summary>
        /// Each call builds a new entity rather than returning the one read in FromSource.
        /// </summary>
        public Welvinex.DAL.Entities.MonetaryUnit ToSource()
        {
            Welvinex.DAL.Entities.MonetaryUnit source = new Welvinex.DAL.Entities.MonetaryUnit();
            source.Id = Id;
            source.Name = Name;
            source.Value = Value;
            source.DisplayOrder = DisplayOrder;
            return source;
        }
    }
}
