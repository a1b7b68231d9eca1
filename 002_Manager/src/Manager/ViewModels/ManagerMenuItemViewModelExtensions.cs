using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Extensions of the Manager's menu items.
    /// </summary>
    public static class ManagerMenuItemViewModelExtensions
    {
        /// <summary>
        /// Refreshes the can-execute state of the item's command and of its sub-items' commands.
        /// </summary>
        public static void BinderRaiseExecChanged(this IManagerMenuItemViewModel binder)
        {
            binder.Command?.RaiseCanExecuteChanged();
            foreach (var child in binder.Children)
            {
                if (child is IManagerMenuItemViewModel managerChild)
                    managerChild.BinderRaiseExecChanged();
                else
                    child.Command?.RaiseCanExecuteChanged();
            }
        }
    }
}
