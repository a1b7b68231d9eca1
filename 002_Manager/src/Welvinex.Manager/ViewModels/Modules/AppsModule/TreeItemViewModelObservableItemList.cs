using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using SharedLib.ViewModels;
using SharedLib;
using SharedLib.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents a list
    /// </summary>
    public class TreeItemViewModelObservableItemList : ItemsListViewModelBase<IView>, ITreeItemViewModelObservable
    {
        private string name;
        private bool isExpanded;
        private bool isSelected;
        /// <summary>
        /// Starts unchecked (false), not indeterminate.
        /// </summary>
        private bool? isChecked = false;
        private ITreeItemViewModel parent;
        private ObservableCollection<ITreeItemViewModelObservable> children;
        private ListCollectionView childrenCollectionView;
        private IEnumerable<IMenuItemViewModel> binders;
        private object asigmentItem;
        private IEnumerable<object> dependent;
        private IList assigmentList;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The items's name</param>
        /// <param name="isInitiallySelected">True if the item has to be selected when the control is loaded</param>
        public TreeItemViewModelObservableItemList(string name, bool isInitiallySelected)
            : base(null)
        {
            Name = name;
            IsInitiallySelected = isInitiallySelected;
            // Create a wrapper of children collection with the purpose of tree expansion
            childrenCollectionView = CollectionViewSource.GetDefaultView(Children) as ListCollectionView;
            // The default view is shared per collection, so this filter applies to every binding
            // that uses the default view of Children.
            childrenCollectionView.Filter = OnChildFilter;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">The items's name</param>
        /// <param name="isInitiallySelected">True if the item has to be selected when the control is loaded</param>
        /// <param name="children">The items's children</param>
        public TreeItemViewModelObservableItemList(string name, bool isInitiallySelected = false, List<TreeItemViewModelObservable> children = null)
            : this(name, isInitiallySelected)
        {

            // Children is replaced here, so the view built by the other constructor still wraps
            // the old empty collection and has to be rebuilt and refiltered.
            if (children != null)
            {
                // Insert children
                Children = new ObservableCollection<ITreeItemViewModelObservable>(children);
                childrenCollectionView = CollectionViewSource.GetDefaultView(Children) as ListCollectionView;
                childrenCollectionView.Filter = OnChildFilter;
            }
        }


        #region ITreeItemViewModel
        /// <summary>
        /// Gets/sets the parent. 
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public ITreeItemViewModel Parent
        {
            get { return parent; }
            set { SetProperty(ref parent, value); }
        }


        /// <summary>
        /// Gets/sets the children. 
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public ObservableCollection<ITreeItemViewModelObservable> Children
        {
            // Created empty on first read, so the getter never returns null.
            get { return children == null ? children = new ObservableCollection<ITreeItemViewModelObservable>() : children; }
            // Assigning a new collection does not rebuild ChildrenView, which keeps wrapping the
            // previous one.
            set { SetProperty(ref children, value); }
        }


        /// <summary>
        /// Gets childrents as a ListCollectionView
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public ListCollectionView ChildrenView
        {
            get { return childrenCollectionView; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether or not this item is initially selected when the tree is displayed
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public bool IsInitiallySelected { get; private set; }


        /// <summary>
        /// Gets/sets the item's name
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public virtual string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }


        /// <summary>
        /// Gets or sets the value indicating whether or not this item is marked
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public bool? IsChecked
        {
            get { return isChecked; }
            // Setting through the property cascades down to the children and up to the parent.
            set { SetIsChecked(value, true, true); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether or not this item is currently expanded
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public bool IsExpanded
        { 
            get { return isExpanded; }
            set { SetProperty(ref isExpanded, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whether or not this item is currently selected
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value);  }
        }



        /// <summary>
        /// Gets the collection of binders
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public IEnumerable<IMenuItemViewModel> Binders
        {
            get { return binders; }
            set { SetProperty(ref binders, value); }
        }


        /// <summary>
        /// Gets or sets a value indicating whther or not this item can be rearranged by user
        /// </summary>
        /// <remarks>
        /// Don't mark this property as sensitive for modify tracking changes
        /// </remarks>
        [IgnorePropertyModification]
        public bool CanRearrange { get; set; }


        /// <summary>
        /// Sets the value of IsChecked
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="updateChildren">Indicates whether ot not to update children</param>
        /// <param name="updateParent">Indicates whether ot not to update parent</param>
        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Returning on an unchanged value also ends the upward walk once an ancestor's state
            // stops changing.
            if (isChecked == value)
            {
                return;
            }

            isChecked = value;
            // An indeterminate (null) value is not pushed down; only true or false is.
            if (updateChildren && isChecked.HasValue)
            {
                // Children are updated with updateParent false, so the parent is verified once
                // here instead of once per child. ToList takes a snapshot and supplies ForEach.
                Children.ToList().ForEach(c => c.SetIsChecked(isChecked, true, false));
            }

            if (updateParent && parent != null)
            {
                parent.VerifyCheckState();
            }

            // Raised once, after the children and parent have been updated.
            RaisePropertyChanged(new PropertyChangedEventArgsEx("IsChecked", isChecked, null));
        }



        /// <summary>
        /// Checks the value of IsChecked
        /// </summary>
        public void VerifyCheckState()
        {
            // A leaf with no children ends up null (indeterminate). For example, children true,
            // true, false give null, while true, true give true.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }

            // updateChildren is false so the computed state does not overwrite the children.
            // updateParent continues the check up the tree.
            SetIsChecked(state, false, true);
        }

        #endregion


        /// <summary>
        /// Initializes this tree item
        /// </summary>
        /// <remarks>
        /// This implementation call Initializate on every children
        /// </remarks>
        public void Initialize()
        {
            foreach (ITreeItemViewModelObservable item in Children)
            {
                // The parent is set before the child initializes, so the whole subtree gets its
                // parent links in one pass.
                ITreeItemViewModel tree = item;

                // Ensure parent
                tree.Parent = this;

                tree.Initialize();
            }
        }


        /// <summary>
        /// Executes when a item is being filtered
        /// </summary>
        /// <param name="item">The item</param>
        /// <returns>True if item appears visible</returns>
        protected virtual bool OnChildFilter(object item)
        {
            // By default every child is shown; derived types override this to hide some.
            return true;
        }



        #region ITreeItemViewModel
        /// <summary>
        /// These explicit members share the fields behind the public Children and Parent.
        /// </summary>
        IEnumerable<ITreeItemViewModel> ITreeItemViewModel.Children
        {
            get { return Children; }
        }

        ITreeItemViewModel ITreeItemViewModel.Parent
        {
            get { return parent; }
            set { SetProperty(ref parent, value); }
        }
        #endregion


        #region Object overrides
        /// <summary>
        /// Returns a string representative of this object
        /// </summary>
        public override string ToString()
        {
            return String.Format("Name={0} Parent Name={1}", Name, Parent == null ? "No Parent" : Parent.Name);
        }
        #endregion



        #region IAssignableTreeItemViewModel

        public IList AssigmentList
        {
            get { return assigmentList; }
            set { SetProperty(ref assigmentList, value); }
        }


        /// <summary>
        /// Gets or sets the asignment item. WPF MUST NOT USE BINDING FOR THIS PROPERTY
        /// </summary>
        public virtual object AssigmentItem
        {
            get { return asigmentItem; }
            set
            {
                // The new value is stored before the commands reset and the hook runs, so both see
                // it.
                SetProperty(ref asigmentItem, value);

                // Notify managed changed
                ResetCommands();

                // Execute method
                OnAssignedItemChanged(value);
            }
        }


        /// <summary>
        /// Gets or sets the enumeration of dependent items, for example an item is grand child of this menu
        /// </summary>
        public IEnumerable<object> DependentItems
        {
            get { return dependent; }
            set { SetProperty(ref dependent, value); }
        }


        /// <summary>
        /// Executes managed when the assigned item has been changed
        /// </summary>
        /// <param name="item">The new assigned item</param>
        protected virtual void OnAssignedItemChanged(object item) { }
        #endregion


        #region ItemsListViewModelBase<T> overrides

        /// <summary>
        /// Executes managed when an item is added
        /// </summary>
        /// <param name="item">The item</param>
        protected override void OnAdded(object item)
        {
            // Only tree items are mirrored into Children; other items stay only in the base list.
            base.OnAdded(item);

            // Add to children
            ITreeItemViewModelObservable treeItem = item as ITreeItemViewModelObservable;
            if (treeItem != null)
            {
                Children.Add(treeItem);
            }
        }

        /// <summary>
        /// Executes managed when an item is removed
        /// </summary>
        /// <param name="item">The item</param>
        protected override void OnRemoved(object item)
        {
            // Mirrors OnAdded so Children stays in step with the base list.
            base.OnRemoved(item);

            // Remove from children
            ITreeItemViewModelObservable treeItem = item as ITreeItemViewModelObservable;
            if (treeItem != null)
            {
                Children.Remove(treeItem);
            }
        }
        #endregion
    }
}
