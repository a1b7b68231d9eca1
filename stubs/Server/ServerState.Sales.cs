// Stand-in of the Welvinex server: sales, invoices, orders, deposits, stock and settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ServerService;
using ServerService.Reporting;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Dispatcher.Exceptions;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Fields
        private readonly Dictionary<int, ProductOrderInfo> orders = new Dictionary<int, ProductOrderInfo>();
        private readonly Dictionary<int, decimal> stock = new Dictionary<int, decimal>();
        private readonly HashSet<int> voidedDeposits = new HashSet<int>();
        private readonly Dictionary<int, int> withdrawalMethods = new Dictionary<int, int>();
        #endregion

        #region Handlers

        private void AddSaleHandlers()
        {
            On(ManagerToServiceOpType.ProductPrioritySet, (manager, args) =>
            {
                foreach (var pair in (Dictionary<int, int>)args[0])
                {
                    Get<ProductBase>(pair.Key).DisplayOrder = pair.Value;
                }

                return null;
            });

            On(ManagerToServiceOpType.ProductOrderInvoice, (manager, args) =>
            {
                var order = (ProductOrder)GenericAdd(typeof(ProductOrder), args[0], false, false);
                var invoice = AddInvoice(manager, 0, order, (IEnumerable<Payment>)args[1]);
                orders[order.Id] = new ProductOrderInfo { ProductOrderId = order.Id, CreatedTime = DateTime.Now, Status = OrderStatus.COMPLETED, Total = invoice.Total, InvoiceId = invoice.Id, InvoiceStatus = invoice.Status };
                return invoice;
            });
            On(ManagerToServiceOpType.ProductOrderOpenInfoGet, (manager, args) => args.Length > 0
                ? OrderInfo((int)args[0])
                : (object)orders.Values.Where(x => x.Status != OrderStatus.COMPLETED && x.Status != OrderStatus.CANCELED).ToList());
            On(ManagerToServiceOpType.ProductOrderCancel, (manager, args) => SetOrderStatus((int)args[0], OrderStatus.CANCELED));
            On(ManagerToServiceOpType.ProductOrderCompleteOrder, (manager, args) => SetOrderStatus((int)args[0], OrderStatus.COMPLETED));
            On(ManagerToServiceOpType.ProductOrderAccept, (manager, args) =>
            {
                var info = OrderInfo((int)args[0]);
                info.InvoiceId = info.InvoiceId ?? AddInvoice(manager, info.UserId, Get<ProductOrder>(info.ProductOrderId), new Payment[0]).Id;
                SetOrderStatus(info.ProductOrderId, OrderStatus.ACCEPTED);
                return new ProductOrderAcceptResult { InvoiceId = info.InvoiceId.Value };
            });
            On(ManagerToServiceOpType.ProductOrderLineUpdateState, (manager, args) =>
            {
                foreach (var state in (IEnumerable<OrderLineState>)args[0])
                {
                    foreach (var info in orders.Values)
                    {
                        foreach (var line in info.Products.Where(x => x.OrderLineId == state.OrderLineId))
                        {
                            line.IsDelivered = state.IsDelivered;
                            line.DeliveredQuantity = state.DeliveredQuantity;
                            info.IsDelivered = info.Products.All(x => x.IsDelivered);
                            server.Push(new OrderDeliveredArgs { OrderId = info.ProductOrderId, IsDelivered = info.IsDelivered, States = new List<OrderLineState> { state } });
                        }
                    }
                }

                return null;
            });

            On(ManagerToServiceOpType.InvoicePayment, (manager, args) =>
            {
                var invoice = Get<Invoice>((int)args[0]);
                var added = AddPayments(invoice, (IEnumerable<Payment>)args[1]);
                server.Push(new UserBalanceEventArgs { UserId = invoice.UserId, Balance = Balance(invoice.UserId) });
                return added;
            });
            On(ManagerToServiceOpType.InvoiceVoid, (manager, args) =>
            {
                var invoice = Get<Invoice>((int)args[0]);
                if (invoice.Shift != null && !invoice.Shift.IsActive)
                {
                    throw new AccessDeniedException("VoidClosedShiftInvoices");
                }

                invoice.IsVoided = true;
                invoice.Status = InvoiceStatus.Refunded;
                invoice.Voids.Add(new InvoiceVoid { Id = ++lastId, InvoiceId = invoice.Id });
                Changed(typeof(Invoice), EntityEventType.Updated, invoice);
                server.Push(new UserBalanceEventArgs { UserId = invoice.UserId, Balance = Balance(invoice.UserId) });
                return null;
            });
            On(ManagerToServiceOpType.InvoiceRefundGet, (manager, args) => Get<Invoice>((int)args[0]).Voids.Select(x => new RefundDTO()).ToList());

            On(ManagerToServiceOpType.DepositAdd, (manager, args) =>
            {
                var transaction = AddDepositTransaction(manager, (int)args[0], DepositTransactionType.Deposit, (decimal)args[1]);
                var payment = new DepositPayment { DepositTransactionId = transaction.Id, PaymentMethodId = (int)args[2], Amount = (decimal)args[1], AmountReceived = (decimal)args[1] };
                return Add(typeof(DepositPayment), payment);
            });
            On(ManagerToServiceOpType.DepositWithdraw, (manager, args) =>
            {
                if ((decimal)args[1] > DepositBalance((int)args[0]))
                {
                    throw new DepositException("The deposit balance is lower than the amount withdrawn.");
                }

                var transaction = AddDepositTransaction(manager, (int)args[0], DepositTransactionType.Withdraw, (decimal)args[1]);
                withdrawalMethods[transaction.Id] = (int)args[2];
                return transaction;
            });
            On(ManagerToServiceOpType.DepositVoid, (manager, args) =>
            {
                var payment = Get<DepositPayment>((int)args[0]);
                var transaction = Get<DepositTransaction>(payment.DepositTransactionId);
                if (!voidedDeposits.Add(transaction.Id))
                {
                    throw new DepositException("The deposit is already voided.");
                }

                transaction.ModifiedTime = DateTime.Now;
                var refund = AddDepositTransaction(manager, transaction.UserId, DepositTransactionType.Withdraw, (decimal)args[1]);
                withdrawalMethods[refund.Id] = Arg<int?>(args, 2) ?? payment.PaymentMethodId;
                return null;
            });
            On(ManagerToServiceOpType.DepositBalanceGet, (manager, args) => args.Length > 0
                ? DepositBalance((int)args[0])
                : (object)All<UserMember>().ToDictionary(user => user.Id, user => DepositBalance(user.Id)));
            On(ManagerToServiceOpType.DepositTransactionInfoGet, (manager, args) =>
            {
                if (args[0] is int id)
                {
                    return DepositInfo(Get<DepositTransaction>(id));
                }

                var filter = (DepositTransactionInfoFilter)args[0];
                var found = All<DepositTransaction>().Where(x => (filter.UserId == null || x.UserId == filter.UserId)
                    && (filter.CreatedById == null || x.CreatedById == filter.CreatedById)
                    && (filter.Type == null || x.Type == filter.Type)
                    && (filter.Start == null || x.CreatedTime >= filter.Start)
                    && (filter.End == null || x.CreatedTime <= filter.End));
                return (filter.Take.HasValue ? found.Take(filter.Take.Value) : found).Select(DepositInfo).ToList();
            });

            // Points are awarded by time and sales the stand-in does not bill, so every balance is zero.
            On(ManagerToServiceOpType.PointsBalanceGet, (manager, args) =>
            {
                var users = args.Length > 0 ? new[] { Get<UserMember>((int)args[0]) } : All<UserMember>();
                var balances = users.ToDictionary(user => user.Id, user => 0);
                return args.Length > 0 ? balances.Values.Single() : (object)balances;
            });

            On(ManagerToServiceOpType.StockGet, (manager, args) => args[0] is int productId
                ? (int)StockOf(productId)
                : (object)Where(All<StockTransaction>().GroupBy(x => x.ProductId).Select(x => x.Last()), (IEnumerable<Filter>)args[0]).ToList());
            On(ManagerToServiceOpType.StockGetLogical, (manager, args) => (decimal?)StockOf((int)args[0]));
            On(ManagerToServiceOpType.StockAdd, (manager, args) => SetStock((int)args[0], StockOf((int)args[0]) + (decimal)args[1]));
            On(ManagerToServiceOpType.StockRemove, (manager, args) => SetStock((int)args[0], StockOf((int)args[0]) - (decimal)args[1]));
            On(ManagerToServiceOpType.StockSet, (manager, args) => SetStock((int)args[0], (decimal)args[1]));

            On(ManagerToServiceOpType.SettingGet, (manager, args) =>
            {
                if (args[0] is IEnumerable<Filter> filters)
                {
                    return Where(All<Setting>(), filters).ToList();
                }

                var setting = All<Setting>().FirstOrDefault(x => x.Key == (string)args[0]);
                return new object[] { setting != null, setting?.Value };
            });
            On(ManagerToServiceOpType.SettingSet, (manager, args) =>
            {
                var setting = All<Setting>().FirstOrDefault(x => x.Key == (string)args[0]) ?? (Setting)Add(typeof(Setting), new Setting { Key = (string)args[0] });
                setting.Value = args[1] as string;
                Changed(typeof(Setting), EntityEventType.Updated, setting);
                return null;
            });
            On(ManagerToServiceOpType.UserAttributeSetValue, (manager, args) =>
            {
                var attributeId = args[1] is int id ? id : All<Welvinex.DAL.Entities.Attribute>().First(x => x.Name == (string)args[1]).Id;
                var value = All<UserAttribute>().FirstOrDefault(x => x.UserId == (int)args[0] && x.AttributeId == attributeId)
                    ?? (UserAttribute)Add(typeof(UserAttribute), new UserAttribute { UserId = Get<UserMember>((int)args[0]).Id, AttributeId = attributeId });
                value.Value = args[2] as string;
                return null;
            });
        }

        #endregion

        #region Functions

        /// <summary>
        /// Makes an invoice of the order, in the active shift of the Manager's register, paid with the payments.
        /// </summary>
        private Invoice AddInvoice(ServerDispatcher manager, int userId, ProductOrder order, IEnumerable<Payment> payments)
        {
            var register = CurrentRegister(manager);
            var invoice = new Invoice
            {
                UserId = userId,
                ProductOrder = order,
                CreatedById = manager.Operator.Id,
                RegisterId = register?.Id,
                Shift = register == null ? null : ActiveShift(x => x.RegisterId == register.Id)?.Entity,
                Total = payments.Sum(x => x.Amount),
            };
            Add(typeof(Invoice), invoice);
            AddPayments(invoice, payments);
            return invoice;
        }

        private List<InvoicePayment> AddPayments(Invoice invoice, IEnumerable<Payment> payments)
        {
            var added = payments.Select(payment => (InvoicePayment)Add(typeof(InvoicePayment), new InvoicePayment
            {
                InvoiceId = invoice.Id,
                Amount = payment.Amount,
                Payment = (Payment)Add(typeof(Payment), payment),
            })).ToList();
            added.ForEach(x => invoice.InvoicePayments.Add(x));
            invoice.Status = Outstanding(invoice) > 0 ? InvoiceStatus.UnPaid : InvoiceStatus.Paid;
            Changed(typeof(Invoice), EntityEventType.Updated, invoice);
            return added;
        }

        private static decimal Outstanding(Invoice invoice)
        {
            return invoice.IsVoided ? 0 : invoice.Total - invoice.InvoicePayments.Sum(x => x.Amount);
        }

        private ProductOrderInfo OrderInfo(int orderId)
        {
            return orders.TryGetValue(orderId, out var info) ? info : throw new KeyNotFoundException($"No order has the id {orderId}.");
        }

        private object SetOrderStatus(int orderId, OrderStatus status)
        {
            OrderInfo(orderId).Status = status;
            server.Push(new OrderStatusChangeEventArgs { OrderId = orderId, NewStatus = status });
            return null;
        }

        private DepositTransaction AddDepositTransaction(ServerDispatcher manager, int userId, DepositTransactionType type, decimal amount)
        {
            var balance = DepositBalance(Get<UserMember>(userId).Id) + (type == DepositTransactionType.Deposit ? amount : -amount);
            var transaction = new DepositTransaction { UserId = userId, Type = type, Amount = amount, Balance = balance, CreatedById = manager.Operator.Id };
            Add(typeof(DepositTransaction), transaction);
            server.Push(new UserBalanceEventArgs { UserId = userId, Balance = Balance(userId) });
            return transaction;
        }

        private decimal DepositBalance(int userId)
        {
            return All<DepositTransaction>().Where(x => x.UserId == userId)
                .Sum(x => x.Type == DepositTransactionType.Deposit || x.Type == DepositTransactionType.Credit || x.Type == DepositTransactionType.Recharge || x.Type == DepositTransactionType.Opening ? x.Amount : -x.Amount);
        }

        private DepositTransactionInfo DepositInfo(DepositTransaction transaction)
        {
            var payment = All<DepositPayment>().FirstOrDefault(x => x.DepositTransactionId == transaction.Id);
            return new DepositTransactionInfo
            {
                UserId = transaction.UserId,
                Username = Find<UserMember>(transaction.UserId)?.Username,
                Type = transaction.Type,
                Amount = transaction.Amount,
                PreviousBalance = transaction.Balance - (transaction.Type == DepositTransactionType.Deposit ? transaction.Amount : -transaction.Amount),
                CurrentBalance = transaction.Balance,
                CurrentTransactionId = transaction.Id,
                CurrentTransactionType = transaction.Type,
                CurrentTransactionDate = transaction.CreatedTime,
                CreatedById = transaction.CreatedById,
                DepositPaymentId = payment?.Id,
                PaymentMethodId = payment?.PaymentMethodId,
                IsVoided = voidedDeposits.Contains(transaction.Id),
                VoidedDate = voidedDeposits.Contains(transaction.Id) ? transaction.ModifiedTime : null,
            };
        }

        private decimal StockOf(int productId)
        {
            return stock.TryGetValue(Get<ProductBase>(productId).Id, out var amount) ? amount : 0;
        }

        private StockTransaction SetStock(int productId, decimal amount)
        {
            stock[productId] = amount;
            var transaction = (StockTransaction)Add(typeof(StockTransaction), new StockTransaction { ProductId = productId });
            Changed(typeof(StockTransaction), EntityEventType.Added, transaction);
            return transaction;
        }

        #endregion
    }
}
