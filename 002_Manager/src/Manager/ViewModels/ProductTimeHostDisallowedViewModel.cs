/*
 * Wraps a host-group restriction entity for a product time in a bindable view model that raises
 * change notifications. Data enters through FromSource, either directly or through the
 * source-taking constructor. The UI edits the properties, and ToSource builds a fresh entity for
 * saving. HostGroupName is display-only: it never comes from or goes back to the entity.
 */
using System;
using Welvinex.DAL.Entities;
using SharedLib;

namespace Manager.ViewModels
{
    public class ProductTimeHostDisallowedViewModel : PropertyChangedBase, ISourceConverter<ProductTimeHostDisallowed>
    {
        public ProductTimeHostDisallowedViewModel()
        {
            
        }

        /// <summary>
        /// Fills every entity-backed property from source at once, and throws if source is null.
        /// </summary>
        public ProductTimeHostDisallowedViewModel(ProductTimeHostDisallowed source)
        {
            FromSource(source);
        }
        public int Id
        {
            get { return id; }
            // The name string given to SetProperty must match the property name, so renaming one
            // means renaming both.
            set { SetProperty(ref id, value, "Id"); }
        }

        public int HostGroupId
        {
            get { return hostGroupId; }
            set { SetProperty(ref hostGroupId, value, "HostGroupId"); }
        }

        public int ProductTimeId
        {
            get { return productTimeId; }
            set { SetProperty(ref productTimeId, value, "ProductTimeId"); }
        }

        public bool IsDisallowed
        {
            get { return isDisallowed; }
            set { SetProperty(ref isDisallowed, value, "IsDisallowed"); }
        }

        /// <summary>
        /// Set by the caller for display. FromSource leaves it unchanged, so a reused instance
        /// keeps its old name.
        /// </summary>
        public string HostGroupName
        {
            get { return hostGroupName; }
            set { SetProperty(ref hostGroupName, value, "HostGroupName"); }
        }

        /// <summary>
        /// Builds a new entity on each call from the four stored values; HostGroupName is left out.
        /// </summary>
        public ProductTimeHostDisallowed ToSource()
        {
            return new ProductTimeHostDisallowed
            {
                Id = Id,
                HostGroupId = HostGroupId,
                ProductTimeId = ProductTimeId,
                IsDisallowed = IsDisallowed
            };
        }

        public void FromSource(ProductTimeHostDisallowed source)
        {
            // Rejects null before any property is touched, so a failed call leaves the current
            // values intact.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            Id = source.Id;
            ProductTimeId = source.ProductTimeId;
            HostGroupId = source.HostGroupId;
            IsDisallowed = source.IsDisallowed;
        }

        private string hostGroupName;
        private int hostGroupId;
        private int id;
        private int productTimeId;
        private bool isDisallowed;
    }
}
