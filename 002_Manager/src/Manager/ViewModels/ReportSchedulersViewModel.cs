/*
 * Defines the two item view models used by the schedule lists. One is an e-mail recipient with a
 * required, address-validated value and an enabled flag. The other is a report task identified by
 * a report type and a numeric subtype. Both can be cloned, so a schedule can copy its lists
 * without sharing objects.
 */
namespace Manager.ViewModels
{
    #region Using Directives

    using System.ComponentModel.Composition;
    using System.ComponentModel.DataAnnotations;
    using ServerService.Reporting;
    using SharedLib;
    using SharedLib.ViewModels;
    using NullView = SharedLib.ViewModels.NullView;
    #endregion

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportEmailRecipientViewModel : TrackModificationsViewModel<NullView>, System.ICloneable
    {
        private string emailAddress;
        private bool isEnabled;

        [Required, EmailAddress]
        public string EmailAddress
        {
            get { return emailAddress; }
            set { SetPropertyAndValidate(ref emailAddress, value); }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        /// <summary>
        /// The copy carries the modification flag too, so a cloned recipient that was still unsaved
        /// keeps counting as changed.
        /// </summary>
        public object Clone()
        {
            return new ReportEmailRecipientViewModel
            {
                EmailAddress = EmailAddress,
                IsEnabled = IsEnabled,
                HasModifications = HasModifications
            };
        }
    }

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportScheduleTaskViewModel : TrackModificationsViewModel<NullView>, System.ICloneable
    {
        private ReportTypes type;
        private int subType;

        public ReportTypes Type
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }

        /// <summary>
        /// The meaning of SubType depends on Type: the task list offers the values 1 to 3 or 1 to
        /// 2, depending on the report type.
        /// </summary>
        public int SubType
        {
            get { return subType; }
            set { SetProperty(ref subType, value); }
        }
        
        public object Clone()
        {
            return new ReportScheduleTaskViewModel
            {
                Type = this.Type,
                SubType = this.SubType,
                HasModifications = this.HasModifications
            };
        }
    }
}
