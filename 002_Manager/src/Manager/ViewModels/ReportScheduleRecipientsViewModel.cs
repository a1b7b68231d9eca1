/*
 * Holds a schedule's e-mail recipients and tracks modifications both on the list itself and on
 * each recipient.
 */
namespace Manager.ViewModels
{
    #region Using Directives

    using System.ComponentModel.Composition;
    using System.Linq;
    using SharedLib;
    using NullView = SharedLib.ViewModels.NullView;
    using SharedLib.ViewModels;

    #endregion

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportScheduleRecipientsViewModel : ItemsListViewModelBaseOfType<ReportEmailRecipientViewModel, NullView>
    {
        [ImportingConstructor]
        public ReportScheduleRecipientsViewModel()
        {
            this.IsTrackingModifications = true;
        }

        #region Overrides

        /// <summary>
        /// New recipients start enabled and are validated at once, so their validation errors exist
        /// before the user edits them.
        /// </summary>
        protected override void OnInitializeNew(ReportEmailRecipientViewModel item)
        {
            item.IsEnabled = true;
            item.Validate();

            base.OnInitializeNew(item);
        }

        [IgnorePropertyModification]
        public override bool HasModifications
        {
            get
            {
                // True when the list changed or any single recipient did.
                return base.HasModifications || 
                       this.Items.Any(a => a.HasModifications);
            }
        }

        protected override void OnResetModifications()
        {
            base.OnResetModifications();
            // ToList takes a snapshot, then each recipient is reset so its own changes no longer
            // count toward HasModifications.
            this.Items.ToList().ForEach(a => a.ResetModifications());
        }

        #endregion
    }
}
