using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Editable list of items of <typeparamref name="TItemType"/>.
    /// </summary>
    /// <typeparam name="TItemType">Type of the items.</typeparam>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class ItemsListViewModelBase<TItemType, TView> : ItemsListViewModelBaseOfType<TItemType, TView> where TView : IView
    {
        protected ItemsListViewModelBase()
        {
        }

        protected ItemsListViewModelBase(TView view) : base(view)
        {
        }
    }

    /// <summary>
    /// Editable list of items of any type; its items can be any list, typed or not.
    /// </summary>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class ItemsListViewModelBase<TView> : ItemsListViewModelBase<object, TView> where TView : IView
    {
        protected ItemsListViewModelBase()
        {
        }

        protected ItemsListViewModelBase(TView view) : base(view)
        {
        }

        /// <summary>
        /// Gets or sets the items; a list that is not a list of objects is used through a view of it.
        /// </summary>
        [IgnorePropertyModification]
        public new IList Items
        {
            get => (IList)base.Items;
            set => base.Items = value == null ? null : value as IList<object> ?? new ObjectList(value);
        }

        /// <summary>
        /// Gets the selected item when it is of type <typeparamref name="T"/>, otherwise the default.
        /// </summary>
        public T SelectedItemOfType<T>()
        {
            return SelectedItem is T item ? item : default(T);
        }

        /// <summary>
        /// Gets the added items of type <typeparamref name="T"/>.
        /// </summary>
        public IEnumerable<T> GetAdded<T>() => AddedItems.OfType<T>();

        /// <summary>
        /// Gets the removed items of type <typeparamref name="T"/>.
        /// </summary>
        public IEnumerable<T> GetRemoved<T>() => RemovedItems.OfType<T>();

        /// <summary>
        /// Gets the modified items of type <typeparamref name="T"/>, added ones included.
        /// </summary>
        public IEnumerable<T> GetModifiedItems<T>() => ModifiedItems.Keys.OfType<T>();

        /// <summary>
        /// List of objects over any list; changes of the list pass through.
        /// </summary>
        private sealed class ObjectList : IList<object>, IList, INotifyCollectionChanged
        {
            private readonly IList list;

            public ObjectList(IList list)
            {
                this.list = list;
                if (list is INotifyCollectionChanged observable)
                    observable.CollectionChanged += (sender, e) => CollectionChanged?.Invoke(this, e);
            }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            public object this[int index] { get => list[index]; set => list[index] = value; }

            public int Count => list.Count;

            public bool IsReadOnly => list.IsReadOnly;

            public bool IsFixedSize => list.IsFixedSize;

            public object SyncRoot => list.SyncRoot;

            public bool IsSynchronized => list.IsSynchronized;

            public void Add(object item) => list.Add(item);

            int IList.Add(object value) => list.Add(value);

            public void Clear() => list.Clear();

            public bool Contains(object item) => list.Contains(item);

            public void CopyTo(object[] array, int arrayIndex) => list.CopyTo(array, arrayIndex);

            public void CopyTo(Array array, int index) => list.CopyTo(array, index);

            public IEnumerator<object> GetEnumerator() => list.Cast<object>().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();

            public int IndexOf(object item) => list.IndexOf(item);

            public void Insert(int index, object item) => list.Insert(index, item);

            public bool Remove(object item)
            {
                int index = list.IndexOf(item);
                if (index < 0)
                    return false;
                list.RemoveAt(index);
                return true;
            }

            void IList.Remove(object value) => list.Remove(value);

            public void RemoveAt(int index) => list.RemoveAt(index);
        }
    }
}
