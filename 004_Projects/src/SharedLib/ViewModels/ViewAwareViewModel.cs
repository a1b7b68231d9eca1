using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model that holds its view and is the view's data context.
    /// </summary>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class ViewAwareViewModel<TView> : ViewModel where TView : IView
    {
        protected ViewAwareViewModel()
        {
        }

        protected ViewAwareViewModel(TView view)
        {
            ViewCore = view;
            if (view != null)
                view.DataContext = this;
        }

        #region Properties

        /// <summary>
        /// Gets the view.
        /// </summary>
        public TView ViewCore { get; protected set; }

        /// <summary>
        /// Gets the view.
        /// </summary>
        public IView View => ViewCore;

        #endregion
    }
}
