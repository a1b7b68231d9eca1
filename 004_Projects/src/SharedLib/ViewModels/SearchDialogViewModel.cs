using System;
using System.Windows;
using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model of a modal dialog that searches for an item of <typeparamref name="TItemType"/>.
    /// </summary>
    /// <typeparam name="TItemType">Type of the items.</typeparam>
    /// <typeparam name="TView">Type of the dialog view.</typeparam>
    public abstract class SearchDialogViewModel<TItemType, TView> : DialogSelectOfTypeViewModelBase<TItemType, TView> where TView : IClosableView
    {
        protected SearchDialogViewModel(TView view) : base(view)
        {
            if (view is FrameworkElement element)
                element.Loaded += OnViewLoaded;
            if (view is Window window)
                window.Closed += OnViewClosed;
        }

        /// <summary>
        /// Called when the dialog view has been loaded.
        /// </summary>
        protected virtual void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            ResetCommands();
        }

        /// <summary>
        /// Called when the dialog view has been closed.
        /// </summary>
        protected virtual void OnViewClosed(object sender, EventArgs e)
        {
        }
    }
}
