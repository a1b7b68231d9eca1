using System.Collections.Generic;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Extensions of menu items.
    /// </summary>
    public static class MenuItemViewModelExtensions
    {
        /// <summary>
        /// Refreshes the can-execute state of the commands of the menu items and their sub-items.
        /// </summary>
        public static void BinderRaiseExecChanged(this IEnumerable<IMenuItemViewModel> binders)
        {
            foreach (var binder in binders)
            {
                binder.Command?.RaiseCanExecuteChanged();
                (binder as MenuItemViewModel)?.Children?.BinderRaiseExecChanged();
            }
        }
    }
}
