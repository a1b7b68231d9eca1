/*
 * A WPF control that shows a week as a grid of time slots, one row per day and 24 × (60 /
 * MinutesPerHour) slot columns, and lets the user mark slots by clicking and dragging. Loading, or
 * a change of MinutesPerHour or FirstDayOfWeek, rebuilds the whole Items collection in OnPopulate
 * and then reapplies SelectedRanges and DisallowedRanges through Set. The mouse handlers flip
 * RangeItem.IsChecked. Each real flip rebuilds SelectedRanges from every WeekDayItem.GetResults
 * and then raises RangeChange. Items is the ItemsSource of the template's ItemsControl, and each
 * item carries the grid row, column and spans that OnPopulate computed for it.
 */
using CoreLib;
using Manager.Properties;
using SharedLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace Manager.Controls
{
    /// <summary>
    /// Only PART_ItemsControl is looked up by name; the Grid is taken from that ItemsControl's
    /// items host in OnPopulate.
    /// </summary>
    [TemplatePart(Name = "PART_Panel", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_ItemsControl", Type = typeof(ItemsControl))]
    public class DayTimeRange : Control
    {
        #region Fields
        /// <summary>
        /// Backing store for Items, created on first use and never replaced, so the ItemsSource
        /// binding made in OnApplyTemplate stays valid when OnPopulate clears and refills it.
        /// </summary>
        private ObservableCollection<DayTimeRangeElementBase> items;
        /// <summary>
        /// Cached after the first successful lookup in OnPopulate; its row and column definitions
        /// are rebuilt on every populate.
        /// </summary>
        private Grid PART_Panel;
        /// <summary>
        /// Stays null until OnApplyTemplate, and OnPopulate does nothing while it is null.
        /// </summary>
        private ItemsControl PART_ItemsControl;
        #endregion

        #region Dependency properties
        /// <summary>
        /// The validate callback limits values to 1–60, so SetValue with 0, 61 or a non-int throws
        /// instead of reaching the division in OnPopulate.
        /// </summary>
        public static readonly DependencyProperty MinutesPerHourProperty =
            DependencyProperty.Register("MinutesPerHour", typeof(int), typeof(DayTimeRange),
                new FrameworkPropertyMetadata(60,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnMinutesPerHourChanged),
                IsValidMinutesPerHour);

        public static readonly DependencyProperty HasTimeRangeProperty =
          DependencyProperty.Register("HasTimeRange", typeof(bool), typeof(DayTimeRange),
              new FrameworkPropertyMetadata(false,
                  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                  OnHasTimeRangeChanged));

        public static readonly DependencyProperty HasDateRangeProperty =
          DependencyProperty.Register("HasDateRange", typeof(bool), typeof(DayTimeRange),
              new FrameworkPropertyMetadata(false,
                  FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                  OnHasDateRangeChanged));

        public static readonly DependencyProperty ToggleTimeRangeProperty =
           DependencyProperty.Register("ToggleTimeRange", typeof(bool), typeof(DayTimeRange),
               new FrameworkPropertyMetadata(true,
                   FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ShowDateRangeProperty =
           DependencyProperty.Register("ShowDateRange", typeof(bool), typeof(DayTimeRange),
               new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty DateRangeHeaderProperty =
          DependencyProperty.Register("DateRangeHeader", typeof(string), typeof(DayTimeRange),
              new FrameworkPropertyMetadata("Date Range"));

        public static readonly DependencyProperty TimeRangeHeaderProperty =
          DependencyProperty.Register("TimeRangeHeader", typeof(string), typeof(DayTimeRange),
              new FrameworkPropertyMetadata("Time Range"));

        /// <summary>
        /// DateTime.Now is read once, when the property is registered, so every instance starts
        /// with that same moment until the value is set.
        /// </summary>
        public static readonly DependencyProperty SelectedStartDateProperty =
            DependencyProperty.Register("SelectedStartDate", typeof(DateTime?), typeof(DayTimeRange),
                new FrameworkPropertyMetadata(DateTime.Now,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedEndDateProperty =
            DependencyProperty.Register("SelectedEndDate", typeof(DateTime?), typeof(DayTimeRange),
                new FrameworkPropertyMetadata(DateTime.Now,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The default list is one instance shared by all controls; the shown code reads it but
        /// never adds to it.
        /// </summary>
        public static readonly DependencyProperty SelectedRangesProperty =
            DependencyProperty.Register("SelectedRanges", typeof(IEnumerable<DayRange>), typeof(DayTimeRange),
                new FrameworkPropertyMetadata(
                    new List<DayRange>(), OnSelectedRangesChanged));

        /// <summary>
        /// Disallowed slots end up both checked and disallowed, so they are shown as marked but are
        /// skipped by GetResults and ignored by the mouse handlers.
        /// </summary>
        public static readonly DependencyProperty DisallowedRangesProperty =
          DependencyProperty.Register("DisallowedRanges", typeof(IEnumerable<DayRange>), typeof(DayTimeRange),
              new FrameworkPropertyMetadata(
                  new List<DayRange>(), OnDisallowedRangesChanged));

        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable", typeof(bool), typeof(DayTimeRange),
                new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty MarkColorProperty =
            DependencyProperty.Register("MarkColor", typeof(Brush), typeof(DayTimeRange),
                new PropertyMetadata(Brushes.Gray));

        public static readonly DependencyProperty FirstDayOfWeekProperty =
            DependencyProperty.Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(DayTimeRange),
                new PropertyMetadata(DayOfWeek.Monday, OnFirstDayOfWeekChanged));
        #endregion

        #region ctor & static ctor
        public DayTimeRange()
        {
            // Populating waits for Loaded because OnPopulate needs the template part and the
            // ItemsControl's items host to exist.
            Loaded += OnLoaded;
        }

        static DayTimeRange()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DayTimeRange),
                new FrameworkPropertyMetadata(typeof(DayTimeRange)));
        }
        #endregion

        #region Public: Properties
        [Description("Gets or sets if time range is editable")]
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        [Range(1, 60)]
        [Description("Gets or sets minutes per hour")]
        public int MinutesPerHour
        {
            get { return (int)GetValue(MinutesPerHourProperty); }
            set { SetValue(MinutesPerHourProperty, value); }
        }

        [Description("Gets or sets if time range is present")]
        public bool HasTimeRange
        {
            get { return (bool)GetValue(HasTimeRangeProperty); }
            set { SetValue(HasTimeRangeProperty, value); }
        }

        [Description("Gets or sets if time range can be toggled")]
        public bool ToggleTimeRange
        {
            get { return (bool)GetValue(ToggleTimeRangeProperty); }
            set { SetValue(ToggleTimeRangeProperty, value); }
        }

        [Description("Gets or sets if date range is present")]
        public bool HasDateRange
        {
            get { return (bool)GetValue(HasDateRangeProperty); }
            set { SetValue(HasDateRangeProperty, value); }
        }

        [Description("Gets or sets if date range is shown")]
        public bool ShowDateRange
        {
            get { return (bool)GetValue(ShowDateRangeProperty); }
            set { SetValue(ShowDateRangeProperty, value); }
        }

        [Description("Gets or sets date range header text")]
        public string DateRangeHeader
        {
            get { return (string)GetValue(DateRangeHeaderProperty); }
            set { SetValue(DateRangeHeaderProperty, value); }
        }

        [Description("Gets or sets time range header text")]
        public string TimeRangeHeader
        {
            get { return (string)GetValue(TimeRangeHeaderProperty); }
            set { SetValue(TimeRangeHeaderProperty, value); }
        }

        [Description("Gets or sets selected start date")]
        public DateTime? SelectedStartDate
        {
            get { return (DateTime?)GetValue(SelectedStartDateProperty); }
            set { SetValue(SelectedStartDateProperty, value); }
        }

        [Description("Gets or sets selected end date")]
        public DateTime? SelectedEndDate
        {
            get { return (DateTime?)GetValue(SelectedEndDateProperty); }
            set { SetValue(SelectedEndDateProperty, value); }
        }

        [Description("Gets or sets selected ranges")]
        public IEnumerable<DayRange> SelectedRanges
        {
            get { return (IEnumerable<DayRange>)GetValue(SelectedRangesProperty); }
            set { SetValue(SelectedRangesProperty, value); }
        }

        [Description("Gets or sets disallowed ranges")]
        public IEnumerable<DayRange> DisallowedRanges
        {
            get { return (IEnumerable<DayRange>)GetValue(DisallowedRangesProperty); }
            set { SetValue(DisallowedRangesProperty, value); }
        }

        [Description("Gets or sets mark color")]
        public Brush MarkColor
        {
            get { return (Brush)GetValue(MarkColorProperty); }
            set { SetValue(MarkColorProperty, value); }
        }

        [Description("Gets or sets first day of week")]
        public DayOfWeek FirstDayOfWeek
        {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }

        #endregion

        #region Public: Events
        /// <summary>
        /// Raised after SelectedRanges has already been replaced, so handlers read the new
        /// selection; Day is the weekday of the slot that changed.
        /// </summary>
        public event EventHandler<RangeChangeEventArgs> RangeChange;
        #endregion

        #region Private: Properties
        /// <summary>
        /// Drag state: mouse down sets Add or Remove from the clicked slot's new state, mouse move
        /// applies it to each slot passed over, and mouse up resets it to None.
        /// </summary>
        private MarkMode Mode { get; set; }

        /// <summary>
        /// Holds day-hour headers, weekday row headers and slot items together; WeekDayItem.Ranges
        /// refers to the same RangeItem instances, so a checked state changed here is what
        /// GetResults reads.
        /// </summary>
        private ObservableCollection<DayTimeRangeElementBase> Items
        {
            get
            {
                if (items == null)
                {
                    items = new ObservableCollection<DayTimeRangeElementBase>();
                }

                return items;
            }
        }

        /// <summary>
        /// One-shot flag set by OnUpdateRangesProperty just before it writes SelectedRanges; the
        /// change callback clears it and returns, so the control does not reapply its own output to
        /// the grid.
        /// </summary>
        private bool SuppressChange { get; set; }
        #endregion

        #region Override's
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without an ItemsControl named PART_ItemsControl makes the control throw
            // here.
            PART_ItemsControl = GetTemplateChild("PART_ItemsControl") as ItemsControl;

            if (PART_ItemsControl == null)
            {
                throw new ArgumentNullException("PART_ItemsControl");
            }

            // ItemsSource points at the ObservableCollection itself, so the Clear and Add calls in
            // OnPopulate appear without rebinding.
            PART_ItemsControl.SetBinding(
                ItemsControl.ItemsSourceProperty, new Binding() { Source = Items });
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            // Dragging only paints while the left button is held; plain hovering changes nothing.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // Finds the slot whose generated container reports IsMouseOver; SingleOrDefault
            // expects at most one such slot.
            var mouseOverItem =
                Items.OfType<RangeItem>()
                .Where(item => (bool)PART_ItemsControl.ItemContainerGenerator.ContainerFromItem(item).GetValue(IsMouseOverProperty))
                .SingleOrDefault();

            if (mouseOverItem != null && !mouseOverItem.IsDisallowed)
            {
                mouseOverItem.Color = MarkColor;
                var oldValue = mouseOverItem.IsChecked;
                // Applies the drag mode: Add checks the slot and anything else unchecks it. With
                // Mode None the slot is unchecked and the mode then becomes Remove.
                mouseOverItem.IsChecked = Mode == MarkMode.Add;
                Mode = mouseOverItem.IsChecked ? MarkMode.Add : MarkMode.Remove;

                // Only a real state change rebuilds SelectedRanges and raises RangeChange, so
                // passing over slots already in the target state costs nothing.
                if (oldValue != mouseOverItem.IsChecked)
                {
                    var weekday =
                        Items.OfType<WeekDayItem>()
                             .Single(x => x.Ranges.Contains(mouseOverItem));

                    RaiseEvent(new RangeChangeEventArgs(weekday.Day));
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // Same lookup as in the move handler, but it runs on any left click and starts a drag.
            var mouseOverItem =
                Items.OfType<RangeItem>()
                .Where(item => (bool)PART_ItemsControl.ItemContainerGenerator.ContainerFromItem(item).GetValue(IsMouseOverProperty))
                .SingleOrDefault();

            if (mouseOverItem != null && !mouseOverItem.IsDisallowed)
            {
                mouseOverItem.Color = MarkColor;
                var oldValue = mouseOverItem.IsChecked;
                // Clicking toggles the slot, and its new state sets the mode for the rest of the
                // drag: clicking an unchecked slot paints checks, clicking a checked one erases
                // them.
                mouseOverItem.IsChecked = !mouseOverItem.IsChecked;
                Mode = mouseOverItem.IsChecked ? MarkMode.Add : MarkMode.Remove;

                if (oldValue != mouseOverItem.IsChecked)
                {
                    var weekday =
                         Items.OfType<WeekDayItem>()
                              .Single(x => x.Ranges.Contains(mouseOverItem));

                    RaiseEvent(new RangeChangeEventArgs(weekday.Day));
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            // Ends the drag so later mouse moves with the button held do not continue the previous
            // mode.
            Mode = MarkMode.None;
        }
        #endregion

        #region Event handler's
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Populate must come first: it recreates every slot unchecked, and OnUpdateRanges then
            // marks them from the properties. A Set call made before this point finds no
            // WeekDayItem and does nothing.
            OnPopulate();

            OnUpdateRanges();
        }

        private static void OnMinutesPerHourChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as DayTimeRange;

            if (control != null)
            {
                // Changing the slot size recreates all items and loses their checked state, so the
                // ranges are reapplied right after.
                control.OnPopulate();
                control.OnUpdateRanges();
            }
        }

        private static void OnFirstDayOfWeekChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as DayTimeRange;

            if (control != null)
            {
                control.OnPopulate();
                control.OnUpdateRanges();
            }
        }

        private static void OnHasDateRangeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnHasTimeRangeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnSelectedRangesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as DayTimeRange;

            // The flag is consumed here, so only the one write from OnUpdateRangesProperty is
            // skipped; later outside assignments are applied again.
            if (control.SuppressChange)
            {
                control.SuppressChange = false;
                return;
            }

            // Old ranges are unchecked first and new ones checked second, so a slot covered by
            // both ends up checked. The disallowed flag is left untouched because isDisallowed is
            // not passed.
            if (e.OldValue is IEnumerable<DayRange> oldRanges)
            {
                foreach (var range in oldRanges)
                {
                    foreach (var timeRange in range.Ranges)
                    {
                        control.Set(range.Day, timeRange.StartSecond, timeRange.EndSecond, timeRange.Color, isChecked: false);
                    }
                }
            }

            if (e.NewValue is IEnumerable<DayRange> newRanges)
            {
                foreach (var range in newRanges)
                {
                    foreach (var timeRange in range.Ranges)
                    {
                        control.Set(range.Day, timeRange.StartSecond, timeRange.EndSecond, timeRange.Color, isChecked: true);
                    }
                }
            }
        }

        private static void OnDisallowedRangesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as DayTimeRange;

            // Clearing an old disallowed range also unchecks its slots, including any the user or
            // SelectedRanges had checked there.
            if (e.OldValue is IEnumerable<DayRange> oldRanges)
            {
                foreach (var range in oldRanges)
                {
                    foreach (var timeRange in range.Ranges)
                    {
                        control.Set(range.Day, timeRange.StartSecond, timeRange.EndSecond, timeRange.Color, isChecked: false, isDisallowed: false);
                    }
                }
            }

            if (e.NewValue is IEnumerable<DayRange> newRanges)
            {
                foreach (var range in newRanges)
                {
                    foreach (var timeRange in range.Ranges)
                    {
                        control.Set(range.Day, timeRange.StartSecond, timeRange.EndSecond, timeRange.Color, isChecked: true, isDisallowed: true);
                    }
                }
            }
        }
        #endregion

        #region Private: Methods
        /// <summary>
        /// Maps each weekday row to its merged runs of checked, allowed slots; ToDictionary would
        /// throw if two rows had the same Day.
        /// </summary>
        private IDictionary<DayOfWeek, IEnumerable<TimeRange>> Get()
        {
            return Items.OfType<WeekDayItem>().ToDictionary(
                weekDay => weekDay.Day,
                weekDay => weekDay.GetResults());
        }

        /// <summary>
        /// Null flags leave that flag as it is, but Color is always replaced with the range's color
        /// on every matched slot.
        /// </summary>
        private void Set(DayOfWeek day, int start, int end, Brush color, bool? isChecked = null, bool? isDisallowed = null)
        {
            // With no matching row, for example before OnPopulate has run, the call has no effect.
            var weekDay = Items.OfType<WeekDayItem>().Where(x => x.Day == day).SingleOrDefault();

            if (weekDay != null)
            {
                // IsOverlaps matches only slots lying wholly inside start–end. At 60 minutes per
                // hour, 3600–10800 matches the slots 3600–7200 and 7200–10800, while 1800–5400
                // matches none.
                weekDay.Ranges.Where(x => x.IsOverlaps(start, end)).ToList().ForEach(x =>
                {
                    if (isChecked.HasValue)
                    {
                        x.IsChecked = isChecked.GetValueOrDefault();
                    }

                    if (isDisallowed.HasValue)
                    {
                        x.IsDisallowed = isDisallowed.GetValueOrDefault();
                    }

                    x.Color = color;
                });
            }
        }

        private void OnPopulate()
        {
            // Without the template part there is nothing to bind or lay out yet; OnLoaded calls
            // this again later.
            if (PART_ItemsControl == null)
            {
                return;
            }

            // http://windowsclient.net/blogs/faster/archive/2006/06/30/576.aspx
            if (PART_Panel == null)
            {
                // Reads the ItemsControl's non-public ItemsHost property through reflection to get
                // the panel that hosts the generated containers; the cast throws if that panel is
                // not a Grid.
                PART_Panel = (Grid)typeof(ItemsControl).InvokeMember(
                       "ItemsHost",
                        BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty,
                        null,
                        PART_ItemsControl,
                        null);
            }

            // The host panel can still be missing if the items presenter has not been generated
            // yet.
            if (PART_Panel == null)
            {
                return;
            }

            // time
            var HOURS_COUNT = 24;
            var MINUTES_PER_HOUR = 60;

            // desired time interval in minutes
            var minutesPerHour = MinutesPerHour;

            // hours count
            var hoursMeasures = MINUTES_PER_HOUR / minutesPerHour;

            // hours collumn count
            var hoursCollumnCount = hoursMeasures * HOURS_COUNT;

            // Everything is rebuilt from scratch, so every slot comes back unchecked and not
            // disallowed.
            Items.Clear();

            PART_Panel.RowDefinitions.Clear();
            PART_Panel.ColumnDefinitions.Clear();

            // add week's column width definition
            PART_Panel.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Auto
            });

            // add header hours row height definition
            PART_Panel.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto
            });

            // add hours collumns width's
            for (var i = 0; i < hoursCollumnCount; i++)
            {
                PART_Panel.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // add week's rows height's
            for (var i = 0; i <= 7; i++)
            {
                // Auto-height rows below the header row; weekday rows start at index 1.
                PART_Panel.RowDefinitions.Add(new RowDefinition
                {
                    Height = GridLength.Auto
                });
            }

            // populate header hours
            for (var i = 0; i < HOURS_COUNT; i++)
            {
                // Each hour header spans the slot columns of one hour. With MinutesPerHour 15 the
                // per-hour count is 4, so hour 2 starts at column 9 and spans 4.
                var column = (i * hoursMeasures) + 1;   // + 1 because of week day column

                var hoursItem = new DayHeaderItem()
                {
                    Header = i.ToString(),
                    GridColumn = column,
                    GridColumnSpan = hoursMeasures,
                    GridRowSpan = 1
                };

                Items.Add(hoursItem);
            }

            var ROW_INDEX = 1; // +1 because of header

            // Weekday rows follow the order that OrdererdBy gives for FirstDayOfWeek, taking rows
            // 1, 2, 3 and so on.
            FirstDayOfWeek.OrdererdBy().ToList().ForEach(day =>
            {
                var row = ROW_INDEX++;
                var dayHeader = day.ToString();

                try
                {
                    var localiziationKey = day.LocaliziationKey();
                    // If the resource lookup throws, the header keeps the enum name set just
                    // above.
                    dayHeader = Strings.ResourceManager.GetString(localiziationKey, System.Globalization.CultureInfo.CurrentCulture);
                }
                catch { }

                // add week header item
                var weekHeader = new WeekDayItem()
                {
                    Day = day,
                    Header = dayHeader,
                    GridRow = row,
                    GridRowSpan = 1,
                    GridColumnSpan = 1
                };

                Items.Add(weekHeader);

                // fill time range row's
                for (var i = 0; i < hoursCollumnCount; i++)
                {
                    var column = i + 1;     // +1 week day column

                    // The hour is multiplied out before dividing. With a count of 4 per hour,
                    // column i = 5 covers 18000/4 = 4500 to 5400 seconds, which is 01:15 to 01:30.
                    var startSecond = i * MINUTES_PER_HOUR * 60 / hoursMeasures;
                    var endSecond = (i + 1) * MINUTES_PER_HOUR * 60 / hoursMeasures;

                    var item = new RangeItem
                    {
                        GridRow = row,
                        GridColumn = column,
                        Day = day,
                        GridColumnSpan = 1,
                        GridRowSpan = 1,
                        StartSecond = startSecond,
                        EndSecond = endSecond
                    };

                    Items.Add(item);
                    // The same instance goes into both collections, so a mouse change on the grid
                    // item is seen by this row's GetResults.
                    weekHeader.Ranges.Add(item);
                }
            });
        }

        /// <summary>
        /// Updates ranges from selected ranges &amp; disallowed ranges
        /// </summary>
        private void OnUpdateRanges()
        {
            // Selected ranges are applied before disallowed ones, so where both cover a slot it
            // ends up disallowed.
            if (SelectedRanges != null)
            {
                foreach (var range in SelectedRanges)
                {
                    foreach (var timeRange in range.Ranges)
                    {
                        Set(range.Day, timeRange.StartSecond, timeRange.EndSecond, timeRange.Color, isChecked: true);
                    }
                }
            }

            if (DisallowedRanges != null)
            {
                foreach (var range in DisallowedRanges)
                {
                    foreach (var timeRange in range.Ranges)
                    {
                        Set(range.Day, timeRange.StartSecond, timeRange.EndSecond, timeRange.Color, isChecked: true, isDisallowed: true);
                    }
                }
            }
        }

        /// <summary>
        /// Updates <see cref="SelectedRanges"/> property
        /// </summary>
        private void OnUpdateRangesProperty()
        {
            // A new list is built every time, so SetValue always sees a different reference and
            // the change callback fires.
            var selectedRanges = Get().Select(x => new DayRange(x.Key, x.Value)).ToList();
            // Must be set before SetValue, because the callback runs synchronously inside it and
            // checks this flag.
            SuppressChange = true;
            SetValue(SelectedRangesProperty, selectedRanges);
        }

        private void RaiseEvent(RangeChangeEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentException("args");
            }

            // SelectedRanges is refreshed before the event fires, so handlers and bindings agree
            // on the selection.
            OnUpdateRangesProperty();

            RangeChange?.Invoke(this, args);
        }
        #endregion

        #region Validation
        private static bool IsValidMinutesPerHour(object value)
        {
            if (value is int number)
            {
                // Accepts only whole numbers from 1 to 60; any other type fails as well.
                return number > 0 && number <= 60;
            }

            return false;
        }
        #endregion
    }


    #region Internal classes
    /// <summary>
    /// Holds the grid coordinates that OnPopulate assigns to each displayed item; both spans start
    /// at 1.
    /// </summary>
    internal abstract class DayTimeRangeElementBase : PropertyChangedBase
    {
        private string header;
        private int row;
        private int column;
        private int rowSpan = 1;
        private int columnSpan = 1;

        #region Public: Properties
        public virtual string Header
        {
            get { return header; }
            set { SetProperty(ref header, value, "Header"); }
        }

        public int GridRow
        {
            get { return row; }
            set { SetProperty(ref row, value, "GridRow"); }
        }

        public int GridColumn
        {
            get { return column; }
            set { SetProperty(ref column, value, "GridColumn"); }
        }

        public int GridRowSpan
        {
            get { return rowSpan; }
            set { SetProperty(ref rowSpan, value, "GridRowSpan"); }
        }

        public int GridColumnSpan
        {
            get { return columnSpan; }
            set { SetProperty(ref columnSpan, value, "GridColumnSpan"); }
        }
        #endregion
    }

    internal class DayHeaderItem : DayTimeRangeElementBase
    {

    }

    /// <summary>
    /// Row header of one weekday; its grid column stays at the default of 0, the column added first
    /// in OnPopulate.
    /// </summary>
    internal class WeekDayItem : DayTimeRangeElementBase
    {
        private HashSet<RangeItem> ranges;

        #region Public: Properties
        public DayOfWeek Day { get; set; }

        /// <summary>
        /// Created on first use; as a set it has no order, so GetResults sorts by StartSecond.
        /// </summary>
        public HashSet<RangeItem> Ranges
        {
            get
            {
                if (ranges == null)
                {
                    ranges = new HashSet<RangeItem>();
                }

                return ranges;
            }
        }
        #endregion

        #region Public: Methods      
        /// <summary>
        /// Merges adjacent checked, allowed slots into continuous runs. Checked slots 0–900,
        /// 900–1800 and 2700–3600 give the runs 0–1800 and 2700–3600. A disallowed slot breaks a
        /// run because it is filtered out before chaining.
        /// </summary>
        public IEnumerable<TimeRange> GetResults()
        {
            var output = new List<TimeRange>();

            var checkedItems = Ranges.Where(x => x.IsChecked && !x.IsDisallowed)
                    .OrderBy(x => x.StartSecond).ToList();

            var start = 0;

            // The Where is lazy and captures start, so after a run ends at `end` the slots already
            // merged into it (StartSecond below end) are skipped. In the example, 900–1800 is
            // skipped once start becomes 1800.
            foreach (var item in checkedItems.Where(x => x.StartSecond >= start))
            {
                start = item.StartSecond;

                var end = item.EndSecond;

                // connect ranges
                var nextStart = item.EndSecond;
                RangeItem nextItem = null;

                // Chains slots whose start equals the current end until there is a gap, extending
                // end each time.
                while ((nextItem = checkedItems.Where(x => x.StartSecond == nextStart).FirstOrDefault()) != null)
                {
                    nextStart = nextItem.EndSecond;
                    end = nextItem.EndSecond;
                }

                output.Add(new TimeRange(start, end));

                start = end;
            }

            return output;
        }
        #endregion
    }

    /// <summary>
    /// One selectable time slot of one weekday, covering StartSecond up to EndSecond within the
    /// day.
    /// </summary>
    internal class RangeItem : DayTimeRangeElementBase
    {
        private Brush color = Brushes.Gray;
        private bool isChecked;
        private bool isDisallowed;

        #region Public: Properties
        public Brush Color
        {
            get => color;
            set => SetProperty(ref color, value, "Color");
        }

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value, "IsChecked");
        }

        public bool IsDisallowed
        {
            get => isDisallowed;
            set => SetProperty(ref isDisallowed, value, "IsDisallowed");
        }

        public TimeSpan Span { get; set; }

        public DayOfWeek Day { get; set; }

        public int StartSecond { get; set; }

        public int EndSecond { get; set; }
        #endregion

        #region Override: Properties
        public override string Header
        {
            get
            {
                var startTime = TimeSpan.FromSeconds(StartSecond);
                // One minute is taken off the end so the label is inclusive: the slot 0–3600 shows
                // "00:00-00:59" and the last hourly slot shows "23:00-23:59".
                var endTime = TimeSpan.FromSeconds(EndSecond - 60);
                return $"{Day} {startTime.ToString(@"hh\:mm")}-{endTime.ToString(@"hh\:mm")}";
            }
            // The stored value is kept in the base class, but this getter always builds the label
            // from the day and seconds.
            set => base.Header = value;
        }
        #endregion

        #region Public: Methods
        public bool IsOverlaps(int start, int end)
        {
            // This is containment, not partial overlap: the slot must start at or after start and
            // end at or before end.
            return StartSecond >= start && EndSecond <= end;
        }
        #endregion
    }

    /// <summary>
    /// None means no drag is in progress; Add and Remove are set by a mouse down and read while
    /// dragging.
    /// </summary>
    internal enum MarkMode
    {
        None,
        Add,
        Remove
    }
    #endregion

    #region Public classes
    public class RangeChangeEventArgs : EventArgs
    {
        public RangeChangeEventArgs(DayOfWeek day)
        {
            Day = day;
        }

        /// <summary>
        /// Leaves Day at default(DayOfWeek), which is Sunday.
        /// </summary>
        public RangeChangeEventArgs()
        {
        }

        public DayOfWeek Day { get; private set; }
    }

    public class DayRange
    {
        /// <summary>
        /// Throws on null ranges, so consumers can enumerate Ranges without checking for null.
        /// </summary>
        public DayRange(DayOfWeek day, IEnumerable<TimeRange> ranges)
        {
            if (ranges == null)
            {
                throw new ArgumentNullException("ranges");
            }

            // Keeps the reference passed in, so the caller's sequence is what the control
            // enumerates later.
            Ranges = ranges;
            Day = day;
        }

        public DayOfWeek Day { get; protected set; }

        public IEnumerable<TimeRange> Ranges { get; protected set; }
    }
    #endregion
}
