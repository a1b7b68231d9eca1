/*
 * Builds an application-usage report: it fetches apps ranked by usage for a date window, turns
 * each app and its executables into ranked view models with time totals and percentages, and
 * publishes them through Stats. OnGenerateAsync is the producer, and OnFilterPropertyIgnored and
 * ExportAsync both work on the list it leaves in Stats. Changing the IsDetailed filter only
 * restamps the existing rows and does not query the service again. ExportAsync writes one
 * spreadsheet row per top-level app, with columns taken from the ExportMap attributes on
 * AppStatViewModelBase.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CoreLib;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Welvinex.DAL.Entities;
using IntegrationLib;
using Manager.Services;
using Manager.ViewModels;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;

namespace Manager.Modules
{
    /// <summary>
    ///     Module for report apps module
    /// </summary>
    [Export(typeof(IReportModule))]
    [PluginMetadata("APPS", "1", "MODULE_REPORTS_APP_DESCRIPTION", IconResource = "appbar_app")]
    public class AppsReportModule : ReportModuleBase, IReportExport
    {
        private string title;
        /// <summary>
        /// The service is asked for 10 apps unless MaxRecords is set to another value.
        /// </summary>
        private int maxRecords = 10;
        private FilterResultDirection direction;
        private IEnumerable<AppStatViewModelBase> stats;
        private bool isDetailed;

        protected override async Task OnGenerateAsync(WelvinexService service, ReportRange range, DateTime? start, DateTime? end, CancellationToken ct)
        {
            // Clears the previous result first, so the view shows no stale rows while the query
            // runs or if it fails.
            Stats = null;

            // Open ends of the range become the widest possible dates, so a missing start or end
            // does not filter anything out.
            var left = start ?? DateTime.MinValue;
            var right = end ?? DateTime.MaxValue;

            // Filter values are copied into locals before the await, so the query and the sorting
            // below use one consistent snapshot.
            var title = Title;
            var direction = this.direction;
            var maxRecords = MaxRecords;
            var apps = await service.AppGetByUsageAsync(left, right, maxRecords, direction, title);

            ct.ThrowIfCancellationRequested();

            List<AppStatViewModelBase> result = new List<AppStatViewModelBase>();
            
            // The grand total of seconds across every returned app is the denominator for each
            // app's Percentage; for example, 50 s of 200 s gives 25.
            var total = apps.Sum(x => x.AppStats.Sum(s => s.Span));
            
            foreach (var app in apps)
            {
                // The app's own seconds are also the denominator for its executables' percentages
                // below.
                var APP_TOTAL_SPAN = TimeSpan.FromSeconds(app.AppStats.Sum(x => x.Span));

                var vm = new AppStatViewModelBase
                {
                    Title = app.Title,
                    DisplayName = app.Title,
                    LastExecution = app.AppStats.Select(x => (DateTime?)x.StartTime).OrderByDescending(t => t).FirstOrDefault(),
                    TotalSpan = APP_TOTAL_SPAN,
                    TotalExecutions = app.AppStats.Count
                };

                // Guards against dividing by zero when every span is 0; Percentage then keeps its
                // default.
                if (total > 0)
                {
                    vm.Percentage = vm.TotalSpan.TotalSeconds / total * 100;
                }

                // This Select is lazy and only runs when ToList materialises it below.
                var exes = app.AppExes.Select(appExe =>
                {
                    var span = TimeSpan.FromSeconds(appExe.AppStats.Sum(x => x.Span));

                    var valueExe = new AppStatAppExeViewModel
                    {
                        Title = appExe.Caption,
                        DisplayName = appExe.Caption,
                        LastExecution = appExe.AppStats.Select(x => (DateTime?)x.StartTime).OrderByDescending(t => t).FirstOrDefault(),
                        TotalSpan = span,
                        TotalExecutions = appExe.AppStats.Count,
                    };

                    if (APP_TOTAL_SPAN.TotalSeconds > 0)
                    {
                        valueExe.Percentage = span.TotalSeconds / APP_TOTAL_SPAN.TotalSeconds * 100;
                    }

                    return valueExe;
                });

                // When direction is Asc, rows are sorted by descending span, and otherwise by
                // ascending span. Ties are broken by execution count in the same order.
                var items = (direction == FilterResultDirection.Asc
                        ? exes.OrderByDescending(x => x.TotalSpan).ThenByDescending(x => x.TotalExecutions)
                        : exes.OrderBy(x => x.TotalSpan).ThenBy(x => x.TotalExecutions)).ToList();

                vm.Items = items;
                
                result.Add(vm);
            }
            
            
            // App rows use the same direction-dependent ordering as their executables.
            var source = direction == FilterResultDirection.Asc
                        ? result.OrderByDescending(x => x.TotalSpan).ThenByDescending(x => x.TotalExecutions)
                        : result.OrderBy(x => x.TotalSpan).ThenBy(x => x.TotalExecutions);

            var list = source.ToList();

            var count = list.Count;
            foreach (var value in list)
            {
                // Gets each row's position in the sorted list, which becomes its rank.
                var index = list.IndexOf(value);

                // The largest span always gets rank 1. With 3 rows and Asc, the sort is
                // descending, so index 0 is ranked 1. Otherwise the sort is ascending, so the last
                // row, index 2, is ranked 3 - 2 = 1.
                var order = direction == FilterResultDirection.Asc ? index + 1 : count - index;
                
                value.Order = order;
                // The rank is written into DisplayName, for example "(1) Editor", while Title
                // stays unprefixed for export.
                value.DisplayName = $"({order}) {value.DisplayName}";
                value.IsDetailed = IsDetailed;
            }

            // Publishes the finished list only after every row is numbered.
            Stats = list;
        }

        protected override void OnFilterPropertyIgnored(object sender, PropertyChangedEventArgsEx args)
        {
            switch (args.PropertyName)
            {
                case nameof(IsDetailed):
                    // Copies the new IsDetailed value onto every already generated row. When
                    // nothing has been generated, the ?. skips the update.
                    Stats?.ToList().ForEach(stat => { stat.IsDetailed = IsDetailed; });
                    break;
            }
        }

        public async Task ExportAsync()
        {
            // If the user cancels the save dialog or it fails, nothing is written.
            var result = await SaveFileDialogAsync();

            if (!result.Sucess)
            {
                return;
            }

            var fileName = result.FileName;

            // The workbook is built on a worker thread, and the using block disposes the document,
            // which closes the file.
            await Task.Run(() =>
            {
                using (var document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
                {
                    document.AddWorkbookPart();
                    document.WorkbookPart.Workbook = new Workbook {Sheets = new Sheets()};

                    var worksheetPart = document.WorkbookPart.AddNewPart<WorksheetPart>();
                    var sheetData = new SheetData();
                    worksheetPart.Worksheet = new Worksheet(sheetData);

                    var sheets = document.WorkbookPart.Workbook.GetFirstChild<Sheets>();
                    var relationshipId = document.WorkbookPart.GetIdOfPart(worksheetPart);

                    // The workbook was just created with an empty Sheets element, so this sheet
                    // normally gets id 1; otherwise it takes the largest existing id plus 1.
                    uint sheetId = 1;
                    if (sheets.Elements<Sheet>().Count() > 0)
                    {
                        sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
                    }

                    var sheet = new Sheet {Id = relationshipId, SheetId = sheetId, Name = "Report"};
                    sheets.Append(sheet);

                    var headerRow = new Row();

                    // Columns come from the properties of AppStatViewModelBase that carry
                    // ExportMap, ordered by each attribute's Order. This gives rank, title, total
                    // time, executions, last execution and percentage, while the executable rows
                    // in Items are not exported.
                    var props = typeof(AppStatViewModelBase)
                        .GetProperties()
                        .Where(prop => System.Attribute.IsDefined(prop, typeof(ExportMapAttribute)))
                        .OrderBy(prop => prop.GetCustomAttributes(typeof(ExportMapAttribute), false).OfType<ExportMapAttribute>().First().Order).ToList();

                    foreach (var prop in props)
                    {
                        ExportMapAttribute classMap = prop.GetCustomAttributes(typeof(ExportMapAttribute), false).OfType<ExportMapAttribute>().First();

                        // Header text is the localized value of each attribute's key.
                        var text = LocalizationService.Loc(classMap.HeaderKey);

                        var cell = new Cell {DataType = CellValues.String, CellValue = new CellValue(text)};
                        headerRow.AppendChild(cell);
                    }

                    sheetData.AppendChild(headerRow);

                    foreach (var stat in Stats)
                    {
                        var row = new Row();

                        foreach (var prop in props)
                        {
                            var cell = new Cell();

                            // Integer properties such as Order and TotalExecutions are typed as
                            // numeric cells, while formatted strings and the date become text
                            // cells.
                            if (prop.PropertyType.IsNumericType())
                            {
                                // Number
                                cell.DataType = CellValues.Number;
                            }
                            else
                            {
                                // String
                                cell.DataType = CellValues.String;
                            }

                            // Every value is written through ToString, so the date and the
                            // percentage appear exactly as formatted.
                            cell.CellValue = new CellValue(prop.GetValue(stat)?.ToString());
                            row.AppendChild(cell);
                        }

                        sheetData.AppendChild(row);
                    }
                }
            });
        }

        /// <summary>
        /// The view is supplied by MEF composition as an AppStatsModuleMainView.
        /// </summary>
        [Import(typeof(AppStatsModuleMainView))]
        public override IView View
        {
            get => base.View;
            protected set => base.View = value;
        }

        [PropertyChangeFilter]
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        [PropertyChangeFilter]
        public int MaxRecords
        {
            get => maxRecords;
            set => SetProperty(ref maxRecords, value);
        }

        /// <summary>
        /// IsDetailed is marked as an ignored filter, which routes its changes to
        /// OnFilterPropertyIgnored.
        /// </summary>
        [PropertyChangeFilter]
        [PropertyChangeFilterIgnore]
        public bool IsDetailed
        {
            get => isDetailed;
            set => SetProperty(ref isDetailed, value);
        }

        [PropertyChangeFilter]
        public FilterResultDirection Direction
        {
            get => direction;
            set => SetProperty(ref direction, value);
        }

        /// <summary>
        /// Stats is marked IgnorePropertyModification, so replacing the result list is kept apart
        /// from user edits.
        /// </summary>
        [IgnorePropertyModification]
        public IEnumerable<AppStatViewModelBase> Stats
        {
            get => stats;
            set => SetProperty(ref stats, value);
        }
    }

    /// <summary>
    ///     View model to represent App Stat resume info
    /// </summary>
    public class AppStatViewModelBase : SelectViewModelBaseOfType<AppStatAppExeViewModel, NullView>
    {
        private bool isDetailed;

        public bool IsDetailed
        {
            get => isDetailed;
            set => SetProperty(ref isDetailed, value);
        }

        [ExportMap("NUMERIC_ORDER", 0)]
        public int Order { get; set; }

        [ExportMap("TITLE", 1)]
        public string Title { get; set; }

        public string DisplayName { get; set; }

        public TimeSpan TotalSpan { get; set; }

        [ExportMap("TOTAL_EXECUTIONS", 3)]
        public int TotalExecutions { get; set; }

        [ExportMap("LAST_EXECUTION", 4)]
        public DateTime? LastExecution { get; set; }

        public double Percentage { get; set; }

        /// <summary>
        /// Percentage holds 0-100, so it is divided by 100 for the P2 format; 25 gives "25.00%",
        /// using invariant culture.
        /// </summary>
        [ExportMap("PERCENTAGE", 5)]
        public string FormatedPercentage => (Percentage / 100).ToString("P2", CultureInfo.InvariantCulture);

        [ExportMap("TOTAL_TIME", 2)]
        public string FormatedSpan
        {
            get
            {
                // Hours are truncated and are not capped at 24, and seconds are dropped; 90061 s
                // (25 h 1 m 1 s) gives "25h 1m".
                return $"{(int) TotalSpan.TotalHours}h {TotalSpan.Minutes}m";
            }
        }
    }

    /// <summary>
    ///     View model to represent App exe Stat resume info
    /// </summary>
    public class AppStatAppExeViewModel : AppStatViewModelBase
    {
    }
}
