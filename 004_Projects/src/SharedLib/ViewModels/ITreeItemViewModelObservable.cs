using System.Windows.Data;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Tree item with a three-state check box.
    /// </summary>
    public interface ITreeItemViewModelObservable : ITreeItemViewModel
    {
        /// <summary>
        /// Gets the check state; null when the children differ.
        /// </summary>
        bool? IsChecked { get; }

        /// <summary>
        /// Gets the view of the children.
        /// </summary>
        ListCollectionView ChildrenView { get; }

        /// <summary>
        /// Sets the check state.
        /// </summary>
        /// <param name="value">The state.</param>
        /// <param name="updateChildren">True to give the children the same state.</param>
        /// <param name="updateParent">True to let the parent verify its state.</param>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent);
    }
}
