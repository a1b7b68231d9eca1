using System.Collections.Generic;
using System.Collections.ObjectModel;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Tree item whose children are kept in <see cref="TreeItemViewModelObservableItemList.Children"/> directly.
    /// </summary>
    public class TreeItemViewModelObservable : TreeItemViewModelObservableItemList
    {
        /// <summary>
        /// The item's name.
        /// </summary>
        protected string name;

        public TreeItemViewModelObservable(string name, bool isInitiallySelected = false, List<TreeItemViewModelObservable> children = null)
            : base(name, isInitiallySelected, children)
        {
        }

        /// <summary>
        /// Gets/sets the item's name
        /// </summary>
        public override string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
    }

    /// <summary>
    /// Tree item helpers.
    /// </summary>
    public static class TreeItemViewModelObservableExtensions
    {
        /// <summary>
        /// Expands the item's ancestors and selects it, unselecting the given items; a null item only unselects.
        /// </summary>
        public static void ExpandAndSelect(this TreeItemViewModelObservableItemList item, IEnumerable<TreeItemViewModelObservableItemList> items)
        {
            foreach (var other in items)
                other.IsSelected = false;

            if (item == null)
                return;

            for (var parent = item.Parent as TreeItemViewModelObservableItemList; parent != null; parent = parent.Parent as TreeItemViewModelObservableItemList)
                parent.IsExpanded = true;

            item.IsSelected = true;
        }

        /// <summary>
        /// Expands the item and its whole branch.
        /// </summary>
        public static void ExpandAll(this TreeItemViewModelObservableItemList item)
        {
            item.IsExpanded = true;
            foreach (var child in item.Children)
                (child as TreeItemViewModelObservableItemList)?.ExpandAll();
        }

        /// <summary>
        /// Moves the item one place up.
        /// </summary>
        public static void MoveUp<T>(this ObservableCollection<T> collection, T item)
        {
            var index = collection.IndexOf(item);
            if (index > 0)
                collection.Move(index, index - 1);
        }

        /// <summary>
        /// Moves the item one place down.
        /// </summary>
        public static void MoveDown<T>(this ObservableCollection<T> collection, T item)
        {
            var index = collection.IndexOf(item);
            if (index >= 0 && index < collection.Count - 1)
                collection.Move(index, index + 1);
        }
    }
}
