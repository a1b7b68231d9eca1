using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Manager.ViewModels;
using Microsoft.PointOfService;
using POSDeviceService;
using ServerService;
using SharedLib;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.Sales
{
    /// <summary>
    /// The sales jobs through the service calls the sales area makes, against the server stand-in.
    /// </summary>
    public class SalesTests : StandInTestsBase, IAsyncLifetime
    {
        private const int CASH = (int)PaymentMethodType.Cash;

        private readonly UserMember _user = new UserMember { Username = "alice" };
        private readonly Product _cola = new Product { Name = "Cola", Price = 2.5m, StockOptions = StockOptionType.Stock };
        private readonly Product _chips = new Product { Name = "Chips", Price = 4m };

        public async Task InitializeAsync()
        {
            await _service.TaxUpdateAsync(new[] { new Tax { Name = "VAT", Value = 25 } });
            _cola.Taxes.Add(new ProductTax { TaxId = (await _service.TaxGetAsync()).Single().Id, IsEnabled = true });
            await _service.ProductAddAsync(_cola);
            await _service.ProductAddAsync(_chips);
            await _service.UserCreateAsync(_user);
            await _service.StockSetAsync(_cola.Id, 10);
        }

        public Task DisposeAsync() => Task.CompletedTask;

        private ProductOrder Order(params (ProductBase Product, decimal Quantity)[] lines)
        {
            var order = new ProductOrder { UserId = _user.Id };
            foreach (var line in lines)
            {
                order.OrderLines.Add(new ProductOLProduct { ProductId = line.Product.Id, ProductName = line.Product.Name, Quantity = line.Quantity, UnitPrice = line.Product.Price, UserId = _user.Id });
            }

            return order;
        }

        private static Payment[] Pay(decimal amount, int method = CASH) => new[] { new Payment { PaymentMethodId = method, Amount = amount, AmountReceived = amount } };

        private async Task<Invoice> InvoiceAsync(int id) => (await _service.InvoiceGetAsync(new FilterSet { new Filter("Id", id) }, true)).Single();

        [Fact]
        public async Task AnOrderOfTwoProductsPaidInCashIsInvoicedWithItsTaxesLowersTheStockAndPrintsItsReceipt()
        {
            var invoice = await _service.ProductOrderInvoiceAsync(Order((_cola, 2), (_chips, 1)), Pay(9m), true);

            Assert.Equal(9m, invoice.Total);
            Assert.Equal(1m, invoice.TaxTotal);
            Assert.Equal(InvoiceStatus.Paid, (await InvoiceAsync(invoice.Id)).Status);
            Assert.Equal(new[] { "Cola", "Chips" }, invoice.InvoiceLines.Select(x => x.ProductName));
            Assert.Equal(8m, await _service.StockGetAsync(_cola.Id));

            var printer = new POSNETDevicePrinter(new PosPrinter(), new POSNETDiscoveryService());
            await printer.OpenAsync();
            await printer.ClaimAsync();
            printer.DeviceEnabled = true;
            printer.Print(new InvoiceReceiptViewModel
            {
                Id = invoice.Id,
                Total = invoice.Total,
                InvoiceLines = invoice.InvoiceLines.Select(x => new InvoiceReceiptLineViewModel { ProductName = x.ProductName, Quantity = x.Quantity, UnitPrice = x.UnitPrice, Total = x.Total }).ToList(),
            }.ToString());

            var printed = ((PosPrinter)((IPOSNETDevice)printer).Device).Printed.Single().Value;
            Assert.Contains("Chips 4.00", printed);
            Assert.Contains("9.00", printed);
        }

        [Fact]
        public async Task ASaleBeyondTheStockOrTheDepositsIsRefusedAndChangesNothing()
        {
            await Assert.ThrowsAsync<InvalidOperationException>(() => _service.ProductOrderInvoiceAsync(Order((_cola, 11)), Pay(27.5m), true));
            await Assert.ThrowsAsync<DepositException>(() => _service.ProductOrderInvoiceAsync(Order((_chips, 1)), Pay(4m, (int)PaymentMethodType.Deposit), true));

            Assert.Equal(10m, await _service.StockGetAsync(_cola.Id));
            Assert.Empty(await _service.InvoiceGetAsync(new FilterSet(), true));
        }

        [Fact]
        public async Task APaymentOfLessThanTheTotalLeavesTheInvoiceUnpaidUntilTheRestIsPaid()
        {
            var invoice = await _service.ProductOrderInvoiceAsync(Order((_chips, 2)), Pay(5m), true);
            Assert.Equal(InvoiceStatus.UnPaid, invoice.Status);
            Assert.Equal(-3m, (await _service.UserBalanceGetAsync(_user.Id)).Balance);

            await _service.InvoicePaymentAsync(invoice.Id, Pay(3m));

            Assert.Equal(InvoiceStatus.Paid, (await InvoiceAsync(invoice.Id)).Status);
        }

        [Fact]
        public async Task ADepositRaisesTheBalanceAndItsVoidLowersItAgain()
        {
            var deposit = await _service.DepositAddAsync(_user.Id, 50m, CASH, true);
            Assert.Equal(50m, await _service.DepositBalanceGetAsync(_user.Id));

            await _service.DepositVoidAsync(deposit.Id, 50m, CASH, true);

            Assert.Equal(0m, await _service.DepositBalanceGetAsync(_user.Id));
            Assert.True((await _service.DepositTransactionInfoGetAsync(deposit.DepositTransactionId)).IsVoided);
        }

        [Fact]
        public async Task ClosingABalanceSettlesTheOpenInvoicesFromTheDepositsOrIsRefusedWholeWhenTheyDoNotCoverIt()
        {
            await _service.DepositAddAsync(_user.Id, 5m, CASH, true);
            var first = await _service.ProductOrderInvoiceAsync(Order((_chips, 1)), new Payment[0], true);
            var second = await _service.ProductOrderInvoiceAsync(Order((_cola, 2)), new Payment[0], true);

            await Assert.ThrowsAsync<DepositException>(() => _service.UserCloseBalanceAsync(_user.Id, Pay(9m, (int)PaymentMethodType.Deposit), new[] { first.Id, second.Id }));
            Assert.Equal(5m, await _service.DepositBalanceGetAsync(_user.Id));
            Assert.Equal(InvoiceStatus.UnPaid, (await InvoiceAsync(first.Id)).Status);

            await _service.DepositAddAsync(_user.Id, 15m, CASH, true);
            await _service.UserCloseBalanceAsync(_user.Id, Pay(9m, (int)PaymentMethodType.Deposit), new[] { first.Id, second.Id });

            Assert.Equal(InvoiceStatus.Paid, (await InvoiceAsync(first.Id)).Status);
            Assert.Equal(InvoiceStatus.Paid, (await InvoiceAsync(second.Id)).Status);
            Assert.Equal(11m, await _service.DepositBalanceGetAsync(_user.Id));
        }

        [Fact]
        public async Task AVoidedInvoiceGivesItsStockBackAndRefundsItsPayment()
        {
            var invoice = await _service.ProductOrderInvoiceAsync(Order((_cola, 4)), Pay(10m), true);

            await _service.InvoiceVoidAsync(invoice.Id, CASH, true, true);

            Assert.True((await InvoiceAsync(invoice.Id)).IsVoided);
            Assert.Equal(10m, await _service.StockGetAsync(_cola.Id));
            Assert.Equal(10m, (await _service.InvoiceRefundGetAsync(invoice.Id)).Single().Amount);
            await Assert.ThrowsAsync<InvalidOperationException>(() => _service.InvoiceVoidAsync(invoice.Id, CASH, true, true));
        }

        [Fact]
        public async Task StockIsSetAddedAndRemovedAndReadBackWithItsTransactions()
        {
            await _service.StockAddAsync(_cola.Id, 5);
            await _service.StockRemoveAsync(_cola.Id, 2);

            Assert.Equal(13m, (await _service.StockGetAsync(new FilterSet { new Filter("ProductId", _cola.Id) })).Single().OnHand);
            var transactions = await _service.StockTransactionGetAsync(new FilterSet { new Filter("ProductId", _cola.Id) });
            Assert.Equal(new[] { StockTransactionType.Set, StockTransactionType.Add, StockTransactionType.Remove }, transactions.Select(x => x.Type).ToArray());
            Assert.Equal(new[] { 10m, 5m, 2m }, transactions.Select(x => x.Amount));
        }

        [Fact]
        public async Task AClientOrderIsAcceptedPaidAndCompleted()
        {
            var host = new HostComputer { Name = "PC-1", Number = 1 };
            await _service.HostAddAsync(host);
            var events = new List<OrderEventArgsBase>();
            _service.OrderEvent += (sender, e) => { lock (events) events.Add(e); };

            var placed = _server.State.PlaceOrder(host.Id, Order((_cola, 1), (_chips, 1)), CASH, "At the window");
            Assert.Equal(OrderStatus.RESERVED, (await _service.ProductOrderOpenInfoGetAsync()).Single().Status);

            var accepted = await _service.ProductOrderAcceptAsync(placed.ProductOrderId);
            Assert.Equal(6.5m, (await InvoiceAsync(accepted.InvoiceId)).Total);
            Assert.Equal(9m, await _service.StockGetAsync(_cola.Id));
            await _service.InvoicePaymentAsync(accepted.InvoiceId, Pay(6.5m));
            var info = await _service.ProductOrderOpenInfoGetAsync(placed.ProductOrderId);
            Assert.Equal((OrderStatus.ACCEPTED, 0m), (info.Status, info.Outstanding));

            await _service.ProductOrderCompleAsync(placed.ProductOrderId);

            Assert.Empty(await _service.ProductOrderOpenInfoGetAsync());
            await Task.Delay(500);
            lock (events)
            {
                Assert.Contains(events, e => e is OrderStatusChangeEventArgs change && change.NewStatus == OrderStatus.COMPLETED);
                Assert.Contains(events, e => e is OrderInvoicedEventArgs invoiced && invoiced.InvoiceId == accepted.InvoiceId);
            }
        }
    }
}
