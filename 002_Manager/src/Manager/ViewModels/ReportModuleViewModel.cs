using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Documents;
using Manager.Modules;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;

namespace Manager.ViewModels
{
    /// <summary>
    /// The period a report covers.
    /// </summary>
    public enum ReportRange
    {
        Daily,
        Weekly,
        Monthly,
        Custom,
    }

    /// <summary>
    /// A report that prints.
    /// </summary>
    public interface IReportPrint
    {
        Task<FixedDocument> GetDocumentAsync();
    }

    /// <summary>
    /// A report that exports to a spreadsheet file.
    /// </summary>
    public interface IReportExport
    {
        Task ExportAsync();
    }

    /// <summary>
    /// The reports, the one selected and the range they are generated for.
    /// </summary>
    [Export]
    public class ReportModuleViewModel : ViewAwareViewModel<NullView>
    {
        #region Fields
        private Lazy<IReportModule, IPluginMetaDataView> selectedItem;
        private ReportRange range;
        private DateTime? start;
        private DateTime? end;
        private TimeSpan? businessDayStart;
        private TimeSpan? businessDayEnd;
        private DayOfWeek firstDayOfWeek;
        private IExecutionChangedAwareCommand printCommand;
        private IExecutionChangedAwareCommand exportCommand;
        #endregion

        public event EventHandler<SelectedChangeEventArgs<Lazy<IReportModule, IPluginMetaDataView>>> SelectedChanged;

        #region Properties

        [ImportMany]
        public IEnumerable<Lazy<IReportModule, IPluginMetaDataView>> Items { get; set; }

        /// <summary>
        /// Gets or sets the report shown; it is marked selected, so that it generates again when the range or its filters
        /// change.
        /// </summary>
        public Lazy<IReportModule, IPluginMetaDataView> SelectedItem
        {
            get => selectedItem;
            set
            {
                var previous = selectedItem;
                if (SetProperty(ref selectedItem, value))
                {
                    if (previous != null)
                        previous.Value.IsSelected = false;
                    if (value != null)
                        value.Value.IsSelected = true;

                    SelectedChanged?.Invoke(this, new SelectedChangeEventArgs<Lazy<IReportModule, IPluginMetaDataView>>(value, previous));
                    PrintCommand?.RaiseCanExecuteChanged();
                    ExportCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        public IEnumerable<ReportRange> Ranges => (ReportRange[])Enum.GetValues(typeof(ReportRange));

        public ReportRange Range
        {
            get => range;
            set
            {
                if (SetProperty(ref range, value))
                    UpdateRange();
            }
        }

        public DateTime? Start { get => start; set => SetProperty(ref start, value); }

        /// <summary>
        /// Gets or sets the end of the range; the date chosen for a custom range ends with its day.
        /// </summary>
        public DateTime? End { get => end; set => SetProperty(ref end, Range == ReportRange.Custom ? value?.Date.AddDays(1).AddTicks(-1) : value); }

        public TimeSpan? BusinessDayStart { get => businessDayStart; set => SetProperty(ref businessDayStart, value); }

        public TimeSpan? BusinessDayEnd { get => businessDayEnd; set => SetProperty(ref businessDayEnd, value); }

        public DayOfWeek FirstDayOfWeek { get => firstDayOfWeek; set => SetProperty(ref firstDayOfWeek, value); }

        public IExecutionChangedAwareCommand PrintCommand { get => printCommand; set => SetProperty(ref printCommand, value); }

        public IExecutionChangedAwareCommand ExportCommand { get => exportCommand; set => SetProperty(ref exportCommand, value); }

        #endregion

        #region Functions

        public void SelectFirstOrDefault()
        {
            SelectedItem = Items?.FirstOrDefault();
        }

        /// <summary>
        /// Sets the start and the end of the range from the business day that runs now; a custom range keeps its dates. A
        /// business day that ends at or before the time it starts ends on the next day.
        /// </summary>
        public void UpdateRange()
        {
            if (Range == ReportRange.Custom)
                return;

            var now = DateTime.Now;
            var startTime = BusinessDayStart ?? TimeSpan.Zero;
            var endTime = BusinessDayEnd ?? startTime;
            var overnight = endTime <= startTime;
            var day = overnight && now.TimeOfDay < endTime ? now.Date.AddDays(-1) : now.Date;

            var first = day;
            var days = 1;
            if (Range == ReportRange.Weekly)
            {
                first = day.AddDays(-(((int)day.DayOfWeek - (int)FirstDayOfWeek + 7) % 7));
                days = 7;
            }
            else if (Range == ReportRange.Monthly)
            {
                first = new DateTime(day.Year, day.Month, 1);
                days = DateTime.DaysInMonth(day.Year, day.Month);
            }

            // The end is announced even when it stays: the report generates on it, once the start is set too.
            Start = first + startTime;
            end = first.AddDays(overnight ? days : days - 1) + endTime;
            RaisePropertyChanged(nameof(End));
        }

        #endregion
    }
}
