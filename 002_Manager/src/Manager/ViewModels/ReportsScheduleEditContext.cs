/*
 * Dialog that hosts the schedule editor view and enables its accept command only while the edited
 * schedule is valid. Setting EditContext moves the error and property-change handlers from the old
 * schedule to the new one. Each of those events calls ResetCommands, so OnCanAcceptCommand is
 * evaluated again.
 */
namespace Manager.ViewModels
{
    #region Using

    using Manager.Views;
    using Manager.Services;
    using SharedLib.ViewModels;
    using System.ComponentModel.Composition;
    using System.ComponentModel;
    using ReportType = ServerService.Reporting.ReportTypes;

    #endregion

    [Export(typeof(ReportsScheduleEditContext)), PartCreationPolicy(CreationPolicy.NonShared)]

    public class ReportsScheduleEditContext : DialogViewModelBase<BaseDialog>, IPartImportsSatisfiedNotification
    {
        private ReportMailScheduleViewModel editContext;

        [ImportingConstructor]
        public ReportsScheduleEditContext(BaseDialog view, CompositionService compositionService, ReportScheduleView reportScheduleView)
            : base(view)
        {
            this.ViewCore.Content = reportScheduleView;
        }

        public ReportMailScheduleViewModel EditContext
        {
            get { return this.editContext; }
            set
            {
                // Unhooking first stops a replaced schedule from refreshing this dialog's
                // commands.
                if (this.editContext != null)
                {
                    this.editContext.ErrorsChanged -= OnEditContextErrorsChanged;
                    ((ReportMailScheduleViewModel)this.editContext).PropertyChanged -= EditContext_PropertyChanged;
                }

                SetProperty(ref this.editContext, value);

                if (this.editContext != null)
                {
                    this.editContext.ErrorsChanged += OnEditContextErrorsChanged;
                    ((ReportMailScheduleViewModel)this.editContext).PropertyChanged += EditContext_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Picks up the IsValid notifications the schedule raises when its recipient or report
        /// lists change, which the schedule's own ErrorsChanged would miss.
        /// </summary>
        private void EditContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ResetCommands();
        }

        /// <summary>
        /// Reads EditContext directly, so a context must be set before the command state is
        /// queried.
        /// </summary>
        protected override bool OnCanAcceptCommand(object parameter)
        {
            return this.EditContext.IsValid;
        }

        public void OnImportsSatisfied()
        {
        }

        private void OnEditContextErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ResetCommands();
        }

    }
}
