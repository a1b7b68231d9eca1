using SharedLib.Views;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Specialized;
using SkinInterfaces;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Base class for all select view models. This is abstract class
    /// </summary>
    /// <typeparam name="TItemType"></typeparam>
    public abstract class SelectViewModelBaseOfType<TItemType, TView> : ValidateViewModelBase<TView>, ISelectViewModelOfType<TItemType> where TView : IView
    {
        /// <summary>
        /// Backer for <see cref="Items"/>
        /// </summary>
        protected IList<TItemType> items;

        /// <summary>
        /// Backer for <see cref="ItemsView"/>
        /// </summary>
        protected ICollectionView itemsView;

        /// <summary>
        /// Backer for <see cref="SelectedItems"/>
        /// </summary>
        protected ObservableCollection<TItemType> selectedItems;

        /// <summary>
        /// Backer for <see cref="SelectedItem"/>
        /// </summary>
        protected TItemType selectedItem;

        /// <summary>
        /// Backer for <see cref="itemsLock"/>
        /// Used for thread sync
        /// </summary>
        protected object itemsLock = new object();

        /// <summary>
        /// Backer for <see cref="IsSelectingContained"/>
        /// </summary>
        protected bool isSelectingContained = true;

        /// <summary>
        /// Backer for <see cref="IsEnumerating"/>
        /// </summary>
        protected bool isEnumerating = false;

        /// <summary>
        /// Backer for <see cref="AutoCreateItemSource"/>
        /// </summary>
        private bool autoCreateItemSource = true;

        /// <summary>
        /// Backer for <see cref="UseDefaultCollectionView"/>
        /// </summary>
        private bool useDefaultCollectionView = false;

        /// <summary>
        /// Backer for <see cref="ResetSelectionCommand"/>
        /// </summary>
        IExecutionChangedAwareCommand resetSelectionCommand = null;

        /// <summary>
        /// Items which have been modified together with the names of their modified properties
        /// </summary>
        private ConcurrentDictionary<object, HashSet<string>> modifiedItems;

        /// <summary>
        /// Items which are new
        /// </summary>
        private HashSet<object> addedItems;

        /// <summary>
        /// Items which are removed. After removing the items, they need to add their data for removing 
        /// </summary>
        private HashSet<object> removedItems;

        /// <summary>
        /// Backer for <see cref="ModifiedProperties"/>
        /// </summary>
        private HashSet<string> modifiedProperties;

        /// <summary>
        /// Backer for <see cref="IsTrackingModifications"/>
        /// </summary>
        private bool isModificationTracking = false;

        /// <summary>
        /// TRue if the property is set to items.
        /// </summary>
        private bool isItemsPropertyTracking = false;

        /// <summary>
        /// Raises after the selection has changed - can be used by e.g. view
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Raises after the selected item has changed - can be used by e.g. view
        /// </summary>
        public event EventHandler<SelectedChangeEventArgs<TItemType>> SelectedChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectViewModelBaseOfType(TView view) : base(view)
        {

        }

        public SelectViewModelBaseOfType()
        {

        }

        #region ISelectViewModelOfType<TItemType,TView> impl

        /// <summary>
        /// True to auto-create items collection if it is null
        /// </summary>
        [IgnorePropertyModification]
        public bool AutoCreateItemSource
        {
            get
            {
                return autoCreateItemSource;
            }
            protected set
            {
                SetProperty(ref autoCreateItemSource, value);
            }
        }

        /// <summary>
        /// True to use default collection view of Items collection temporarily (e.g. some sort was setted up but is wrong etc.)
        /// </summary>
        [IgnorePropertyModification]
        public bool UseDefaultCollectionView
        {
            get
            {
                return useDefaultCollectionView;
            }
            protected set
            {
                SetProperty(ref useDefaultCollectionView, value);
            }
        }

        /// <summary>
        /// Gets collection of selected items (countains sealected items passed to <see cref="SelectedItem"/>
        /// </summary>
        [IgnorePropertyModification]
        public ObservableCollection<TItemType> SelectedItems
        {
            get
            {
                if (selectedItems == null)
                {
                    // SelectedItems shares itemsLock with Items, so both collections are accessed
                    // under the same lock.
                    selectedItems = new ObservableCollection<TItemType>();

                    // Enable threading sync for items
                    BindingOperations.EnableCollectionSynchronization(selectedItems, itemsLock);
                }
                return selectedItems;
            }
        }

        /// <summary>
        /// Gets or sets selected item. Could contain more selected items - selected items containts all selected items (see SelectedItems)
        /// </summary>
        [IgnorePropertyModification]
        public TItemType SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Check if not null because we also want to be able to set null
                // but for non-null value we also want to add value to SelectedItems collection
                if (value != null)
                {
                    var items = Items;
                    if (items == null) return;
                    // With IsSelectingContained on, setting an item that is not in Items is
                    // silently ignored: nothing changes and no event is raised. The same happens
                    // when Items is null.
                    if (IsSelectingContained && !items.Contains(value)) return;

                    // Add the item also to SelectedItems if the selectedItem is not null
                    if (!SelectedItems.Contains(value)) SelectedItems.Add(value);
                }

                // Remove from selected items old selected item
                var oldItem = selectedItem;

                // Equals(null) is false, so setting null also removes the previous item from
                // SelectedItems. Reselecting the same item keeps it there.
                if (oldItem != null && !oldItem.Equals(value) && SelectedItems.Contains(oldItem))
                {
                    SelectedItems.Remove(oldItem);
                }

                // By the time this change is raised, SelectedItems already holds the new item and
                // no longer holds the old one. OnSelectedItemChangedCompleted and SelectedChanged
                // below run even when the value did not change.
                SetProperty(ref selectedItem, value);

                // Call completed lifted method
                OnSelectedItemChangedCompleted(value, oldItem);

                // Notify change
                SelectedChanged?.Invoke(this, new SelectedChangeEventArgs<TItemType>(value, oldItem));
            }
        }

        /// <summary>
        /// Gets refenrence to items.
        /// Beware: it shold be readonly but because of serialization we use it as a RAW list but in derived classes shouldhandle only with IList interface
        /// </summary>
        [IgnorePropertyModification]
        public virtual IList<TItemType> Items
        {
            get
            {
                // Need to be created because of proper binding etc.
                if (items == null && AutoCreateItemSource)
                {
                    // Items is only created on demand when AutoCreateItemSource is on. Otherwise
                    // it can stay null, and the members below treat null as having no items.
                    items = new ObservableCollection<TItemType>();

                    // Enable threading sync for items
                    BindingOperations.EnableCollectionSynchronization(items, itemsLock);
                }

                return items;
            }
            set
            {
                var oldSource = items;

                // Disable collection sync for the old items collection
                // Don't think necessary but not sure
                // also we are reassiging collection which means that the old is not available (at least not for view)
                // so we need to disable the collection sync
                if (oldSource != null) BindingOperations.DisableCollectionSynchronization(oldSource);

                // Call reset
                Reset();

                // If some collection has been passed, init ourselves
                if (value != null)
                {
                    // Enable threading sync for items
                    // Need to be called before we add items - otherwise it fails
                    BindingOperations.EnableCollectionSynchronization(value, itemsLock);

                    // Call action through AddInternal to make sure all actions will be taken
                    foreach (var item in value)
                    {
                        // The items are already in the new collection, so this pass only attaches
                        // the item handlers the tracking flags call for. It does not add them
                        // again, record them as added, call OnAdded or reset commands per item.
                        AddInternal(item, notifyDerived: false, countAsAdded: false, addToInternal: false, resetCommands: false);
                    }
                }

                SetProperty(ref items, value);

                // Reset view
                SetProperty(ref itemsView, null);

                // Call completed lifted method
                OnItemsCollectionChanged(oldSource, value);
            }
        }

        /// <summary>
        /// Gets items collection view
        /// </summary>
        [IgnorePropertyModification]
        public virtual ICollectionView ItemsView
        {
            get
            {
                // Check if view is null
                if (itemsView == null)
                {
                    // Try to cast Items to IList to allow create ListCollectionView and check if selected items is not null
                    var iList = Items as IList;
                    if (iList != null)
                    {
                        if (!UseDefaultCollectionView)
                        {
                            itemsView = new ListCollectionView(iList);
                            itemsView.Filter = OnFilter;
                        }
                        else
                        {
                            // Preffer using DefaultCollectionView
                            itemsView = CollectionViewSource.GetDefaultView(iList);
                            itemsView.Filter = OnFilter;
                        }

                        // The previous view is passed as null because this branch only runs when
                        // no view existed.
                        OnItemsCollectionViewChanged(null, itemsView);

                        RaiseErrorsChanged(nameof(IsItemsViewCreated));
                    }
                }
                return itemsView;
            }
            protected set
            {
                var oldValue = itemsView;
                SetProperty(ref itemsView, value);

                // The previous view is passed along so overrides can release what they attached to
                // it.
                OnItemsCollectionViewChanged(oldValue, value);

                RaiseErrorsChanged(nameof(IsItemsViewCreated));
            }
        }

        /// <summary>
        /// Gets items collection view
        /// </summary>
        [IgnorePropertyModification]
        public ICollectionViewLiveShaping LiveShapingView
        {
            get
            {
                return ItemsView as ICollectionViewLiveShaping;
            }
        }

        /// <summary>
        /// Gets items collection current source as INotifyCollectionChanged
        /// </summary>
        [IgnorePropertyModification]
        public INotifyCollectionChanged INotifyCollectionChanged
        {
            get
            {
                return Items as INotifyCollectionChanged;
            }
        }

        /// <summary>
        /// Gets items view current source as INotifyCollectionChanged
        /// </summary>
        [IgnorePropertyModification]
        public INotifyCollectionChanged ItemsViewINotifyCollectionChanged
        {
            get
            {
                return ItemsView as INotifyCollectionChanged;
            }
        }

        /// <summary>
        /// Gets items view count
        /// </summary>
        [IgnorePropertyModification]
        public int ItemsViewCount
        {
            get
            {
                var itemsView = ItemsView;
                if (itemsView == null) return 0;
                // Counts by enumerating the view, so the count reflects OnFilter and costs one
                // pass per read.
                return itemsView.Cast<TItemType>().Count();
            }
        }

        /// <summary>
        /// True to select only those items which are scontained in Items collection
        /// </summary>
        [IgnorePropertyModification]
        public bool IsSelectingContained
        {
            get
            {
                return this.isSelectingContained;
            }
            set
            {
                SetProperty(ref isSelectingContained, value);
            }
        }

        /// <summary>
        /// True to Items are being enumerated
        /// </summary>
        [IgnorePropertyModification]
        public bool IsEnumerating
        {
            get
            {
                return isEnumerating;
            }
            set
            {
                SetProperty(ref isEnumerating, value);
            }
        }

        /// <summary>
        /// Gets True to denote if only one item is selected
        /// </summary>
        [IgnorePropertyModification]
        public bool IsSingleSelected
        {
            get
            {
                return SelectedItems.Count == 1;
            }
        }

        /// <summary>
        /// Gets True to denote if more items are selected
        /// </summary>
        [IgnorePropertyModification]
        public bool IsMultipleSelected
        {
            get
            {
                return SelectedItems.Count > 1;
            }
        }

        /// <summary>
        /// Gets True to denote if at least one item is selected
        /// </summary>
        [IgnorePropertyModification]
        public bool IsItemsSelected
        {
            get
            {
                return SelectedItems.Count > 0;
            }
        }

        /// <summary>
        /// Gets True to denote if last item is selected
        /// </summary>
        [IgnorePropertyModification]
        public bool IsSelectedLast
        {
            get
            {
                var items = Items;
                if (items == null)
                    return false;

                // Last() is only reached when SelectedItem is not null.
                return SelectedItem != null ? SelectedItem.Equals(items.Last()) : false;
            }
        }

        /// <summary>
        /// Gets True if all items are selected
        /// </summary>
        [IgnorePropertyModification]
        public bool IsAllSelected
        {
            get
            {
                var items = Items;
                if (items == null)
                    return false;

                return SelectedItems.Count == items.Count;
            }
        }

        /// <summary>
        /// Gets True to denote if first item is selected
        /// </summary>
        [IgnorePropertyModification]
        public bool IsSelectedFirst
        {
            get
            {
                var items = Items;
                if (items == null)
                    return false;

                return SelectedItem != null ? SelectedItem.Equals(items.First()) : false;
            }
        }

        /// <summary>
        /// Gets True to denote if next last item is selected
        /// </summary>
        [IgnorePropertyModification]
        public bool IsNextLast
        {
            get
            {
                var items = Items;
                if (items == null) return false;
                // This is true when the selected item is second to last. For example, with 5 items
                // and selection at index 3, 3 + 1 == 5 - 1.
                return IsItemsSelected && items.IndexOf(SelectedItem) + 1 == items.Count - 1;
            }
        }

        /// <summary>
        /// Gets True if items not null and contains some values
        /// </summary>
        [IgnorePropertyModification]
        public bool HasItems
        {
            get
            {
                var items = Items;
                if (items == null) return false;
                return items.Count > 0;
            }
        }

        /// <summary>
        /// Gets command to reset selection
        /// </summary>
        [IgnorePropertyModification]
        public IExecutionChangedAwareCommand ResetSelectionCommand
        {
            get
            {
                // The command is created once, on first read, and can always execute.
                if (resetSelectionCommand == null) resetSelectionCommand = new SimpleCommand<object, object>((x) => true, (x) => OnResetSelection());
                return resetSelectionCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether items view has been created
        /// </summary>
        [IgnorePropertyModification]
        public bool IsItemsViewCreated
        {
            get { return itemsView != null; }
        }

        /// <summary>
        /// Sets item source
        /// </summary>
        /// <param name="source"></param>
        public virtual void SetItemSource(IList<TItemType> source)
        {
            // Call reset
            Reset();

            // Unlike the Items setter, this attaches no tracking handlers to the new items and
            // does not enable collection synchronization for them. Reset has already emptied the
            // old collection by this point.
            var oldView = itemsView;
            var oldItems = items;

            items = source;

            // The view is rebuilt lazily on the next ItemsView read, over the new source.
            itemsView = null;

            // Raise change for items
            OnItemsCollectionChanged(oldItems, source);

            OnItemsCollectionViewChanged(oldView, null);

            this.RaisePropertyChanged(nameof(Items));
            this.RaisePropertyChanged(nameof(ItemsView));
        }

        /// <summary>
        /// Resets selected collection and adds item from <paramref name="list"/> to Items
        /// </summary>
        /// <param name="list"></param>
        public virtual void InitFrom(IEnumerable<TItemType> list)
        {
            // InitFrom counts the loaded items as added and then clears all modification records.
            // A fresh load therefore starts with HasModifications false, and OnAdded is never
            // called for these items.
            if (list == null) throw new ArgumentNullException(nameof(list));
            // Reseet object
            Reset();

            // Add all items
            list.ToList().ForEach(x => AddInternal(x, notifyDerived: false));

            ResetModifications();
        }

        /// <summary>
        /// Gets the IList collection of items in this collectionof selected items which are of type <typeparamref name="T"/>
        /// </summary>
        /// <returns></returns>
        public virtual IList<T> SelectedItemsOfType<T>()
        {
            return SelectedItems.OfType<T>().ToList();
        }

        /// <summary>
        /// Gets the IList collection of items in this collectionof items which are of type <typeparamref name="T"/>
        /// </summary>
        /// <returns>Collection of items of type <typeparamref name="T"/> or empty collection if no such items exis</returns>
        public virtual IList<T> ItemsOfType<T>()
        {
            var items = Items;
            // Returns a new empty list rather than null.
            if (items == null) return Enumerable.Empty<T>().ToList();

            return items.OfType<T>().ToList();
        }

        /// <summary>
        /// Gets collection as type of <typeparamref name="T"/>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T ItemsCollectionAs<T>()
        {
            var items = Items;
            if (items == null) return default(T);

            // Throws InvalidCastException if the collection is not a T.
            return (T)items;
        }

        /// <summary>
        /// Selects first item in collection
        /// </summary>
        public virtual void SelectFirstOrDefault()
        {
            var currentItemSource = Items;
            if (currentItemSource == null)
                return;

            // Read access through the lock registered for the collection, so another thread cannot
            // change it during the lookup.
            BindingOperations.AccessCollection(currentItemSource, () =>
            {
                // Picks the first item OnFilter accepts. If none passes, SelectedItem becomes
                // default and the selection is cleared.
                SelectedItem = currentItemSource.FirstOrDefault(x => OnFilter(x));
            }, false);
        }

        /// <summary>
        /// Selects last item in collection
        /// </summary>
        public virtual void SelectLastOrDefault()
        {
            var currentItemSource = Items;
            if (currentItemSource == null)
                return;

            BindingOperations.AccessCollection(currentItemSource, () =>
            {
                // Picks the last item OnFilter accepts. If none passes, SelectedItem becomes
                // default.
                SelectedItem = currentItemSource.LastOrDefault(x => OnFilter(x));
            }, false);
        }

        /// <summary>
        /// Selects next item from <see cref="Items"/>
        /// </summary>
        public virtual void SelectNext()
        {
            var currentItemSource = Items;
            if (currentItemSource == null)
                return;

            // If SelectedItem is not in the list, IndexOf gives -1 and the first item is selected.
            // For example, with 3 items, -1 + 1 = 0 < 3, so index 0 is chosen.
            if (!IsSelectedLast)
            {
                BindingOperations.AccessCollection(currentItemSource, () =>
                {
                    int idx = currentItemSource.IndexOf(SelectedItem);
                    if (idx + 1 < currentItemSource.Count)
                        SelectedItem = currentItemSource[idx + 1];
                }, false);
            }
        }

        /// <summary>
        /// Selects previous item from <see cref="Items"/>
        /// </summary>
        public virtual void SelectPrevious()
        {
            var currentItemSource = Items;
            if (currentItemSource == null)
                return;

            if (!IsSelectedFirst)
            {
                BindingOperations.AccessCollection(currentItemSource, () =>
                {
                    // An unselected or missing item gives -1, which fails idx > 0, so nothing
                    // changes.
                    int idx = currentItemSource.IndexOf(SelectedItem);
                    if (idx > 0)
                        SelectedItem = currentItemSource[idx - 1];
                }, false);
            }
        }

        /// <summary>
        /// Adds item to list
        /// </summary>
        /// <param name="item"></param>
        public TItemType Add(TItemType item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            AddInternal(item);

            return item;
        }

        /// <summary>
        /// Removes the item from the list
        /// </summary>
        /// <param name="item">The item to remove</param>
        public void Remove(TItemType item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            RemoveInternal(item);
        }

        /// <summary>
        /// Adds all items to this
        /// </summary>
        /// <param name="list"></param>
        public void AddRange(IEnumerable<TItemType> list)
        {
            if (list == null) throw new ArgumentNullException(nameof(list));

            // The snapshot lets the source be Items itself. A null entry throws after the entries
            // before it have already been added.
            list.ToList().ForEach(x => Add(x));
        }

        /// <summary>
        /// Removes all items to this
        /// </summary>
        /// <param name="list"></param>
        public void RemoveRange(IEnumerable<TItemType> list)
        {
            if (list == null) throw new ArgumentNullException(nameof(list));

            // The snapshot is needed when the source is Items, because each Remove changes that
            // collection.
            list.ToList().ForEach(x => Remove(x));
        }

        /// <summary>
        /// Resets reference
        /// </summary>
        public void Reset()
        {
            OnReset();
        }

        /// <summary>
        /// Resets reference
        /// </summary>
        public Task ResetAsync()
        {
            // OnReset runs on a thread-pool thread here. Overrides and the handlers it reaches
            // must cope with running off the UI thread.
            return Task.Run(() => OnReset());
        }

        /// <summary>
        /// Resets selection
        /// </summary>
        public void ResetSelection()
        {
            OnResetSelection();
        }

        /// <summary>
        /// Gets view items
        /// </summary>
        /// <returns></returns>
        public List<TItemType> GetViewItems()
        {
            // This returns an empty list rather than creating the view.
            if (!IsItemsViewCreated) return Enumerable.Empty<TItemType>().ToList();

            return ItemsView?.Cast<TItemType>().ToList() ?? new List<TItemType>();
        }

        /// <summary>
        /// On selection changed - add removed/added items to SelectedItems
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Set source and call selection method
            if (sender != e.OriginalSource) return;

            var items = Items;
            if (items == null) return;

            // Each added item is cast to TItemType, so an item of another type throws
            // InvalidCastException. Added items outside Items are accepted only when
            // IsSelectingContained is off.
            foreach (TItemType item in e.AddedItems)
            {
                if (!SelectedItems.Contains(item) && (items.Contains(item) || !IsSelectingContained))
                {
                    SelectedItems.Add(item);
                }
            }

            foreach (TItemType item in e.RemovedItems)
            {
                SelectedItems.Remove(item);
                // This compares by reference, while RemoveInternal clears SelectedItem by Equals.
                if ((object)item == (object)SelectedItem) SelectedItem = default(TItemType);
            }

            // Call completed lifted method
            OnSelectionChangedCompleted(sender, e);

            // Notify change
            SelectionChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Lifted method OnSelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnSelectionChangedCompleted(object sender, SelectionChangedEventArgs e)
        {
            ResetCommands();
        }

        /// <summary>
        /// Lifted method SeletedItem.Set
        /// </summary>
        /// <param name="newItem"></param>
        /// <param name="oldItem"></param>
        protected virtual void OnSelectedItemChangedCompleted(TItemType newItem, TItemType oldItem)
        {
            ResetCommands();
        }

        /// <summary>
        /// Internal add method
        /// </summary>
        /// <param name="item"></param>
        protected virtual void AddInternal(TItemType item, bool notifyDerived = true, bool countAsAdded = true, bool addToInternal = true, bool resetCommands = true)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            // Property-change handlers are attached when either flag is on. Error handlers and the
            // added-items record depend on modification tracking alone.
            if (IsTrackingModifications || IsItemsPropertyChangeTracking) AttachINotifyPropertyChange(item);

            // If tracking modifications is activated
            if (IsTrackingModifications)
            {
                // Attach error info if any
                AttachINotifyDataErrorInfo(item);

                // Count item as added to inform - so we can load info about the item (aka. file ID)
                if (countAsAdded && !AddedItems.Contains(item)) AddedItems.Add(item);
            }

            if (addToInternal)
                AddToInternalCollection(item);

            if (notifyDerived)
                OnAdded(item);

            // ResetCommands
            if (resetCommands)
                ResetCommands();
        }

        /// <summary>
        /// Internal remove method
        /// </summary>
        /// <param name="item"></param>
        protected virtual void RemoveInternal(TItemType item, bool notifyDerived = true)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            if (IsTrackingModifications || IsItemsPropertyChangeTracking) DetachINotifyPropertyChange(item);

            // If tracking modifications is activated
            if (IsTrackingModifications)
            {
                DetachINotifyDataErrorInfo(item);

                // Remove binding
                ModifiedItems.TryRemove(item, out _);

                // Add item to removed
                if (!AddedItems.Remove(item))
                    if (!RemovedItems.Contains(item)) RemovedItems.Add(item);

                // An empty property name raises ErrorsChanged for the whole object, so the removed
                // item's errors stop counting in HasErrors.
                if (item is INotifyDataErrorInfo) RaiseErrorsChanged(this, new DataErrorsChangedEventArgs(string.Empty));
            }


            // Clear selected item
            if (SelectedItem != null && SelectedItem.Equals(item))
                SelectedItem = default(TItemType);

            RemoveFromInternalCollection(item);

            if (notifyDerived) OnRemoved(item);

            ResetCommands();
        }

        /// <summary>
        /// Removes item from itemnone internal source
        /// </summary>
        /// <param name="item"></param>
        protected virtual void RemoveFromInternalCollection(TItemType item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var currentItemSource = Items;
            if (currentItemSource == null)
                return;

            // Write access, so the change is made under the collection's registered lock.
            BindingOperations.AccessCollection(currentItemSource, () =>
            {
                currentItemSource.Remove(item);
            }, true);
        }

        /// <summary>
        /// Adds item to itemnone internal source
        /// </summary>
        /// <param name="item"></param>
        protected virtual void AddToInternalCollection(TItemType item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var currentItemSource = Items;
            if (currentItemSource == null)
                return;

            // Write access, so the change is made under the collection's registered lock.
            BindingOperations.AccessCollection(currentItemSource, () =>
            {
                currentItemSource.Add(item);
            }, true);
        }

        protected virtual void OnResetSelection()
        {
            // SelectedItems is cleared first. The setter then finds nothing left to remove and
            // only resets SelectedItem.
            SelectedItems.Clear();
            SelectedItem = default(TItemType);
        }

        protected virtual bool OnFilter(object obj)
        {
            return true;
        }

        protected virtual void OnAdded(TItemType item)
        {
        }

        protected virtual void OnRemoved(TItemType item)
        {
        }

        protected virtual void OnItemsCollectionChanged(IList<TItemType> oldSource, IList<TItemType> newSource)
        {
            ResetCommands();
        }

        protected virtual void OnItemsCollectionViewChanged(ICollectionView previousView, ICollectionView newView)
        {
        }

        /// <summary>
        /// Method raised when this object has been resetted
        /// </summary>
        protected virtual void OnReset()
        {
            // Clear Items
            var currentItemSource = Items;
            if (currentItemSource != null)
            {
                BindingOperations.AccessCollection(currentItemSource, () =>
                {
                    // Loop all items and remove them to check modifications
                    currentItemSource.ToList().ForEach(x => this.Remove(x));

                    // At the end call clear (if not already empty)
                    currentItemSource.Clear();
                },
                true);
            }

            // Modifications are cleared after the removals above, so items removed by a reset are
            // never reported in RemovedItems.
            OnResetModifications();
            OnResetSelection();
        }
        #endregion

        #region IModificationTrackingObject

        /// <summary>
        /// True to indicate that modifications should be tracked
        /// </summary>
        [IgnorePropertyModification]
        public bool IsTrackingModifications
        {
            get
            {
                return isModificationTracking;
            }
            protected set
            {
                // Reset modifications if the source for tracking modification has been changed
                if (isModificationTracking != value)
                {
                    // Changing the flag discards earlier records. It does not attach or detach
                    // handlers on items already present, so only items added afterwards are
                    // watched.
                    ResetModifications();
                }

                SetProperty(ref isModificationTracking, value);
            }
        }

        /// <summary>
        /// True to indicate if need to track PropertyChange of Items and pass them thorugh to this
        /// </summary>
        [IgnorePropertyModification]
        public bool IsItemsPropertyChangeTracking
        {
            get { return isItemsPropertyTracking; }
            set
            {
                SetProperty(ref isItemsPropertyTracking, value);
            }
        }

        /// <summary>
        /// Gets a value indicating items which has been added.
        /// </summary>
        [IgnorePropertyModification]
        public HashSet<object> AddedItems
        {
            get
            {
                if (addedItems == null) addedItems = new HashSet<object>();
                return addedItems;
            }
        }

        /// <summary>
        /// Gets a value indicating items which has been removed.
        /// </summary>
        [IgnorePropertyModification]
        public HashSet<object> RemovedItems
        {
            get
            {
                if (removedItems == null) removedItems = new HashSet<object>();
                return removedItems;
            }
        }

        [IgnorePropertyModification]
        public ConcurrentDictionary<object, HashSet<string>> ModifiedItems
        {
            get
            {
                if (modifiedItems == null) modifiedItems = new ConcurrentDictionary<object, HashSet<string>>();
                return modifiedItems;
            }
        }

        /// <summary>
        /// Gets a value indicating modifiex properties
        /// </summary>
        [IgnorePropertyModification]
        public HashSet<string> ModifiedProperties
        {
            get
            {
                if (modifiedProperties == null)
                {
                    modifiedProperties = new HashSet<string>();
                }

                return modifiedProperties;
            }
        }

        /// <summary>
        /// Gets a value indicating if this has any modification
        /// </summary>
        [IgnorePropertyModification]
        public virtual bool HasModifications
        {
            get
            {
                // Any of the four records is enough to report a modification.
                return ModifiedProperties.Count > 0 || ModifiedItems.Count > 0 || 
                    AddedItems.Count > 0 || RemovedItems.Count > 0;
            }
        }

        public void AttachINotifyPropertyChange()
        {
            // This is only allowed when item property changes are forwarded without modification
            // tracking. Any other combination throws ArgumentException.
            if(!IsItemsPropertyChangeTracking || IsTrackingModifications)
                throw new ArgumentException();

            var itemSource = Items;
            if (itemSource == null) return;

            itemSource.ToList().ForEach(item => 
            {
                // Detach first so the PropertyItemChange is registered only oncce
                DetachINotifyPropertyChange(item);

                AttachINotifyPropertyChange(item);
            });
        }

        /// <summary>
        /// Resets tracking for modifications
        /// </summary>
        public void ResetModifications()
        {
            OnResetModifications();
        }

        /// <summary>
        /// Gets items which were modified but not added
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<TItemType> GetModifiedNonAdded()
        {
            // Items that were both added and modified are reported only by GetAdded.
            return ModifiedItems.Keys.Where(x => !AddedItems.Contains(x)).OfType<TItemType>();
        }

        /// <summary>
        /// Gets items which were changed (including those added)
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<TItemType> GetModified()
        {
            return ModifiedItems.Keys.OfType<TItemType>();
        }

        /// <summary>
        /// Gets item which were added (but maybe also modified)
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<TItemType> GetAdded()
        {
            return AddedItems.OfType<TItemType>();
        }

        /// <summary>
        /// Gets items which has been removed
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<TItemType> GetRemoved()
        {
            return RemovedItems.OfType<TItemType>();
        }

        /// <summary>
        /// Attach INotifyPropertyChanged.PropertyChanged event for recognizing what was modified (on Item, which items and which properties)
        /// </summary>
        protected void AttachINotifyPropertyChange(object item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));

            var npc = item as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged += OnItemPropertyChanged;
            }
        }

        /// <summary>
        /// Detach INotifyPropertyChanged.PropertyChanged event for recognizing what was modified (on Item, which items and which properties)
        /// </summary>
        protected void DetachINotifyPropertyChange(object item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var npc = item as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        /// <summary>
        /// Attach INotifyDataErrorInfo event to get info for validation
        /// </summary>
        protected void AttachINotifyDataErrorInfo(object item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var ndei = item as INotifyDataErrorInfo;
            if (ndei != null)
            {
                ndei.ErrorsChanged += OnItemErrorsChanged;
            }
        }

        /// <summary>
        /// Detach INotifyDataErrorInfo event to get info for validation
        /// </summary>
        protected void DetachINotifyDataErrorInfo(object item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            var ndei = item as INotifyDataErrorInfo;
            if (ndei != null)
            {
                ndei.ErrorsChanged -= OnItemErrorsChanged;
            }
        }

        /// <summary>
        /// Raised when any item raises event PropertyChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsTrackingModifications && !IsItemsPropertyChangeTracking) return;

            RaisePropertyChanged(sender, e as PropertyChangedEventArgsEx);
        }

        /// <summary>
        /// Raised when any item raises event ErrorsChanged
        /// </summary>
        /// <param name="sender">Inner item which has raised ErrorsChanged event</param>
        /// <param name="e"></param>
        protected virtual void OnItemErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            if (!IsTrackingModifications) return;
            RaiseErrorsChanged(sender, e);
        }

        protected virtual void OnResetModifications()
        {
            ModifiedProperties.Clear();
            ModifiedItems.Clear();

            AddedItems.Clear();
            RemovedItems.Clear();
        }
        #endregion

        #region IValidateViewModelBase impl

        /// <summary>
        /// Gets a value indicating if some item is invalid
        /// </summary>
        public bool HasInvalidItems
        {
            get
            {
                var items = Items;
                if (items == null)
                    return false;

                return items.OfType<INotifyDataErrorInfo>().Any(x => x.HasErrors);
            }
        }

        /// <summary>
        /// Gets True if are all items without validation errors (means that IsValid for all items is true)
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Item errors count toward validity only while modifications are tracked.
                if (!IsTrackingModifications) return base.IsValid;

                return base.IsValid && !HasInvalidItems;
            }
        }

        /// <summary>
        /// Gets a value indicating if some item has validation error
        /// </summary>
        public override bool HasErrors
        {
            get
            {
                // Item errors count toward HasErrors only while modifications are tracked.
                if (!IsTrackingModifications) return base.HasErrors;

                return base.HasErrors || HasInvalidItems;
            }
        }
        #endregion IValidateViewModelBase impl

        protected override void OnRefresh()
        {
            try
            {
                // The check avoids reading ItemsView when no view exists, because that read would
                // create one.
                if (IsItemsViewCreated)
                    ItemsView?.Refresh();
            }
            catch (InvalidOperationException) { }
            catch { }
        }

        protected override bool OnPropertyChanging(object sender, PropertyChangedEventArgsEx e)
        {
            // Properties that IsIgnoredProperty reports are not recorded. Changes on this object
            // go to ModifiedProperties, and changes forwarded from items go to ModifiedItems under
            // that item.
            if (IsTrackingModifications && !IsIgnoredProperty(sender, e.PropertyName))
            {
                if (this == sender)
                {
                    if (!ModifiedProperties.Contains(e.PropertyName))
                    {
                        ModifiedProperties.Add(e.PropertyName);
                    }
                }
                else
                {
                    HashSet<string> propertiesBag;
                    // If another thread stores a bag for the same item between these calls,
                    // GetOrAdd returns that bag. Both threads then record into one set.
                    if(!ModifiedItems.TryGetValue(sender, out propertiesBag))
                    {
                        propertiesBag = ModifiedItems.GetOrAdd(sender, new HashSet<string>());
                    }

                    if (!propertiesBag.Contains(e.PropertyName))
                    {
                        propertiesBag.Add(e.PropertyName);
                    }
                }
            }
            return base.OnPropertyChanging(sender, e);
        }
    }
}
