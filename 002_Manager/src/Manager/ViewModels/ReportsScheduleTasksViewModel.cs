/*
 * Manages a schedule's report tasks, letting the user add one task per report type chosen in
 * CurrentType. The available report types come from the localization service once imports are
 * satisfied. The subtype choices for three report kinds are built lazily from localized strings.
 * The add command is blocked for a type already in the list and is re-evaluated whenever
 * CurrentType changes, and modification tracking covers both the list and each task.
 */
namespace Manager.ViewModels
{
    #region Using Directives

    using System.ComponentModel.Composition;
    using Manager.Services;
    using ServerService.Reporting;
    using System.Linq;
    using System.Collections.Generic;
    using SharedLib;
    using NullView = SharedLib.ViewModels.NullView;
    using SharedLib.ViewModels;

    #endregion

    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReportsScheduleTasksViewModel : ItemsListViewModelBaseOfType<ReportScheduleTaskViewModel, NullView>, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The type the next added task receives; it also decides whether adding is allowed.
        /// </summary>
        private ReportTypes currentType;
        private List<SelectDisplayViewModel<int, string>> financialReportSubTypes;
        private List<SelectDisplayViewModel<int, string>> hostUsageReportSubTypes;
        private List<SelectDisplayViewModel<int, string>> shiftsLogReportSubTypes;

        [ImportingConstructor]
        public ReportsScheduleTasksViewModel()
        {
            this.IsTrackingModifications = true;
        }

        #region Imports
        [Import]
        private LocalizationService LocalizationService { get; set; }
        #endregion

        #region Properties
        public ReportTypes CurrentType
        {
            get { return this.currentType; }
            set { this.SetProperty(ref this.currentType, value); }
        }

        /// <summary>
        /// Built on first read and cached, so LocalizationService must already be imported. Later
        /// reads return the same list with the text localized at first use. The values are 1
        /// simple, 2 grouped by user group and 3 detailed.
        /// </summary>
        public List<SelectDisplayViewModel<int, string>> FinancialReportSubTypes
        {
            get
            {
                if (this.financialReportSubTypes == null)
                {
                    this.financialReportSubTypes = new List<SelectDisplayViewModel<int, string>>();
                    this.financialReportSubTypes.Add(new SelectDisplayViewModel<int, string>(1, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_SIMPLE")));
                    this.financialReportSubTypes.Add(new SelectDisplayViewModel<int, string>(2, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_GROUP_BY_USER_GROUP")));
                    this.financialReportSubTypes.Add(new SelectDisplayViewModel<int, string>(3, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_DETAILED")));
                }
                return this.financialReportSubTypes;
            }
        }

        public List<SelectDisplayViewModel<int, string>> HostUsageReportSubTypes
        {
            get
            {
                if (this.hostUsageReportSubTypes == null)
                {
                    this.hostUsageReportSubTypes = new List<SelectDisplayViewModel<int, string>>();
                    this.hostUsageReportSubTypes.Add(new SelectDisplayViewModel<int, string>(1, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_SIMPLE")));
                    this.hostUsageReportSubTypes.Add(new SelectDisplayViewModel<int, string>(2, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_GROUP_BY_USER_GROUP")));
                    this.hostUsageReportSubTypes.Add(new SelectDisplayViewModel<int, string>(3, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_DETAILED")));
                }
                return this.hostUsageReportSubTypes;
            }
        }

        /// <summary>
        /// This list has only two entries, so value 2 means detailed here. In the financial and
        /// host-usage lists, 2 groups by user group.
        /// </summary>
        public List<SelectDisplayViewModel<int, string>> ShiftsLogReportSubTypes
        {
            get
            {
                if (this.shiftsLogReportSubTypes == null)
                {
                    this.shiftsLogReportSubTypes = new List<SelectDisplayViewModel<int, string>>();
                    this.shiftsLogReportSubTypes.Add(new SelectDisplayViewModel<int, string>(1, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_SIMPLE")));
                    this.shiftsLogReportSubTypes.Add(new SelectDisplayViewModel<int, string>(2, this.LocalizationService.Loc("REPORTS_REPORT_TYPE_DETAILED")));
                }
                return this.shiftsLogReportSubTypes;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Blocks adding when a task of the current type already exists. For example, with a
        /// financial task present and CurrentType set to financial, Add stays disabled until
        /// another type is chosen.
        /// </summary>
        protected override bool OnCanAddCommand(object parameter)
        {
            if (this.Items.Where(item => item.Type == this.currentType).Any())
                return false;

            return base.OnCanAddCommand(parameter);
        }

        protected override void OnInitializeNew(ReportScheduleTaskViewModel item)
        {
            item.Type = this.CurrentType;
            // 1 is the first entry in every subtype list, so a new task starts on a subtype that
            // every list offers.
            item.SubType = 1;

            base.OnInitializeNew(item);
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            // OnCanAddCommand depends on currentType, so the command is told to requery when that
            // property changes. The null check covers changes made before the command exists.
            if(args.PropertyName == "CurrentType")
                AddCommand?.RaiseCanExecuteChanged();
        }

        [IgnorePropertyModification]
        public override bool HasModifications
        {
            get
            {
                // True if the list itself or any task changed.
                return base.HasModifications || 
                       this.Items.Any(a => a.HasModifications);
            }
        }

        protected override void OnResetModifications()
        {
            base.OnResetModifications();
            // Resets a snapshot of the items so that each task's own flag is cleared as well.
            this.Items.ToList().ForEach(a => a.ResetModifications());
        }

        #endregion

        #region Interface implementations
        public void OnImportsSatisfied()
        {
            // Item types are keyed by the enum value boxed as System.Enum and sorted by that
            // value; ToDictionary throws if two entries share a value. The starting type is then
            // set through the CurrentType setter.
            this.ItemTypes = LocalizationService.ReportTypes.OrderBy(t => t.Value).ToDictionary(e => (System.Enum)e.Value, y => y.DisplayValue);
            this.CurrentType = ReportTypes.FinancialReport;
        }
        #endregion
    }
}
