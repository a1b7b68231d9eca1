/*
 * Fetches one sale summary from the service for a date range and reshapes it into bindable totals
 * and row lists for a summary section view, then can render a copy of that view as a printable
 * fixed document. OnGenerateAsync copies the scalar figures onto properties and projects each
 * per-method and per-operator dictionary into PaymentViewModel or OperatorSumViewModel lists, most
 * of them sorted by descending total. TransactionSumViewModel rows pair a label key with a value
 * that is formatted when it is read. GetDocumentAsync builds a fresh view instance bound to the
 * existing view's DataContext, so the printout shows whatever the most recent generation stored.
 */
using IntegrationLib;
using Manager;
using Manager.Services;
using Manager.ViewModels;
using Manager.Views;
using Microsoft.Win32;
using ServerService;
using SharedLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Manager.Modules
{
    /// <summary>
    /// MEF exports the module under IReportModule; the metadata gives its key, version "1", a
    /// description key and the icon resource.
    /// </summary>
    [Export(typeof(IReportModule))]
    [PluginMetadata("MODULE_REPORTS_SUMMARY", "1", "MODULE_REPORTS_SUMMARY_DESCRIPTION", IconResource = "appbar_billing")]
    public class SummaryReportModule : ReportModuleBase, IReportPrint
    {
        /// <summary>
        /// The override only carries the MEF import of SummaryReportSectionView; both accessors
        /// pass straight through to the base View.
        /// </summary>
        [Import(typeof(Manager.Views.SummaryReportSectionView))]
        public override SharedLib.Views.IView View
        {
            get => base.View;
            protected set => base.View = value;
        }

        /// <summary>
        /// Backing fields for the properties below; every generation replaces each one with a new
        /// value or list rather than editing it in place.
        /// </summary>
        private decimal proceeds;
        private decimal proceedsCurrent;
        private decimal proceedsPrevious;
        private decimal deposits;
        private decimal paid;
        private decimal outstanding;
        private decimal nonDepositSales;
        private List<TransactionSumViewModel> sums;
        private List<TransactionSumViewModel> proceedsSums;
        private List<PaymentViewModel> invoiceByMethod;
        private List<OperatorSumViewModel> invoicedByOperator;
        private List<OperatorSumViewModel> withdrawalsByOperator;
        private List<OperatorSumViewModel> proceedsByOperator;
        private List<OperatorSumViewModel> totalsByOperator;
        private List<OperatorSumViewModel> voidsByOperator;
        private List<OperatorSumViewModel> refundsByOperator;
        private List<OperatorSumViewModel> payInsOutsByOperator;
        private List<PaymentViewModel> proceedsByMethod;
        private List<PaymentViewModel> refundsByMethod;

        [SharedLib.IgnorePropertyModification]
        public List<TransactionSumViewModel> Sums
        {
            get => sums;
            set => SetProperty(ref sums, value);
        }

        [SharedLib.IgnorePropertyModification]
        public List<PaymentViewModel> InvoiceByMethod
        {
            get => invoiceByMethod;
            // Unlike the other list properties, this setter is protected, so only this class or a
            // subclass can replace the list.
            protected set => SetProperty(ref invoiceByMethod, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<OperatorSumViewModel> InvoiceByOperator
        {
            get => invoicedByOperator;
            set => SetProperty(ref invoicedByOperator, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<OperatorSumViewModel> VoidsByOperator
        {
            get => voidsByOperator;
            set => SetProperty(ref voidsByOperator, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<OperatorSumViewModel> TotalsByOperator
        {
            get => totalsByOperator;
            set => SetProperty(ref totalsByOperator, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<PaymentViewModel> ProceedsByMethod
        {
            get => proceedsByMethod;
            set => SetProperty(ref proceedsByMethod, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<OperatorSumViewModel> ProceedsByOperator
        {
            get => proceedsByOperator;
            set => SetProperty(ref proceedsByOperator, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<OperatorSumViewModel> RefundsByOperator
        {
            get => refundsByOperator;
            set => SetProperty(ref refundsByOperator, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<OperatorSumViewModel> PayInsOutsByOperator
        {
            get => payInsOutsByOperator;
            set => SetProperty(ref payInsOutsByOperator, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<PaymentViewModel> RefundsByMethod
        {
            get => refundsByMethod;
            set => SetProperty(ref refundsByMethod, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<TransactionSumViewModel> ProceedSums
        {
            get => proceedsSums;
            set => SetProperty(ref proceedsSums, value);
        }
        [SharedLib.IgnorePropertyModification]
        public List<OperatorSumViewModel> WithdrawalsByOperator
        {
            get => withdrawalsByOperator;
            set => SetProperty(ref withdrawalsByOperator, value);
        }

        [SharedLib.IgnorePropertyModification]
        public decimal Paid
        {
            get => paid;
            set => SetProperty(ref paid, value);
        }
        [SharedLib.IgnorePropertyModification]
        public decimal Outstanding
        {
            get => outstanding; set => SetProperty(ref outstanding, value);
        }
        [SharedLib.IgnorePropertyModification]
        public decimal DepositPaymentTotal { get => deposits; set => SetProperty(ref deposits, value); }
        [SharedLib.IgnorePropertyModification]
        public decimal Proceeds { get => proceeds; set => SetProperty(ref proceeds, value); }
        [SharedLib.IgnorePropertyModification]
        public decimal ProceedsCurrent { get => proceedsCurrent; set => SetProperty(ref proceedsCurrent, value); }
        [SharedLib.IgnorePropertyModification]
        public decimal ProceedsPrevious { get => proceedsPrevious; set => SetProperty(ref proceedsPrevious, value); }
        [SharedLib.IgnorePropertyModification]
        public decimal NonDepositSales { get => nonDepositSales; set => SetProperty(ref nonDepositSales, value); }
        protected override async Task OnGenerateAsync(WelvinexService service, ReportRange range, DateTime? start, DateTime? end, CancellationToken ct)
        {
            // A single service call supplies every figure on the report; start and end are
            // forwarded unchanged, so a null bound reaches the service as null.
            SaleSummaryReport data = await CurrentService.SaleSummaryReportGetAsync(start, end);
            Paid = data.InvoicePaymentTotal;
            Outstanding = data.Outstanding;
            Proceeds = data.Proceeds;
            ProceedsCurrent = data.ProceedsCurrent;
            ProceedsPrevious = data.ProceedsPrevious;
            DepositPaymentTotal = data.DepositPaymentTotal;
            NonDepositSales = data.NonDepositSales;
            // Rows are ordered by the method's overall PaymentTotal, while the row shows
            // InvoicePaymentTotal, so the order follows a figure that is not displayed. A
            // PaymentMethodId of zero or more keeps its stored name (e.g. id 3), and a negative id
            // is cast to PaymentMethodType and shown with its localized label.
            InvoiceByMethod = data.PaymentsByMethod.Values.OrderByDescending(payment => payment.PaymentTotal).Select(payment => new PaymentViewModel
            {
                Total = payment.InvoicePaymentTotal,
                TotalTransactions = payment.InvoicePaymentCount,
                PaymentMethodName = payment.PaymentMethodId >= 0 ? payment.PaymentMethodName : LocalizationService.Loc((PaymentMethodType)payment.PaymentMethodId)
            }).ToList();
            // Same name rule as above, but here both the sort key and the shown total are
            // PaymentTotal, and the count is the full payment count.
            ProceedsByMethod = data.ProceedsByMethod.Values.OrderByDescending(payment => payment.PaymentTotal).Select(payment => new PaymentViewModel
            {
                Total = payment.PaymentTotal,
                TotalTransactions = payment.TotalPaymentCount,
                PaymentMethodName = payment.PaymentMethodId >= 0 ? payment.PaymentMethodName : LocalizationService.Loc((PaymentMethodType)payment.PaymentMethodId)
            }).ToList();
            // Refund rows are not sorted, so they keep the enumeration order of the source
            // dictionary's Values.
            RefundsByMethod = data.RefundsByMethod.Values.Select(refund => new PaymentViewModel
            {
                PaymentMethodName = refund.PaymentMethodId >= 0 ? refund.PaymentMethodName : LocalizationService.Loc((PaymentMethodType)refund.PaymentMethodId),
                Total = refund.InvoicePaymentTotal,
                TotalTransactions = refund.InvoicePaymentCount
            }).ToList();
            // An OperatorId of 0 has no operator name of its own and is labelled with the
            // localized AUTO_INVOICE text instead.
            InvoiceByOperator = data.InvoicedByOperator.Values.OrderByDescending(x => x.InvoicePaymentTotal).Select(x => new OperatorSumViewModel
            {
                TotalTransactions = x.InvoiceCount,
                Total = x.InvoicePaymentTotal,
                OperatorName = x.OperatorId == 0 ? Loc("AUTO_INVOICE") : x.OperatorName
            }).ToList();
            // Voids are sorted by descending total and carry both count and total.
            VoidsByOperator = data.VoidsByOperator.Values.OrderByDescending(r => r.Total).Select(r => new OperatorSumViewModel
            {
                TotalTransactions = r.Count,
                OperatorName = r.OperatorName,
                Total = r.Total
            }).ToList();
            // Only name and total are copied, so TotalTransactions stays at its default of 0 on
            // every row.
            ProceedsByOperator = data.ProceedsByOperator.Values.OrderByDescending(x => x.PaymentTotal).Select(x => new OperatorSumViewModel
            {
                OperatorName = x.OperatorName,
                Total = x.PaymentTotal
            }).ToList();
            // Unsorted, like the refunds-by-method list.
            RefundsByOperator = data.RefundsByOperator.Values.Select(refund => new OperatorSumViewModel
            {
                OperatorName = refund.OperatorName,
                Total = refund.Total,
                TotalTransactions = refund.Count
            }).ToList();
            // Also unsorted; each row takes its name, count and total from the source entry.
            PayInsOutsByOperator = data.PayInsOutsByOperator.Values.Select(a => new OperatorSumViewModel
            {
                OperatorName = a.OperatorName,
                TotalTransactions = a.Count,
                Total = a.Total
            }).ToList();
            // Sorted by descending total; no count is copied, so TotalTransactions is 0.
            WithdrawalsByOperator = data.WithdrawalsByOperator.Values.OrderByDescending(x => x.Total).Select(x => new OperatorSumViewModel
            {
                OperatorName = x.OperatorName,
                Total = x.Total
            }).ToList();

            // Per-operator totals, sorted the same way and likewise without a count.
            TotalsByOperator = data.TotalsByOperator.Values.OrderByDescending(x => x.Total).Select(x => new OperatorSumViewModel
            {
                OperatorName = x.OperatorName,
                Total = x.Total
            }).ToList();

            // Five fixed rows in display order, all formatted as currency; Type carries uppercase
            // keys of the same form as those passed to Loc.
            ProceedSums = new List<TransactionSumViewModel>
            {
                new TransactionSumViewModel { StringFormat = "{0:C}", Type = "PROCEEDS", Value = data.Proceeds },
                new TransactionSumViewModel { StringFormat = "{0:C}", Type = "WITHDRAW_PLURAL", Value = data.Withdrawals },
                new TransactionSumViewModel { StringFormat = "{0:C}", Type = "REFUND_PLURAL", Value = data.RefundsTotal },
                new TransactionSumViewModel { StringFormat = "{0:C}", Type = "PAY_IN_OUT", Value = data.PayInsOutsTotal },
                new TransactionSumViewModel { StringFormat = "{0:C}", Type = "TOTAL", Value = data.Total },
            };

            // Rows without a StringFormat (invoice and void counts) return the raw number from
            // Value, while the others return a currency string formatted with the current culture.
            Sums = new List<TransactionSumViewModel>
            {
                new TransactionSumViewModel
                {
                    Type = "INVOICE_PLURAL",
                    Value = data.InvoiceCount
                },
                new TransactionSumViewModel
                {
                    Type = "SALE_PLURAL",
                    Value = data.Invoiced,
                    StringFormat = "{0:C}"
                },
                new TransactionSumViewModel
                {
                    Type = "COST",
                    Value = data.Cost,
                    StringFormat = "{0:C}"
                },
                new TransactionSumViewModel
                {
                    Type = "VOID_PLURAL",
                    Value = data.VoidedInvoicesCount
                },
                new TransactionSumViewModel
                {
                    Type = "VOIDED_TOTAL",
                    Value = data.VoidedInvocesTotal,
                    StringFormat = "{0:C}"
                },
                new TransactionSumViewModel
                {
                    Type = "TAX",
                    Value = data.Tax,
                    StringFormat = "{0:C}"
                },
               new TransactionSumViewModel
                {
                    Type = "REVENUE",
                    Value = data.Revenue,
                    StringFormat = "{0:C}"
                }
            };
        }
        /// <summary>
        /// Must run after a generation for the document to contain figures, since the new view only
        /// borrows the DataContext of the imported View. The Viewbox with UniformToFill scales the
        /// view to fill the page area, cropping rather than leaving margins when aspect ratios
        /// differ. The PrintDialog is only handed to VisualPrinter and is not shown here.
        /// </summary>
        public async Task<System.Windows.Documents.FixedDocument> GetDocumentAsync()
        {
            var dlg = new PrintDialog();
            var childView = GetExportedValue<SummaryReportSectionView>();
            childView.DataContext = this.View.DataContext;


            Viewbox vb = new Viewbox
            {
                Child = childView,
                Stretch = System.Windows.Media.Stretch.UniformToFill
            };
            // The document is built through the application dispatcher so VisualPrinter works with
            // the visual tree on the UI thread.
            return await Application.Current.Dispatcher.InvokeAsync(() => VisualPrinter.GetFixedDocument(dlg, vb));

        }
    }
    /// <summary>
    /// One labelled row of the summary grids; StringFormat decides whether Value hands back the
    /// stored object or a formatted string.
    /// </summary>
    public class TransactionSumViewModel
    {
        public string Type { get; set; }
        private object value;

        public object Value
        {
            // When StringFormat is null or whitespace, or the value is null, the stored object is
            // returned unchanged; otherwise string.Format produces a string on every read. For
            // example, 12.5m with "{0:C}" becomes a currency string in the current culture, while
            // a count of 7 with no format comes back as the boxed number 7.
            get => string.IsNullOrWhiteSpace(StringFormat) || value == null ? value : string.Format(StringFormat, value);
            set => this.value = value;
        }

        private string stringFormat;

        public string StringFormat
        {
            get => stringFormat;
            set => stringFormat = value;
        }
        public System.Windows.FontWeight FontWeight { get; set; }
    }
    /// <summary>
    /// One payment-method row; the totals and counts it holds depend on which list built it
    /// (invoice payments, all payments or refunds).
    /// </summary>
    public class PaymentViewModel
    {
        public decimal Total { get; set; }
        public string PaymentMethodName { get; set; }
        public int TotalTransactions { get; set; }
    }
    /// <summary>
    /// One operator row; TotalTransactions is left at 0 for the proceeds, withdrawals and totals
    /// lists, which copy no count.
    /// </summary>
    public class OperatorSumViewModel
    {
        public string OperatorName { get; set; }
        public decimal Total { get; set; }
        public int TotalTransactions { get; set; }
    }
}
