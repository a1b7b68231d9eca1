using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model holding items of <typeparamref name="TItemType"/> to select from.
    /// </summary>
    /// <typeparam name="TItemType">Type of the items.</typeparam>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class SelectViewModelBase<TItemType, TView> : SelectViewModelBaseOfType<TItemType, TView> where TView : IView
    {
        protected SelectViewModelBase()
        {
        }

        protected SelectViewModelBase(TView view) : base(view)
        {
        }
    }

    /// <summary>
    /// View model holding items of any type to select from.
    /// </summary>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class SelectViewModelBase<TView> : SelectViewModelBase<object, TView> where TView : IView
    {
        protected SelectViewModelBase()
        {
        }

        protected SelectViewModelBase(TView view) : base(view)
        {
        }

        /// <summary>
        /// Gets the selected item when it is of type <typeparamref name="T"/>, otherwise the default.
        /// </summary>
        public T SelectedItemOfType<T>()
        {
            return SelectedItem is T item ? item : default(T);
        }
    }
}
