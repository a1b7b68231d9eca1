/*
 * Wraps a ProductGroup entity for editing and validates its name against sibling groups.
 * FromSource copies entity fields in, and ToSource builds a new entity. The imported
 * ProductGroupsViewModel supplies the siblings used in the name check.
 */
using System;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using Manager.Services;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class ProductGroupViewModel : ValidateViewModelBase<NullView>, ISourceConverter<ProductGroup>, IDisplayOrder
	{
		private int id;
		private string name;
		private int displayOrder;
		private ProductSortOptionType sortOption;

		[ImportingConstructor]
		public ProductGroupViewModel()
		{
		}

		[Import]
		private ProductGroupsViewModel Parent { get; set; }
		[Import]
		public LocalizationService LocalizationService { get; set; }

		public int Id
		{
			get => id;
			set => SetProperty(ref id, value);
		}
		[System.ComponentModel.DataAnnotations.Required]
		public string Name
		{
			get => name;
			set => SetPropertyAndValidate(ref name, value);
		}
		public int DisplayOrder
		{
			get => displayOrder;
			set => SetProperty(ref displayOrder, value);
		}
		public ProductSortOptionType SortOption
		{
			get => sortOption;
			set => SetProperty(ref sortOption, value);
		}

		/// <summary>
		/// After a Name change, adds two errors. The first is when another group in Parent.Items
		/// has the same name ignoring case, so "drinks" fails if "Drinks" exists; the item itself
		/// is excluded. The second is when the value ends in whitespace, so "Drinks " fails. Blank
		/// names skip both checks.
		/// </summary>
		protected override void AfterValidatePropery(string propertyName, object value)
		{
			if (propertyName == nameof(Name))
			{
				if (!string.IsNullOrWhiteSpace(this.Name) && Parent.Items.Where(x => string.Compare(x.Name, this.Name, true) == 0 && x != this).Any())
					this.AddError(propertyName, this.LocalizationService.Loc("VE_NAME_USED"));
				if (!string.IsNullOrWhiteSpace(value as string) && Regex.IsMatch(value.ToString(), @"\s+$"))
					this.AddError(propertyName, this.LocalizationService.Loc("VE_WHITE_SPACE_NOT_ALLOWED"));
			}
		}

		public void FromSource(ProductGroup source)
		{
			if (source is null)
				throw new ArgumentNullException(nameof(source));

			// Setting Name here runs the name validation, which reads Parent.Items, so Parent has
			// to be imported before FromSource is called.
			this.Name = source.Name;
			this.Id = source.Id;
			this.DisplayOrder = source.DisplayOrder;
			this.SortOption = source.SortOption;
		}
		public ProductGroup ToSource() => new ProductGroup()
		{
			Id = Id,
			Name = Name,
			DisplayOrder = DisplayOrder,
			SortOption = SortOption
		};
	}
}
