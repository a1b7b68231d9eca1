// Stand-in of the Welvinex server: the sale reports and the application usage, computed from the invoices, payments,
// deposits, register transactions, sessions and application statistics it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Handlers

        private void AddReportHandlers()
        {
            On(ManagerToServiceOpType.SaleReportGet, (manager, args) =>
            {
                DateTime? start = Arg<DateTime?>(args, 0), end = Arg<DateTime?>(args, 1);
                int? operatorId = Arg<int?>(args, 2), registerId = Arg<int?>(args, 3);
                var invoices = InvoicesIn(start, end)
                    .Where(x => !x.IsVoided && (operatorId == null || x.CreatedById == operatorId) && (registerId == null || x.RegisterId == registerId))
                    .ToList();
                var lines = invoices.SelectMany(x => x.InvoiceLines).ToList();
                var products = ReportItems(lines.Where(x => !IsTime(x) && !x.IsDeleted));
                var time = ReportItems(lines.Where(x => IsTime(x) && !x.IsDeleted));
                var deletedTime = ReportItems(lines.Where(x => IsTime(x) && x.IsDeleted));
                return new SaleReport
                {
                    Products = products,
                    ProductTotal = products.Sum(x => x.Total),
                    FixedTime = time,
                    TimeTotal = time.Sum(x => x.Total),
                    // With an operator or a register chosen, the sessions of the users its sales were made to.
                    SessionTimeMinutes = sessions.Where(x => InPeriod(x.Start, start, end) && (operatorId == null && registerId == null || invoices.Any(i => i.UserId == x.UserId))).Sum(x => (int)((x.End ?? DateTime.Now) - x.Start).TotalMinutes),
                    DeletedTimeProducts = deletedTime,
                    DeletedTimeTotal = deletedTime.Sum(x => x.Total),
                };
            });
            On(ManagerToServiceOpType.SaleSummaryReportGet, (manager, args) => SaleSummary(Arg<DateTime?>(args, 0), Arg<DateTime?>(args, 1)));
        }

        #endregion

        #region Functions

        /// <summary>
        /// Sums the invoices of the period, the money received in it (invoice payments other than from deposits, and
        /// deposits), refunds, withdrawals and register pay-ins and outs, in all and by payment method and operator.
        /// </summary>
        private SaleSummaryReport SaleSummary(DateTime? start, DateTime? end)
        {
            var invoices = InvoicesIn(start, end).ToList();
            var valid = invoices.Where(x => !x.IsVoided).ToList();
            var voided = invoices.Where(x => x.IsVoided).ToList();
            var orderLines = valid.SelectMany(x => x.ProductOrder?.OrderLines ?? Enumerable.Empty<ProductOL>()).Where(x => !x.IsDeleted).ToList();
            var payments = valid.SelectMany(x => x.InvoicePayments).ToList();
            var received = All<InvoicePayment>()
                .Where(x => InPeriod(x.CreatedTime, start, end) && x.Payment.PaymentMethodId != (int)PaymentMethodType.Deposit)
                .ToList();
            var deposits = All<DepositPayment>().Select(x => (Payment: x, Transaction: Find<DepositTransaction>(x.DepositTransactionId)))
                .Where(x => InPeriod(x.Transaction?.CreatedTime, start, end))
                .ToList();
            var withdrawals = All<DepositTransaction>().Where(x => x.Type == DepositTransactionType.Withdraw && InPeriod(x.CreatedTime, start, end)).ToList();
            var payInsOuts = All<RegisterTransactionInfo>()
                .Where(x => InPeriod(x.CreatedTime, start, end) && (x.Type == RegisterTransactionType.PayIn || x.Type == RegisterTransactionType.PayOut))
                .Select(x => (Operator: x.CreatedById, Amount: x.Type == RegisterTransactionType.PayIn ? x.Amount : -x.Amount))
                .ToList();
            var refunds = this.refunds.SelectMany(x => x.Value.Where(r => r.PaymentMethodId.HasValue && InPeriod(r.CreatedTime, start, end))
                .Select(r => (Operator: Find<Invoice>(x.Key).CreatedById, Method: r.PaymentMethodId.Value, r.Amount))).ToList();

            var proceeds = received.Select(x => (Operator: Find<Invoice>(x.InvoiceId).CreatedById, Method: x.Payment.PaymentMethodId, x.Amount))
                .Concat(deposits.Select(x => (Operator: x.Transaction.CreatedById, Method: x.Payment.PaymentMethodId, x.Payment.Amount)))
                .ToList();
            var totals = proceeds.Select(x => (x.Operator, x.Amount))
                .Concat(withdrawals.Select(x => (Operator: x.CreatedById, Amount: -x.Amount)))
                .Concat(refunds.Select(x => (x.Operator, Amount: -x.Amount)))
                .Concat(payInsOuts)
                .ToList();
            var invoiced = valid.Sum(x => x.Total);
            var tax = valid.Sum(x => x.TaxTotal);

            return new SaleSummaryReport
            {
                InvoiceCount = valid.Count,
                Invoiced = invoiced,
                Cost = orderLines.Sum(x => (x.UnitCost ?? 0) * x.Quantity),
                Tax = tax,
                Revenue = invoiced - tax,
                InvoicePaymentTotal = payments.Sum(x => x.Amount),
                DepositPaymentTotal = deposits.Sum(x => x.Payment.Amount),
                NonDepositSales = payments.Where(x => x.Payment.PaymentMethodId != (int)PaymentMethodType.Deposit).Sum(x => x.Amount),
                Outstanding = valid.Sum(Outstanding),
                Proceeds = proceeds.Sum(x => x.Amount),
                ProceedsCurrent = received.Where(x => invoices.Any(i => i.Id == x.InvoiceId)).Sum(x => x.Amount) + deposits.Sum(x => x.Payment.Amount),
                ProceedsPrevious = received.Where(x => invoices.All(i => i.Id != x.InvoiceId)).Sum(x => x.Amount),
                Withdrawals = withdrawals.Sum(x => x.Amount),
                RefundsTotal = refunds.Sum(x => x.Amount),
                PayInsOutsTotal = payInsOuts.Sum(x => x.Amount),
                Total = totals.Sum(x => x.Amount),
                VoidedInvoicesCount = voided.Count,
                VoidedInvocesTotal = voided.Sum(x => x.Total),
                PaymentsByMethod = MethodSums(payments.Select(x => (x.Payment.PaymentMethodId, x.Amount))),
                ProceedsByMethod = MethodSums(proceeds.Select(x => (x.Method, x.Amount))),
                RefundsByMethod = MethodSums(refunds.Select(x => (x.Method, x.Amount))),
                InvoicedByOperator = OperatorSums(valid.Select(x => (x.CreatedById, x.InvoicePayments.Sum(p => p.Amount)))),
                VoidsByOperator = OperatorSums(voided.Select(x => (x.CreatedById, x.Total))),
                ProceedsByOperator = OperatorSums(proceeds.Select(x => (x.Operator, x.Amount))),
                RefundsByOperator = OperatorSums(refunds.Select(x => (x.Operator, x.Amount))),
                PayInsOutsByOperator = OperatorSums(payInsOuts),
                WithdrawalsByOperator = OperatorSums(withdrawals.Select(x => (x.CreatedById, x.Amount))),
                TotalsByOperator = OperatorSums(totals),
            };
        }

        /// <summary>
        /// Receives the report of the client PC of the host that an executable of an app ran from the start for the seconds.
        /// </summary>
        public AppStat RecordAppRun(int hostId, int appExeId, DateTime start, int seconds)
        {
            lock (this)
            {
                Get<Host>(hostId);
                var exe = All<App>().SelectMany(x => x.AppExes).Single(x => x.Id == appExeId);
                var stat = new AppStat { StartTime = start, Span = seconds };
                exe.AppStats.Add(stat);
                return stat;
            }
        }

        /// <summary>
        /// Gets the apps whose title holds the text, with the statistics of their executables in the period, the most used
        /// first when the direction is ascending (the least used first otherwise), at most the number of records.
        /// </summary>
        private List<App> AppsByUsage(DateTime start, DateTime end, int maxRecords, FilterResultDirection direction, string title)
        {
            var apps = All<App>()
                .Where(app => string.IsNullOrEmpty(title) || (app.Title ?? string.Empty).IndexOf(title, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(app =>
                {
                    var copy = (App)CopyProperties(app, new App());
                    copy.AppExes = new HashSet<AppExe>(app.AppExes.Select(exe =>
                    {
                        var exeCopy = (AppExe)CopyProperties(exe, new AppExe());
                        exeCopy.AppStats = new HashSet<AppStat>(exe.AppStats.Where(x => x.StartTime >= start && x.StartTime <= end));
                        return exeCopy;
                    }));
                    copy.AppStats = new HashSet<AppStat>(copy.AppExes.SelectMany(x => x.AppStats));
                    return copy;
                });
            var ordered = direction == FilterResultDirection.Asc ? apps.OrderByDescending(x => x.AppStats.Sum(s => s.Span)) : apps.OrderBy(x => x.AppStats.Sum(s => s.Span));
            return ordered.Take(maxRecords).ToList();
        }

        private static bool IsTime(InvoiceLine line)
        {
            return line is InvoiceLineTime || line is InvoiceLineTimeFixed;
        }

        private static List<SaleReportItem> ReportItems(IEnumerable<InvoiceLine> lines)
        {
            return lines.GroupBy(x => x.ProductName).Select(x => new SaleReportItem { ProductName = x.Key, Quantity = x.Sum(l => l.Quantity), Total = x.Sum(l => l.Total) }).ToList();
        }

        private IDictionary<int, PaymentMethodSummary> MethodSums(IEnumerable<(int Method, decimal Amount)> amounts)
        {
            return amounts.GroupBy(x => x.Method).ToDictionary(x => x.Key, x => new PaymentMethodSummary
            {
                PaymentMethodId = x.Key,
                PaymentMethodName = Find<PaymentMethod>(x.Key)?.Name,
                PaymentTotal = x.Sum(a => a.Amount),
                TotalPaymentCount = x.Count(),
                InvoicePaymentTotal = x.Sum(a => a.Amount),
                InvoicePaymentCount = x.Count(),
            });
        }

        private IDictionary<int, OperatorSummary> OperatorSums(IEnumerable<(int? Operator, decimal Amount)> amounts)
        {
            return amounts.GroupBy(x => x.Operator ?? 0).ToDictionary(x => x.Key, x => new OperatorSummary
            {
                OperatorId = x.Key,
                OperatorName = Find<UserOperator>(x.Key)?.Username,
                Count = x.Count(),
                Total = x.Sum(a => a.Amount),
                InvoiceCount = x.Count(),
                InvoicePaymentTotal = x.Sum(a => a.Amount),
                PaymentTotal = x.Sum(a => a.Amount),
            });
        }

        #endregion
    }
}
