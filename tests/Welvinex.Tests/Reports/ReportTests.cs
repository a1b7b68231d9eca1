using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Manager.Modules;
using Manager.Services;
using Manager.ViewModels;
using NetLib;
using ServerService;
using SharedLib;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Tests.Service;
using Welvinex.Tests.Start;
using Xunit;

namespace Welvinex.Tests.Reports
{
    [Collection(nameof(ManagerDirectory))]
    public class ReportTests : StandInTestsBase
    {
        /// <summary>
        /// The reports module's shift report on the range of the reports module's view model, with the ranges it generated.
        /// </summary>
        private sealed class ShiftReport : ShiftReportModule
        {
            public ShiftReport(ReportModuleViewModel range, WelvinexService service)
            {
                ReportViewModel = range;
                LocalizationService = new LocalizationService();
                var services = new ServicesManagerService(new ConfigurationService()) { AllowServiceNotInConfig = true, Current = service };
                typeof(ModuleBase).GetProperty("ServiceManagerService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, services);
            }

            public List<(DateTime? Start, DateTime? End, Task Done)> Generated { get; } = new List<(DateTime? Start, DateTime? End, Task Done)>();

            protected override Task OnGenerateAsync(WelvinexService service, ReportRange range, DateTime? start, DateTime? end, CancellationToken ct)
            {
                var done = base.OnGenerateAsync(service, range, start, end, ct);
                Generated.Add((start, end, done));
                return done;
            }
        }

        private Task<Invoice> SellAsync(decimal cash, params ProductOL[] lines)
        {
            var order = new ProductOrder();
            foreach (var line in lines)
            {
                order.OrderLines.Add(line);
            }

            return _service.ProductOrderInvoiceAsync(order, new[] { new Payment { PaymentMethodId = (int)PaymentMethodType.Cash, Amount = cash } }, false);
        }

        /// <summary>
        /// Runs a shift on the Manager's register: 100 opening cash, a pay-in of 20, a pay-out of 5 and a cash sale of 30,
        /// then ends it with 140 counted, the difference computed from the summary as the shift module computes it.
        /// </summary>
        private async Task<(int ShiftId, ShiftSummaryReport Summary)> RunShiftAsync()
        {
            await _service.RegisterAddAsync(new Register { Number = 1, Name = "Front", MacAddress = NetTool.EMTPY_MAC_ADDRESS });
            await _service.ShiftStartAsync(100);
            await _service.RegisterTransactionAddAsync(RegisterTransactionType.PayIn, 20, "change");
            await _service.RegisterTransactionAddAsync(RegisterTransactionType.PayOut, 5, "milk");
            await SellAsync(30, new ProductOLProduct { ProductName = "Cola", Quantity = 1, UnitPrice = 30 });

            var shiftId = (await _service.GetActiveShiftAsync()).ShiftId;
            var summary = await _service.ShiftSummaryGetAsync(shiftId);
            var expected = summary.Payments[(int)PaymentMethodType.Cash].Amount + summary.StartCash + summary.PayIns - summary.PayOuts;
            await _service.ShiftEndAsync(shiftId, new[]
            {
                new ShiftCount { PaymentMethodId = (int)PaymentMethodType.Cash, StartCash = summary.StartCash, Sales = 30, PayIns = summary.PayIns, PayOuts = summary.PayOuts, Expected = expected, Actual = 140, Difference = 140 - expected },
            });
            return (shiftId, summary);
        }

        [Fact]
        public async Task SummaryReportOfTheDayTotalsItsTwoSalesAndItsDeposit()
        {
            var user = new UserMember { Username = "player" };
            await _service.UserCreateAsync(user);
            await SellAsync(4, new ProductOLProduct { ProductName = "Cola", Quantity = 2, UnitPrice = 2, TaxRate = 25 });
            await SellAsync(6, new ProductOLProduct { ProductName = "Chips", Quantity = 3, UnitPrice = 2, TaxRate = 25 });
            await _service.DepositAddAsync(user.Id, 10, (int)PaymentMethodType.Cash, false);

            var day = new ReportModuleViewModel();
            day.UpdateRange();
            var report = await _service.SaleSummaryReportGetAsync(day.Start, day.End);

            Assert.Equal(2, report.InvoiceCount);
            Assert.Equal(10, report.Invoiced);
            Assert.Equal(2, report.Tax);
            Assert.Equal(10, report.DepositPaymentTotal);
            Assert.Equal(20, report.Proceeds);
            Assert.Equal(20, report.ProceedsByMethod[(int)PaymentMethodType.Cash].PaymentTotal);
            Assert.Equal(20, report.Total);
            Assert.Equal(0, (await _service.SaleSummaryReportGetAsync(day.Start.Value.AddDays(-1), day.Start.Value.AddTicks(-1))).InvoiceCount);
        }

        /// <summary>
        /// The rows the sales report shows and exports. The module itself cannot load here: its print interface names a WPF
        /// document type, so its export runs on Windows only; this is the query its generation makes.
        /// </summary>
        [Fact]
        public async Task SalesReportHoldsTheProductsAndTimeSoldByTheOperator()
        {
            await SellAsync(7, new ProductOLProduct { ProductName = "Cola", Quantity = 2, UnitPrice = 2 }, new ProductOLTimeFixed { ProductName = "1 hour", Quantity = 1, UnitPrice = 3 });
            var day = new ReportModuleViewModel();
            day.UpdateRange();

            var report = await _service.SaleReportGetAsync(day.Start, day.End, null, null);

            Assert.Equal("Cola", report.Products.Single().ProductName);
            Assert.Equal(2, report.Products.Single().Quantity);
            Assert.Equal(4, report.ProductTotal);
            Assert.Equal("1 hour", report.FixedTime.Single().ProductName);
            Assert.Equal(3, report.TimeTotal);
            Assert.Empty((await _service.SaleReportGetAsync(day.Start, day.End, -1, null)).Products);
        }

        [Fact]
        public async Task ShiftReportShowsTheEndedShiftsExpectedAndCountedCash()
        {
            var shift = await RunShiftAsync();

            using (new ManagerDirectory())
            {
                var range = new ReportModuleViewModel();
                range.UpdateRange();
                var report = new ShiftReport(range, _service) { OnlyActive = false };

                await report.GenerateAsync();

                var shown = report.Shifts.Single();
                Assert.Equal(shift.ShiftId, shown.ShiftId);
                Assert.Equal(145, shown.Expected);
                Assert.Equal(-5, shown.Difference);
                var cash = shown.Counts.Single();
                Assert.Equal(140, cash.Actual);
                Assert.Equal(100, cash.StartCash);

                // Once its run is canceled, as when another report is picked, the report still shows the same shifts.
                report.EnsureCanceled();
                Assert.Same(shown, report.Shifts.Single());
                Assert.Same(cash, shown.Counts.Single());
            }
        }

        [Fact]
        public async Task ShiftStartedWithCashAndAPayInEndsWithTheCountedDifference()
        {
            var shift = await RunShiftAsync();

            Assert.Equal(100, shift.Summary.StartCash);
            Assert.Equal(20, shift.Summary.PayIns);
            Assert.Equal(5, shift.Summary.PayOuts);
            Assert.Equal(30, shift.Summary.Payments[(int)PaymentMethodType.Cash].Amount);
            var ended = (await _service.ShiftReportGetAsync(new[] { new Filter("ShiftId", shift.ShiftId, Op.Equal) })).Single();
            Assert.False(ended.IsActive);
        }

        /// <summary>
        /// A cash sale voided with its payment refunded in cash leaves the drawer and the day's total as they were.
        /// </summary>
        [Fact]
        public async Task AVoidedSaleIsReceivedAndRefundedOnce()
        {
            await _service.RegisterAddAsync(new Register { Number = 1, Name = "Front", MacAddress = NetTool.EMTPY_MAC_ADDRESS });
            await _service.ShiftStartAsync(100);
            var sale = await SellAsync(10, new ProductOLProduct { ProductName = "Cola", Quantity = 1, UnitPrice = 10 });
            await _service.InvoiceVoidAsync(sale.Id, (int)PaymentMethodType.Cash, false, false);

            var shift = await _service.ShiftSummaryGetAsync((await _service.GetActiveShiftAsync()).ShiftId);
            var day = new ReportModuleViewModel();
            day.UpdateRange();
            var report = await _service.SaleSummaryReportGetAsync(day.Start, day.End);

            var cash = (int)PaymentMethodType.Cash;
            Assert.Equal(100, shift.StartCash + shift.Payments[cash].Amount - shift.Refunds[cash].Amount);
            Assert.Equal(10, report.RefundsTotal);
            Assert.Equal(0, report.Total);
        }

        [Fact]
        public async Task ShiftEndIsRefusedWhenTheOperatorHasNoActiveShift()
        {
            var shift = await RunShiftAsync();

            Assert.Null(await _service.GetActiveShiftAsync());
            var refused = await Assert.ThrowsAsync<ShiftException>(() => _service.ShiftEndAsync(shift.ShiftId, new ShiftCount[0]));
            Assert.Equal(ShiftExceptionErrorCode.AlreadyEnded, refused.ErrorCode);
        }

        [Fact]
        public void BusinessDayEndingBeforeItStartsEndsOnTheNextDay()
        {
            var range = new ReportModuleViewModel { BusinessDayStart = TimeSpan.FromHours(18), BusinessDayEnd = TimeSpan.FromHours(6), FirstDayOfWeek = DayOfWeek.Monday };

            range.UpdateRange();
            Assert.Equal(TimeSpan.FromHours(18), range.Start.Value.TimeOfDay);
            Assert.Equal(TimeSpan.FromHours(12), range.End - range.Start);

            range.Range = ReportRange.Weekly;
            Assert.Equal(DayOfWeek.Monday, range.Start.Value.DayOfWeek);
            Assert.Equal(TimeSpan.FromHours(6 * 24 + 12), range.End - range.Start);

            var custom = range.Start;
            range.Range = ReportRange.Custom;
            Assert.Equal(custom, range.Start);
            range.End = custom.Value.Date;
            Assert.Equal(custom.Value.Date.AddDays(1).AddTicks(-1), range.End);
        }

        [Fact]
        public async Task ARangeChangeGeneratesTheShownReportOnceForItsStartAndEnd()
        {
            using (new ManagerDirectory())
            {
                var range = new ReportModuleViewModel();
                var report = new ShiftReport(range, _service) { IsSelected = true };

                range.Range = ReportRange.Weekly;
                await Task.WhenAll(report.Generated.Select(x => x.Done));

                Assert.Equal(new[] { (range.Start, range.End) }, report.Generated.Select(x => (x.Start, x.End)));
            }
        }

        /// <summary>
        /// The apps report's query ranks the apps by the time of the runs their client PCs reported, the most used first
        /// in ascending direction, the least used first in descending.
        /// </summary>
        [Fact]
        public async Task AppsReportRanksTheAppsByTheirReportedRuns()
        {
            var host = new HostComputer { Name = "PC-1", Number = 1 };
            await _service.HostAddAsync(host);
            var racer = await AddAppAsync("Racer");
            var chess = await AddAppAsync("Chess");
            var now = DateTime.Now;
            _server.State.RecordAppRun(host.Id, racer, now, 60);
            _server.State.RecordAppRun(host.Id, racer, now, 30);
            _server.State.RecordAppRun(host.Id, chess, now, 50);

            var most = (await _service.AppGetByUsageAsync(now.AddHours(-1), now.AddHours(1), 1, FilterResultDirection.Asc, null)).Single();
            var least = (await _service.AppGetByUsageAsync(now.AddHours(-1), now.AddHours(1), 1, FilterResultDirection.Desc, null)).Single();

            Assert.Equal(("Racer", 2, 90), (most.Title, most.AppStats.Count, most.AppStats.Sum(x => x.Span)));
            Assert.Equal(("Chess", 50), (least.Title, least.AppStats.Sum(x => x.Span)));
        }

        private async Task<int> AddAppAsync(string title)
        {
            var app = new App { Title = title, Guid = Guid.NewGuid(), Image = new AppImage() };
            await _service.AppAddAsync(app);
            var exe = new AppExe { Guid = Guid.NewGuid(), Caption = title };
            app.AppExes.Add(exe);
            _service.AppUpdate(app);
            return exe.Id;
        }
    }
}
