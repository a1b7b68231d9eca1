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
        /// Takes the values of the changed product group.
        /// </summary>
        public void FromSource(ProductGroup source)
        {
            Value = source.Id;
            DisplayValue = source.Name;
        }
    }
}
