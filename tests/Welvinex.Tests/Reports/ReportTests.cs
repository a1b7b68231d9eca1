using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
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
        /// The reports module's shift report on the range of the reports module's view model.
        /// </summary>
        private sealed class ShiftReport : ShiftReportModule
        {
            public ShiftReport(ReportModuleViewModel range)
            {
                ReportViewModel = range;
                LocalizationService = new LocalizationService();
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
                var report = new ShiftReport(range) { OnlyActive = false };
                var services = new ServicesManagerService(new ConfigurationService()) { AllowServiceNotInConfig = true, Current = _service };
                typeof(ModuleBase).GetProperty("ServiceManagerService", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(report, services);

                await report.GenerateAsync();

                var shown = report.Shifts.Single();
                Assert.Equal(shift.ShiftId, shown.ShiftId);
                Assert.Equal(145, shown.Expected);
                Assert.Equal(-5, shown.Difference);
                var cash = shown.Counts.Single();
                Assert.Equal(140, cash.Actual);
                Assert.Equal(100, cash.StartCash);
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
            Assert.Equal(-5, ended.Counts[(int)PaymentMethodType.Cash].Difference);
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
        }
    }
}
