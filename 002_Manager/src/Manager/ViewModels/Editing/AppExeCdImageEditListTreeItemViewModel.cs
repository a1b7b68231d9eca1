using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// CD Image composite edit list item
    /// </summary>
    public class AppExeCdImageEditListTreeItemViewModel : TreeItemViewModelObservableItemList
    {
        /// <summary>
        /// Node captioned "CD Images" that holds the CD image entries of an executable.
        /// </summary>
        public AppExeCdImageEditListTreeItemViewModel() : base("CD Images", false)
        {
            IsTrackingModifications = true;
        }
    }
}
