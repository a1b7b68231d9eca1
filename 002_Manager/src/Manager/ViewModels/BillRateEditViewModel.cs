using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using System.ComponentModel;
using System.Windows;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents a view model for <see cref="Manager.Views.BillRateView"/>.
    /// </summary>
    [Export, PartCreationPolicy( CreationPolicy.NonShared)]
    public class BillRateEditViewModel : DialogViewModelBase<IClosableView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BillRateEditViewModel"/> class.
        /// </summary>
        [ImportingConstructor]
        public BillRateEditViewModel(BaseDialog dialog, BillRateView view, BillRateViewModel editContext)
            : base(dialog)
        {
            // As in the profile dialog, equal widths pin the dialog at 600.
            dialog.MinWidth = 600;
            dialog.Width = 600;
            dialog.MaxWidth = 600;
            dialog.Content = view;
            EditContext = editContext;
            // Errors raised by the rate, including the step-count error keyed on Options, reset
            // the commands.
            editContext.ErrorsChanged += OnEditContextErrorsChanged;
        }

        /// <summary>
        /// Gets the edit context value.
        /// </summary>
        public BillRateViewModel EditContext
        {
            get;
            protected set;
        }
        /// <summary>
        /// Gets the valid property.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Accepting needs both the dialog's own validation and the edited rate's to pass.
                return base.IsValid && EditContext.IsValid;
            }
        }

        /// <summary>
        /// Invokes the on accept command operation.
        /// </summary>
        protected override void OnAcceptCommand(object parameter)
        {
            // Validation runs first so IsValid reflects current input before anything else is
            // checked.
            Validate();
            if (!IsValid)
            {
                return;
            }
            // if there is no selected range.
            if (EditContext.Ranges.SelectMany(x => x.Ranges).Count()
                <= 0)
                return;
            // Reached only when validation passed and the days hold at least one time range in
            // total; otherwise accept does nothing and the dialog stays open.
            base.OnAcceptCommand(parameter);
        }

        private void OnEditContextErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ResetCommands();
        }
    }
}
