using SharedLib;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model that shows a product group in lists and menus.
    /// </summary>
    public class ProductGroupDisplayViewModel : PropertyChangedBase
    {
        private int id;
        private string displayValue;
        private ProductSortOptionType sortOption;
        private int totalItems;
        private bool alertWarning;
        private int alertItems;
        private int displayOrder;

        public ProductGroupDisplayViewModel(ProductGroup source)
        {
            FromSource(source);
        }

        /// <summary>
        /// Gets the id of the product group.
        /// </summary>
        public int Value
        {
            get => id;
            private set => SetProperty(ref id, value);
        }

        /// <summary>
        /// Gets the name shown for the product group.
        /// </summary>
        public string DisplayValue
        {
            get => displayValue;
            private set => SetProperty(ref displayValue, value);
        }

        /// <summary>
        /// Gets the order the group's products are listed in.
        /// </summary>
        public ProductSortOptionType SortOption
        {
            get => sortOption;
            private set => SetProperty(ref sortOption, value);
        }

        /// <summary>
        /// Gets the place of the group in the product menu.
        /// </summary>
        public int DisplayOrder
        {
            get => displayOrder;
            private set => SetProperty(ref displayOrder, value);
        }

        /// <summary>
        /// Gets or sets the number of the group's products that are not deleted.
        /// </summary>
        public int TotalItems
        {
            get => totalItems;
            set => SetProperty(ref totalItems, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether a product of the group is at or below its stock alert.
        /// </summary>
        public bool AlertWarning
        {
            get => alertWarning;
            set => SetProperty(ref alertWarning, value);
        }

        /// <summary>
        /// Gets or sets the number of the group's products at or below their stock alert.
        /// </summary>
        public int AlertItems
        {
            get => alertItems;
            set => SetProperty(ref alertItems, value);
        }

        /// <summary>
        /// Takes the values of the changed product group.
        /// </summary>
        public void FromSource(ProductGroup source)
        {
            Value = source.Id;
            DisplayValue = source.Name;
            SortOption = source.SortOption;
            DisplayOrder = source.DisplayOrder;
        }
    }
}
