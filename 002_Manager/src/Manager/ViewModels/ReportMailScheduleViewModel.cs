/*
 * Edits one scheduled report mailing: its name, enabled flag, time of day and period flags, plus a
 * recipient list and a report list imported as separate child view models. Validity and
 * modification state combine this object with both children. Any error or collection change in a
 * child raises IsValid here, so a hosting dialog can re-check its commands. FromSource copies
 * another instance and clones each child item so the two never share item objects, while ToSource
 * returns the instance itself.
 */
namespace Manager.ViewModels
{
    #region Using directives

    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.Composition;
    using System.Linq;
    using SharedLib;
    using ServerService.Reporting;
    using SharedLib.ViewModels;
    using NullView = SharedLib.ViewModels.NullView;
    using System;

    #endregion

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportMailScheduleViewModel : TrackModificationsViewModel<NullView>, IPartImportsSatisfiedNotification, ISourceConverter<ReportMailScheduleViewModel>
    {
        private string name;
        private bool isEnabled;
        private TimeSpan time;
        private ReportPeriodTypes period;

        [Import]
        public ReportScheduleRecipientsViewModel Recipients { get; set; }

        [Import]
        public ReportsScheduleTasksViewModel Reports { get; set; }

        [MaxLength(255)]
        [Required]
        public string Name
        {
            get { return name; }
            set { SetPropertyAndValidate(ref name, value); }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { SetProperty(ref isEnabled, value); }
        }

        /// <summary>
        /// Each of the three flag properties maps one bit of Period. For example, with Period set
        /// to Daily|Weekly, setting IsDaily to false leaves only Weekly, and IsWeekly still reads
        /// true.
        /// </summary>
        public bool IsDaily
        {
            get { return Period.HasFlag(ReportPeriodTypes.Daily); }
            set
            {
                if (value)
                    Period |= ReportPeriodTypes.Daily;
                else
                    Period &= ~ReportPeriodTypes.Daily;

                RaisePropertyChanged();
            }
        }

        public bool IsWeekly
        {
            get { return Period.HasFlag(ReportPeriodTypes.Weekly); }
            set
            {
                if (value)
                    Period |= ReportPeriodTypes.Weekly;
                else
                    Period &= ~ReportPeriodTypes.Weekly;

                RaisePropertyChanged();
            }
        }

        public bool IsMonthly
        {
            get { return Period.HasFlag(ReportPeriodTypes.Monthly); }
            set
            {
                if (value)
                    Period |= ReportPeriodTypes.Monthly;
                else
                    Period &= ~ReportPeriodTypes.Monthly;

                RaisePropertyChanged();
            }
        }

        [Required]
        public TimeSpan Time
        {
            get { return time; }
            set { SetPropertyAndValidate(ref time, value); }
        }

        public ReportPeriodTypes Period
        {
            get { return period; }
            set { SetProperty(ref period, value); }
        }

        /// <summary>
        /// A schedule is valid only when its own attributes pass and it has at least one recipient
        /// and at least one report, with each list also valid. An empty list makes it invalid even
        /// when no errors are reported.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return base.IsValid &&
                       Recipients.Items.Count > 0 &&
                       Recipients.IsValid &&
                       Reports.Items.Count > 0 &&
                       Reports.IsValid;
            }
        }

        /// <summary>
        /// Goes through the property setters, so Name and Time are revalidated and change
        /// notifications fire.
        /// </summary>
        public void FromSource(ReportMailScheduleViewModel source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            Name = source.Name;
            IsEnabled = source.IsEnabled;
            Time = source.Time;
            this.Period = source.Period;

            // Items are cloned, so edits made here do not reach the source lists. The clones keep
            // the HasModifications flag of their originals.
            this.Recipients.InitFrom(source.Recipients.Items.Select(a => (ReportEmailRecipientViewModel)a.Clone()).ToList());
            this.Reports.InitFrom(source.Reports.Items.Select(a => (ReportScheduleTaskViewModel)a.Clone()).ToList());
        }

        /// <summary>
        /// Gets the schedule itself: the view model is the source of the scheduled task it stands for.
        /// </summary>
        public ReportMailScheduleViewModel ToSource() => this;

        /// <summary>
        /// Runs after MEF has set Recipients and Reports; during construction they are still null,
        /// so they cannot be subscribed to there.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.Recipients.ErrorsChanged += Recipients_ErrorsChanged;
            this.Reports.ErrorsChanged += Reports_ErrorsChanged;

            // Adding or removing items changes the count checks in IsValid, so collection changes
            // are watched alongside errors.
            this.Recipients.ItemsView.CollectionChanged += Recipients_CollectionChanged;
            this.Reports.ItemsView.CollectionChanged += Reports_CollectionChanged;
        }

        private void Reports_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            RaisePropertyChanged("IsValid");
        }

        private void Recipients_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            RaisePropertyChanged("IsValid");
        }

        private void Reports_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("IsValid");
        }

        private void Recipients_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("IsValid");
        }

        /// <summary>
        /// Resets both child lists too, so the combined HasModifications below stops reporting
        /// earlier child edits.
        /// </summary>
        public override void ResetModifications()
        {
            base.ResetModifications();

            Recipients.ResetModifications();
            Reports.ResetModifications();
        }

        [IgnorePropertyModification]
        public override bool HasModifications
        {
            // True if this object or either child list reports changes. The setter writes only the
            // base field, so the children keep their own state.
            get { return base.HasModifications || Recipients.HasModifications || Reports.HasModifications; }
            set { hasModifications = value; }
        }
    }
}
