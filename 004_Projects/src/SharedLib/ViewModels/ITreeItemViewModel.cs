using System.Collections.Generic;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Item of a tree.
    /// </summary>
    public interface ITreeItemViewModel
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets or sets the parent item.
        /// </summary>
        ITreeItemViewModel Parent { get; set; }

        /// <summary>
        /// Gets the child items.
        /// </summary>
        IEnumerable<ITreeItemViewModel> Children { get; }

        /// <summary>
        /// Makes this item the parent of its children, down the whole branch.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Sets the check state from the states of the children.
        /// </summary>
        void VerifyCheckState();
    }
}
