using SharedLib;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model that shows a product in lists and menus.
    /// </summary>
    public class ProductDisplayViewModel : PropertyChangedBase
    {
        public ProductDisplayViewModel(ProductBase source)
        {
            Id = source.Id;
            DisplayValue = source.Name;
        }

        public int Id { get; }

        /// <summary>
        /// Gets the name shown for the product.
        /// </summary>
        public string DisplayValue { get; }
    }
}
