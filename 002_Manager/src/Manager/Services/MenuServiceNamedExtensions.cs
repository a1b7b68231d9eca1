using System;
using Manager.ViewModels;

namespace Manager.Services
{
    /// <summary>
    /// The menu service's calls in the form with the argument names the hosts module uses.
    /// </summary>
    public static class MenuServiceNamedExtensions
    {
        public static IManagerMenuItemViewModel CreateMenu(this MenuService service, string area, string key, string header, bool checkable = false,
            string icon = null, Func<object, bool> canExecute = null, Action<object> execute = null, object commandParameter = null)
        {
            return service.CreateMenu(area, key, header, checkable, icon, canExecute, execute, commandParameter);
        }

        public static ManagerMenuItemViewModel CreateMenuItem(this MenuService service, string header = null, bool checkable = false,
            Func<object, bool> canExecute = null, Action<object> execute = null, object commandParameter = null)
        {
            return service.CreateMenuItem(header, checkable, null, canExecute, execute, commandParameter);
        }
    }
}
