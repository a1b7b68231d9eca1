using System.Collections.ObjectModel;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Menu item of the Manager's menus, known by its key and the key of its parent item or area.
    /// </summary>
    public interface IManagerMenuItemViewModel : IMenuItemViewModel
    {
        /// <summary>
        /// Gets or sets the key of the item.
        /// </summary>
        string Key { get; set; }

        /// <summary>
        /// Gets or sets the key of the parent item or menu area.
        /// </summary>
        string ParentKey { get; set; }

        /// <summary>
        /// Gets the sub-items.
        /// </summary>
        ObservableCollection<IMenuItemViewModel> Children { get; }

        string Shortcut { get; set; }

        bool IsChecked { get; set; }
    }
}
