/*
 * Fetches a sales report for a date range, optionally filtered by operator and register, and lets
 * the user save it as an xlsx workbook or turn it into a printable document. OnGenerateAsync
 * stores the server result in Report, and both ExportAsync and GetDocumentAsync read it, so a
 * report must be generated before either is used. The export builds a single worksheet on a
 * background task, writing the product, fixed-time and deleted-time sections in that order.
 * Exceptions raised during export are shown to the user through ShowErrorMessageAsync instead of
 * propagating.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SharedLib;
using SharedLib.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Manager.Services;
using Manager.ViewModels;
using Manager.Views;
using Microsoft.Win32;
using Sheets = DocumentFormat.OpenXml.Spreadsheet.Sheets;
using SharedLib.Extensions;
using SharedLib.ViewModels;
using ServerService;
using IntegrationLib;

namespace Manager.Modules
{
    /// <summary>
    /// The Export attribute lets the composition container discover this class as an IReportModule,
    /// and PluginMetadata carries its name key, version, description key and icon resource.
    /// </summary>
    [Export(typeof(IReportModule))]
    [PluginMetadata("MODULE_REPORTS_SALES", "1", "MODULE_REPORTS_SALES_DESCRIPTION", IconResource = "appbar_cup")]
    public class SalesReportModule : ReportModuleBase, IReportExport, IReportPrint
    {
        /// <summary>
        /// Stays null until a register is chosen, and is passed unchanged as the register argument
        /// of the sale report query.
        /// </summary>
        private int? registerId;
        /// <summary>
        /// Filled by composition; Registers reads its EnumerableSource directly, so the locator
        /// must be imported before the view binds to Registers.
        /// </summary>
        [IgnorePropertyModification]
        [Import(typeof(IViewModelLocator<RegisterViewModel>))]
        public IViewModelLocator<RegisterViewModel> RegisterLocator { get; set; }
        private int? operatorId;
        [IgnorePropertyModification]
        [Import(typeof(IViewModelLocator<IUserOperatorViewModel>))]
        public IViewModelLocator<IUserOperatorViewModel> OperatorLocator { get; set; }
        /// <summary>
        /// Holds the last generated report. ExportAsync reads members such as ProductTotal without
        /// a null check, so exporting expects a report to exist.
        /// </summary>
        private SaleReport report;

        /// <summary>
        /// The override only forwards to the base property; it exists so the Import attribute can
        /// set the view through the protected setter.
        /// </summary>
        [Import(typeof(SaleReportMainView))]
        public override IView View
        {
            get { return base.View; }
            protected set { base.View = value; }
        }

        public IEnumerable<RegisterViewModel> Registers
        {
            get { return RegisterLocator.EnumerableSource; }
        }

        public IEnumerable<IUserOperatorViewModel> Operators
        {
            get { return OperatorLocator.EnumerableSource; }
        }

        [PropertyChangeFilter]
        public int? OperatorId
        {
            get { return operatorId; }
            set { SetProperty(ref operatorId, value); }
        }

        [PropertyChangeFilter]
        public int? RegisterId
        {
            get { return registerId; }
            set { SetProperty(ref registerId, value); }
        }

        public SaleReport Report
        {
            get { return report; }
            set { SetProperty(ref report, value); }
        }

        /// <summary>
        /// The query goes through CurrentService with the given start and end and the current
        /// OperatorId and RegisterId. The result replaces Report through SetProperty, so views
        /// bound to Report are notified.
        /// </summary>
        protected override async Task OnGenerateAsync(WelvinexService service, ReportRange range, DateTime? start, DateTime? end, CancellationToken ct)
        {
            Report = await CurrentService.SaleReportGetAsync(start, end, OperatorId, RegisterId);
        }


        public async Task ExportAsync()
        {
            try
            {
                // When the dialog is cancelled, Sucess is false and the method returns without
                // creating a file.
                var result = await SaveFileDialogAsync();
                if (!result.Sucess) return;
                var fileName = result.FileName;
                // The workbook is built on a thread-pool thread, which keeps the UI responsive.
                // Awaiting it lets any exception reach the catch below.
                await Task.Run(() =>
                {
                    // Create a spreadSheet document by supplying the filepath.
                    // By default, AutoSave = true, Editable = true, and Type = xlsx.
                    using (SpreadsheetDocument spreadsheetDocument =
                        SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
                    {
                        // Add a WorkbookPart to the document.
                        spreadsheetDocument.AddWorkbookPart();
                        spreadsheetDocument.WorkbookPart.Workbook = new Workbook();
                        spreadsheetDocument.WorkbookPart.Workbook.Sheets = new Sheets();

                        // Get the Sheets of the Workbook.
                        var sheets =
                            spreadsheetDocument.WorkbookPart.Workbook.
                                GetFirstChild<DocumentFormat.OpenXml.Spreadsheet.Sheets>();

                        // Create Stylesheet
                        var stylePart = spreadsheetDocument.WorkbookPart.AddNewPart<WorkbookStylesPart>();
                        // StyleIndex values 1 and 2 used in the rows below are positions in the
                        // cell formats of this stylesheet. Changing the helper's format order
                        // changes how section titles and column headers look.
                        var stylesheet = OpenXMLHelper.GenerateStyleSheet();
                        stylePart.Stylesheet = stylesheet;
                        stylePart.Stylesheet.Save();

                        // Add Worksheet Part
                        var worksheetPart = spreadsheetDocument.WorkbookPart.AddNewPart<WorksheetPart>();
                        SheetData sheetData = new SheetData();
                        worksheetPart.Worksheet = new Worksheet(sheetData);

                        // Append a new worksheet and associate it with the workbook.
                        var sheetId = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart);
                        // The workbook holds only this one sheet, so its number is fixed at 1.
                        uint sheetNumber = 1;
                        var sheetName = "REPORT";
                        var sheet = new DocumentFormat.OpenXml.Spreadsheet.Sheet
                        {
                            Id = sheetId,
                            SheetId = sheetNumber,
                            Name = sheetName
                        };
                        // Because Sheets was assigned just above, sheets is not null here and the
                        // sheet is always appended.
                        sheets?.Append(sheet);

                        // Products header
                        var row = new Row();
                        // Section title row: all three cells get style 1 so the title styling
                        // spans columns A to C, while only the first cell has text. Rows carry no
                        // RowIndex or CellReference, so they appear in the order they are
                        // appended.
                        row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(LocUpper("MODULE_REPORTS_SALES_LABEL_PRODUCTS")), StyleIndex = 1 });
                        row.AppendChild(new Cell { StyleIndex = 1 });
                        row.AppendChild(new Cell { StyleIndex = 1 });
                        sheetData.AppendChild(row);

                        // Ordered Products
                        row = new Row();
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("PRODUCT_NAME")) });
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("QUANTITY")) });
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("TOTAL")) });
                        sheetData.AppendChild(row);

                        // When Products is null, only the item rows are skipped; the section's
                        // header and total rows are still written.
                        if (report.Products != null)
                        {
                            foreach (var item in Report.Products)
                            {
                                row = new Row();
                                row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(item.ProductName) });
                                // Numbers are written with the invariant culture because xlsx
                                // stores numeric cell values with a period as the decimal
                                // separator. For example, 12.5 is written as 12.5 even under a
                                // culture that would format it as 12,5.
                                row.AppendChild(new Cell { DataType = CellValues.Number, CellValue = new CellValue(item.Quantity.ToString(CultureInfo.InvariantCulture)) });
                                row.AppendChild(new Cell { DataType = CellValues.Number, CellValue = new CellValue(item.Total.ToString(CultureInfo.InvariantCulture)) });
                                sheetData.AppendChild(row);
                            }
                        }

                        // The empty middle cell keeps the total in column C, under the TOTAL
                        // header.
                        row = new Row();
                        row.AppendChild(new Cell { DataType = CellValues.String, StyleIndex = 2, CellValue = new CellValue(LocUpper("TOTAL")) });
                        row.AppendChild(new Cell());
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.Number, CellValue = new CellValue(report.ProductTotal.ToString(CultureInfo.InvariantCulture)) });
                        sheetData.AppendChild(row);

                        // Fixed Time
                        row = new Row();
                        row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(LocUpper("MODULE_REPORTS_SALES_LABEL_FIXED_TIME")), StyleIndex = 1 });
                        row.AppendChild(new Cell { StyleIndex = 1 });
                        row.AppendChild(new Cell { StyleIndex = 1 });
                        sheetData.AppendChild(row);

                        // Fixed Time - Products
                        row = new Row();
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("PRODUCT_NAME")) });
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("QUANTITY")) });
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("TOTAL")) });
                        sheetData.AppendChild(row);

                        // The fixed-time section follows the same layout as the products section:
                        // title, header, item rows that are skipped when the list is null, then a
                        // total.
                        if (Report.FixedTime != null)
                        {
                            foreach (var item in Report.FixedTime)
                            {
                                row = new Row();
                                row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(item.ProductName) });
                                row.AppendChild(new Cell { DataType = CellValues.Number, CellValue = new CellValue(item.Quantity.ToString(CultureInfo.InvariantCulture)) });
                                row.AppendChild(new Cell { DataType = CellValues.Number, CellValue = new CellValue(item.Total.ToString(CultureInfo.InvariantCulture)) });
                                sheetData.AppendChild(row);
                            }
                        }

                        row = new Row();
                        // Session time gets a single style-2 cell as a sub-heading, with no column
                        // header row.
                        row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(LocUpper("MODULE_REPORTS_SALES_LABEL_SESSION_TIME")), StyleIndex = 2 });
                        sheetData.AppendChild(row);

                        row = new Row();
                        // The minutes value is joined with the localized plural word into a text
                        // cell. The number uses the current culture's default formatting, since
                        // string concatenation calls ToString without a culture. The session
                        // amount goes in column C as a number.
                        row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(report.SessionTimeMinutes + " " + Loc("MINUTE_PLURAL")) });
                        row.AppendChild(new Cell());
                        row.AppendChild(new Cell { DataType = CellValues.Number, CellValue = new CellValue(report.SessionTimeTotal.ToString(CultureInfo.InvariantCulture)) });
                        sheetData.AppendChild(row);

                        row = new Row();
                        row.AppendChild(new Cell { DataType = CellValues.String, StyleIndex = 2, CellValue = new CellValue(LocUpper("TOTAL")) });
                        row.AppendChild(new Cell());
                        // TimeTotal closes the fixed-time section and comes after the session time
                        // row.
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.Number, CellValue = new CellValue(report.TimeTotal.ToString(CultureInfo.InvariantCulture)) });
                        sheetData.AppendChild(row);

                        // Deleted Time
                        row = new Row();
                        row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(LocUpper("MODULE_REPORTS_SALES_LABEL_DELETED_TIME")), StyleIndex = 1 });
                        row.AppendChild(new Cell { StyleIndex = 1 });
                        row.AppendChild(new Cell { StyleIndex = 1 });
                        sheetData.AppendChild(row);
                        // The deleted-time section repeats the header and item layout of the
                        // sections above.
                        row = new Row();
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("PRODUCT_NAME")) });
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("QUANTITY")) });
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.String, CellValue = new CellValue(LocUpper("TOTAL")) });
                        sheetData.AppendChild(row);

                        if (Report.DeletedTimeProducts != null)
                        {
                            foreach (var item in Report.DeletedTimeProducts)
                            {
                                row = new Row();
                                row.AppendChild(new Cell { DataType = CellValues.String, CellValue = new CellValue(item.ProductName) });
                                row.AppendChild(new Cell { DataType = CellValues.Number, CellValue = new CellValue(item.Quantity.ToString(CultureInfo.InvariantCulture)) });
                                row.AppendChild(new Cell { DataType = CellValues.Number, CellValue = new CellValue(item.Total.ToString(CultureInfo.InvariantCulture)) });
                                sheetData.AppendChild(row);
                            }
                        }

                        row = new Row();
                        row.AppendChild(new Cell { DataType = CellValues.String, StyleIndex = 2, CellValue = new CellValue(LocUpper("TOTAL")) });
                        row.AppendChild(new Cell());
                        // DeletedTimeTotal comes straight from the report and is not summed from
                        // the rows written above.
                        row.AppendChild(new Cell { StyleIndex = 2, DataType = CellValues.Number, CellValue = new CellValue(report.DeletedTimeTotal.ToString(CultureInfo.InvariantCulture)) });
                        sheetData.AppendChild(row);
                    }
                });
            }
            catch (Exception ex)
            {
                // Covers failures from the save dialog and from building or writing the file, such
                // as a target file that cannot be opened.
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// The PrintDialog and Viewbox are created before the dispatcher call, and WPF objects can
        /// only be used on the thread that created them. This method therefore expects to be called
        /// on the UI thread. The dialog is handed to VisualPrinter without being shown here.
        /// </summary>
        public async Task<FixedDocument> GetDocumentAsync()
        {
            var dlg = new PrintDialog();
            // The print view is taken from the container and given the on-screen view's
            // DataContext, so it binds the same Report and filter values.
            var print = this.GetExportedValue<SaleReportMainView>();
            print.DataContext = View.DataContext;
            // The Viewbox scales the view with UniformToFill before VisualPrinter lays it out as a
            // fixed document.
            var view = new Viewbox { Child = print, Stretch = Stretch.UniformToFill };
            return await System.Windows.Application.Current.Dispatcher.InvokeAsync(() => VisualPrinter.GetFixedDocument(dlg, view));
        }
    }
}
