using System;
using Manager.ViewModels;

namespace Manager.Services.Extensions
{
    /// <summary>
    /// Short forms of <see cref="MenuService.CreateMenu(string, string, string, bool, string, Func{object, bool}, Action{object}, object)"/>.
    /// </summary>
    public static class MenuServiceExtensions
    {
        /// <summary>
        /// Creates a menu item under the parent item or area that runs the command.
        /// </summary>
        public static IManagerMenuItemViewModel CreateMenu(this MenuService service, string parentKey, string menuKey, string header,
            Func<object, bool> executing = null, Action<object> execute = null)
        {
            return service.CreateMenu(parentKey, menuKey, header, false, null, executing, execute, null);
        }
    }
}
