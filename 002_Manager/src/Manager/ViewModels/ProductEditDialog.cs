/*
 * Hosts a ProductView in a BaseDialog fixed at 800×768 and lets the accept command run only while
 * the imported ProductViewModel is valid. The constructor sets the dialog's content and size. MEF
 * then fills EditContext, and OnImportsSatisfied subscribes to its ErrorsChanged event, so each
 * validation change calls ResetCommands and re-evaluates OnCanAcceptCommand. Accepting validates
 * the model again before passing control to the base handler.
 */
using Manager.Views;
using SharedLib.ViewModels;
using SharedLib.Views;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProductEditDialog : DialogViewModelBase<IClosableView>, IPartImportsSatisfiedNotification
    {
        #region Variables
        bool isInitializing;
        #endregion
        #region Construction

        [ImportingConstructor]
        public ProductEditDialog(BaseDialog dialog, ProductView view) : base(dialog)
        {
            ViewCore.Content = view;
            // Min, current and max sizes are set to the same values, so the dialog cannot be
            // resized.
            dialog.MinWidth = 800;
            dialog.Width = 800;
            dialog.MaxWidth = 800;
            dialog.Height = 768;
            dialog.MinHeight = 768;
            dialog.MaxHeight = 768;
        }

        #endregion

        #region Import
        /// <summary>
        /// MEF assigns this property import after the constructor has run, so EditContext is still
        /// null inside the constructor.
        /// </summary>
        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ProductViewModel EditContext
        {
            get;
            protected set;
        }
        private void OnEditContextErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ResetCommands();
        }
        #endregion

        public bool IsInitializing { get => isInitializing; set => SetProperty(ref isInitializing, value); }

        #region Private Virtual Methods
        protected override bool OnCanAcceptCommand(object parameter)
        {
            // The non-short-circuit & runs the base check even when EditContext is invalid.
            return EditContext.IsValid & base.OnCanAcceptCommand(parameter);
        }
        protected override void OnAcceptCommand(object parameter)
        {
            // Validating here catches fields the user never touched. If the model is still
            // invalid, the base accept handler is skipped.
            EditContext.Validate();

            if (!EditContext.IsValid)
                return;

            base.OnAcceptCommand(parameter);
        }
        #endregion

        #region IPartImportsSatisfiedNotification
        public void OnImportsSatisfied()
        {
            // The subscription is made here rather than in the constructor because EditContext is
            // only assigned once imports are satisfied.
            EditContext.ErrorsChanged += OnEditContextErrorsChanged;
        }
        #endregion



    }
}
