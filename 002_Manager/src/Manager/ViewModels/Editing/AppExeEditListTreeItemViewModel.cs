/*
 * A tree list node labelled "Executables" with modification tracking on and no behaviour of its
 * own.
 */
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Executable edit list item view
    /// </summary>
    public class AppExeEditListTreeItemViewModel : TreeItemViewModelObservableItemList
    {
        public AppExeEditListTreeItemViewModel() : base("Executables", false)
        {
            IsTrackingModifications = true;
        }
    }
}
