using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model of a modal dialog that selects items of <typeparamref name="TItemType"/>;
    /// its accept and cancel commands close the dialog with a result.
    /// </summary>
    /// <typeparam name="TItemType">Type of the items.</typeparam>
    /// <typeparam name="TView">Type of the dialog view.</typeparam>
    public abstract class DialogSelectOfTypeViewModelBase<TItemType, TView> : ItemsListViewModelBaseOfType<TItemType, TView> where TView : IClosableView
    {
        private string title;

        protected DialogSelectOfTypeViewModelBase(TView view) : base(view)
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the dialog title.
        /// </summary>
        [IgnorePropertyModification]
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns>True when accepted, false or null when cancelled or closed.</returns>
        public bool? ShowDialog()
        {
            return ViewCore.ShowDialog();
        }

        /// <summary>
        /// Closes the dialog with the result true.
        /// </summary>
        protected override void OnAcceptCommand(object parameter)
        {
            ViewCore.DialogResult = true;
        }

        /// <summary>
        /// Closes the dialog with the result false.
        /// </summary>
        protected override void OnCancelCommand(object parameter)
        {
            ViewCore.DialogResult = false;
        }

        #endregion
    }
}
