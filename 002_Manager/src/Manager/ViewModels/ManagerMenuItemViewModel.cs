using System;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Menu item of the Manager's menus.
    /// </summary>
    public class ManagerMenuItemViewModel : MenuItemViewModel, IManagerMenuItemViewModel
    {
        public ManagerMenuItemViewModel(string header) : base(header)
        {
        }

        public string Key { get; set; }

        public string ParentKey { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the parent item.
        /// </summary>
        public Guid ParentId { get; set; }
    }
}
