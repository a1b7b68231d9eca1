/*
 * Menu item that carries an optional id alongside its header and keeps its child items sorted by
 * header text in ascending order.
 */
using SharedLib.ViewModels;
using System.ComponentModel;

namespace Manager.ViewModels
{
    public class IdMenuBinder : MenuItemViewModel
    {
        public IdMenuBinder(string header, int? id = null)
            : base(header)
        {
            ItemId = id;

            this.ChildrenView.SortDescriptions.Add(new SortDescription(nameof(MenuItemViewModel.Header), ListSortDirection.Ascending));
        }

        public int? ItemId
        {
            get;
            private set;
        }
    }
}
