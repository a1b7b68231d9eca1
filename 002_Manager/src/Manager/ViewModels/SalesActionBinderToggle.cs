/*
 * Sales action menu item type with no members of its own, built from a header.
 */
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    public class SalesActionBinderToggle : SalesActionBinder
    {
        public SalesActionBinderToggle(string header)
            : base(header)
        {

        }
    }
}
