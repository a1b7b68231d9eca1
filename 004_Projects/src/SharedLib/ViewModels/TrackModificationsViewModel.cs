using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Validating view model that notes when any of its properties not marked with
    /// <see cref="IgnorePropertyModificationAttribute"/> changes.
    /// </summary>
    /// <typeparam name="TView">Type of the view.</typeparam>
    public abstract class TrackModificationsViewModel<TView> : ValidateViewModelBase<TView>, ISelectViewModelBase where TView : IView
    {
        /// <summary>
        /// Backer for <see cref="HasModifications"/>.
        /// </summary>
        protected bool hasModifications;

        protected TrackModificationsViewModel()
        {
        }

        protected TrackModificationsViewModel(TView view) : base(view)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether a property changed since the last reset.
        /// </summary>
        [IgnorePropertyModification]
        public virtual bool HasModifications
        {
            get { return hasModifications; }
            set { hasModifications = value; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Forgets the modifications; the current values become the unmodified state.
        /// </summary>
        public virtual void ResetModifications()
        {
            hasModifications = false;
        }

        protected override bool OnPropertyChanging(object sender, PropertyChangedEventArgsEx e)
        {
            if (sender == this && !IsIgnoredProperty(this, e.PropertyName))
                hasModifications = true;

            return base.OnPropertyChanging(sender, e);
        }

        #endregion
    }
}
