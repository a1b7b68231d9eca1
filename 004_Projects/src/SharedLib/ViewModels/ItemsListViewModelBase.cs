using System.Collections;
using System.Collections.Generic;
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
    }
}
