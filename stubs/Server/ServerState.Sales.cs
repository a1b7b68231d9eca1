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
        private readonly Dictionary<int, Dictionary<int, decimal>> invoiceStock = new Dictionary<int, Dictionary<int, decimal>>();
        private readonly Dictionary<int, List<RefundDTO>> refunds = new Dictionary<int, List<RefundDTO>>();
        private readonly HashSet<int> pointsNotRefunded = new HashSet<int>();
        #endregion

        #region Handlers

        private void AddSaleHandlers()
        {
            // The built-in payment methods, with the ids of PaymentMethodType.
            foreach (var method in new[] { (PaymentMethodType.Cash, "Cash", PaymentMethodOptionType.Cash), (PaymentMethodType.Card, "Credit card", PaymentMethodOptionType.None), (PaymentMethodType.Deposit, "Deposit", PaymentMethodOptionType.None), (PaymentMethodType.Points, "Points", PaymentMethodOptionType.None) })
            {
                Items(typeof(PaymentMethod))[(int)method.Item1] = new PaymentMethod { Id = (int)method.Item1, Name = method.Item2, Options = method.Item3, IsEnabled = true, IsManager = true, IsClient = true };
            }

            On(ManagerToServiceOpType.ProductPrioritySet, (manager, args) =>
            {
                foreach (var pair in (Dictionary<int, int>)args[0])
                {
                    ((ProductTime)Get<ProductBase>(pair.Key)).UseOrder = pair.Value;
                }

                return null;
            });

            On(ManagerToServiceOpType.ProductOrderInvoice, (manager, args) =>
            {
                var order = (ProductOrder)args[0];
                var invoice = InvoiceOrder(manager, order, (IEnumerable<Payment>)args[1], true);
                orders[order.Id] = new ProductOrderInfo { ProductOrderId = order.Id, UserId = order.UserId, CreatedTime = DateTime.Now, Status = OrderStatus.COMPLETED, Total = invoice.Total, InvoiceId = invoice.Id, InvoiceStatus = invoice.Status, Outstanding = Outstanding(invoice) };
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
                if (info.InvoiceId == null)
                {
                    var invoice = InvoiceOrder(manager, Get<ProductOrder>(info.ProductOrderId), new Payment[0], false);
                    info.InvoiceId = invoice.Id;
                    info.InvoiceStatus = invoice.Status;
                    info.Outstanding = Outstanding(invoice);
                    server.Push(new OrderInvoicedEventArgs { OrderId = info.ProductOrderId, InvoiceId = invoice.Id });
                }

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
                var added = AddPayments(manager, invoice, (IEnumerable<Payment>)args[1]);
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

                if (invoice.IsVoided)
                {
                    throw new InvalidOperationException("The invoice is already voided.");
                }

                // The stock sold comes back; the paid amount is refunded with the refund method, the points paid when asked.
                if (invoiceStock.TryGetValue(invoice.Id, out var sold))
                {
                    foreach (var item in sold)
                    {
                        SetStock(manager, item.Key, StockOf(item.Key) + item.Value, StockTransactionType.Return);
                    }
                }

                var refund = new RefundDTO { CreatedTime = DateTime.Now };
                var paid = invoice.InvoicePayments.Sum(x => x.Amount);
                if (Arg<int?>(args, 1) is int refundMethodId && Find<PaymentMethod>(refundMethodId) != null && paid > 0)
                {
                    refund.PaymentMethodId = refundMethodId;
                    refund.Amount = paid;
                    if (refundMethodId == (int)PaymentMethodType.Deposit)
                    {
                        AddDepositTransaction(manager, invoice.UserId, DepositTransactionType.Credit, paid);
                    }
                }

                if (Arg<bool>(args, 2))
                {
                    refund.Points = invoice.InvoiceLines.Sum(x => x.PointsTotal);
                }
                else
                {
                    pointsNotRefunded.Add(invoice.Id);
                }

                refunds[invoice.Id] = new List<RefundDTO> { refund };
                invoice.IsVoided = true;
                invoice.Status = InvoiceStatus.Refunded;
                invoice.Voids.Add(new InvoiceVoid { Id = ++lastId, InvoiceId = invoice.Id, CreatedTime = refund.CreatedTime });
                Changed(typeof(Invoice), EntityEventType.Updated, invoice);
                server.Push(new UserBalanceEventArgs { UserId = invoice.UserId, Balance = Balance(invoice.UserId) });
                return null;
            });
            On(ManagerToServiceOpType.InvoiceGet, (manager, args) =>
            {
                // An invoice has no payment method of its own: a filter on one keeps the invoices with a payment by it.
                var filters = args.FirstOrDefault() as IEnumerable<Filter>;
                var method = filters?.FirstOrDefault(x => x.PropertyName == nameof(Payment.PaymentMethodId));
                if (method == null)
                {
                    return GenericGet(typeof(Invoice), args.FirstOrDefault(), false);
                }

                var paid = All<Invoice>().Where(x => x.InvoicePayments.Any(p => Compare(p.Payment.PaymentMethodId, method.Value) == 0));
                return Where(paid, new FilterSet(filters.Where(x => x != method)) { Take = (filters as FilterSet)?.Take }).ToList();
            });
            On(ManagerToServiceOpType.InvoiceRefundGet, (manager, args) => refunds.TryGetValue(Get<Invoice>((int)args[0]).Id, out var made) ? made : new List<RefundDTO>());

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
                Changed(typeof(DepositTransaction), EntityEventType.Updated, transaction);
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

            On(ManagerToServiceOpType.PointsBalanceGet, (manager, args) =>
            {
                var users = args.Length > 0 ? new[] { Get<UserMember>((int)args[0]) } : All<UserMember>();
                var balances = users.ToDictionary(user => user.Id, user => PointsBalance(user.Id));
                return args.Length > 0 ? balances.Values.Single() : (object)balances;
            });

            On(ManagerToServiceOpType.StockGet, (manager, args) => args[0] is int productId
                ? (int)StockOf(productId)
                : (object)Where(All<StockTransaction>().GroupBy(x => x.ProductId).Select(x => x.Last()), (IEnumerable<Filter>)args[0]).ToList());
            On(ManagerToServiceOpType.StockGetLogical, (manager, args) => (decimal?)StockOf((int)args[0]));
            On(ManagerToServiceOpType.StockAdd, (manager, args) => SetStock(manager, (int)args[0], StockOf((int)args[0]) + (decimal)args[1], StockTransactionType.Add));
            On(ManagerToServiceOpType.StockRemove, (manager, args) => SetStock(manager, (int)args[0], StockOf((int)args[0]) - (decimal)args[1], StockTransactionType.Remove));
            On(ManagerToServiceOpType.StockSet, (manager, args) => SetStock(manager, (int)args[0], (decimal)args[1], StockTransactionType.Set));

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
        /// Stores the order and makes its invoice in the active shift of the Manager's register: a line for each order line
        /// priced with the product's taxes (prices include tax) and points; the stock it sells is taken and the payments
        /// are added. Refused when the stock, the user's points or deposits do not cover it.
        /// </summary>
        private Invoice InvoiceOrder(ServerDispatcher manager, ProductOrder order, IEnumerable<Payment> payments, bool isNew)
        {
            var lines = order.OrderLines.Where(x => !x.IsDeleted).ToList();
            var sold = new Dictionary<int, decimal>();
            foreach (var line in lines)
            {
                var product = ProductOf(line);
                if (product == null)
                {
                    continue;
                }

                foreach (var need in StockNeeds(product, line.Quantity))
                {
                    sold[need.Key] = (sold.TryGetValue(need.Key, out var amount) ? amount : 0) + need.Value;
                }
            }

            var missing = sold.FirstOrDefault(x => StockOf(x.Key) < x.Value);
            if (missing.Value > 0)
            {
                throw new InvalidOperationException($"The order exceeds the stock of {Get<ProductBase>(missing.Key).Name}.");
            }

            var points = lines.Where(x => x.PayType == OrderLinePayType.Points).Sum(x => x.UnitPointsPrice * (int)x.Quantity);
            if (points > 0 && points > PointsBalance(order.UserId))
            {
                throw new InvalidOperationException("The user's points do not cover the order.");
            }

            CheckDeposits(order.UserId, payments);
            if (isNew)
            {
                GenericAdd(typeof(ProductOrder), order, false, false);
            }

            var register = CurrentRegister(manager);
            var invoice = new Invoice
            {
                UserId = order.UserId,
                ProductOrder = order,
                CreatedById = manager.Operator.Id,
                RegisterId = register?.Id,
                Register = register,
                Shift = register == null ? null : ActiveShift(x => x.RegisterId == register.Id)?.Entity,
            };
            foreach (var line in lines)
            {
                var product = ProductOf(line);
                var byPoints = line.PayType == OrderLinePayType.Points;
                var invoiceLine = line is ProductOLTime ? new InvoiceLineTime() : line is ProductOLTimeFixed ? new InvoiceLineTimeFixed() : new InvoiceLineExtended();
                invoiceLine.Id = ++lastId;
                invoiceLine.ProductName = product?.Name ?? line.ProductName;
                invoiceLine.Quantity = line.Quantity;
                invoiceLine.UnitPrice = line.UnitPrice;
                invoiceLine.TaxRate = product?.Taxes.Where(x => x.IsEnabled).Sum(x => Find<Tax>(x.TaxId)?.Value ?? 0) ?? line.TaxRate;
                invoiceLine.Total = byPoints ? 0 : decimal.Round(line.UnitPrice * line.Quantity, 2);
                invoiceLine.PointsTotal = byPoints ? line.UnitPointsPrice * (int)line.Quantity : 0;
                invoiceLine.PointsAward = !byPoints && product?.Points != null ? product.Points.Value * (int)line.Quantity : 0;
                invoice.InvoiceLines.Add(invoiceLine);
                line.Id = line.Id == 0 ? ++lastId : line.Id;
                line.ProductOrderId = order.Id;
            }

            invoice.Total = invoice.InvoiceLines.Sum(x => x.Total);
            invoice.TaxTotal = invoice.InvoiceLines.Sum(x => x.Total - decimal.Round(x.Total / (1 + x.TaxRate / 100), 2));
            invoice.SubTotal = invoice.Total - invoice.TaxTotal;
            Add(typeof(Invoice), invoice);
            foreach (var item in sold)
            {
                var product = lines.Select(ProductOf).FirstOrDefault(x => x != null && x.Id != item.Key && x.StockProductId == item.Key && x.StockOptions.HasFlag(StockOptionType.UsesStockProduct));
                SetStock(manager, item.Key, StockOf(item.Key) - item.Value, StockTransactionType.Sale, product);
            }

            invoiceStock[invoice.Id] = sold;
            Changed(typeof(Invoice), EntityEventType.Added, invoice);
            AddPayments(manager, invoice, payments);
            server.Push(new UserBalanceEventArgs { UserId = invoice.UserId, Balance = Balance(invoice.UserId) });
            return invoice;
        }

        private ProductBase ProductOf(ProductOL line)
        {
            return line is ProductOLProduct product ? Find<ProductBase>(product.ProductId) : line is ProductOLTime time ? Find<ProductBase>(time.ProductTimeId) : null;
        }

        /// <summary>
        /// The stock a sale of the product takes, by the product whose stock it is: the product's own, the product it takes
        /// its stock from, or for a bundle without stock of its own the stock of its bundled products.
        /// </summary>
        private Dictionary<int, decimal> StockNeeds(ProductBase product, decimal quantity)
        {
            var needs = new Dictionary<int, decimal>();
            if (product is ProductBundle bundle && !bundle.BundleStockOptions.HasFlag(BundleStockOptionType.IsBundleStockControlled))
            {
                foreach (var bundled in bundle.BundledProducts.Select(x => new { Product = Find<ProductBase>(x.ProductId), x.Quantity }).Where(x => x.Product != null))
                {
                    foreach (var need in StockNeeds(bundled.Product, quantity * bundled.Quantity))
                    {
                        needs[need.Key] = (needs.TryGetValue(need.Key, out var amount) ? amount : 0) + need.Value;
                    }
                }
            }
            else if (product.StockOptions.HasFlag(StockOptionType.IsStockControlled))
            {
                var usesStockProduct = product.StockOptions.HasFlag(StockOptionType.UsesStockProduct) && product.StockProductId.HasValue;
                needs[usesStockProduct ? product.StockProductId.Value : product.Id] = quantity * (usesStockProduct ? product.StockProductAmount : 1);
            }

            return needs;
        }

        /// <summary>
        /// The user's points: those awarded by the lines paid with money of the invoices not voided, less those paid, unless
        /// given back when the invoice was voided.
        /// </summary>
        private int PointsBalance(int userId)
        {
            return All<Invoice>().Where(x => x.UserId == userId).Sum(invoice =>
                (invoice.IsVoided ? 0 : invoice.InvoiceLines.Sum(x => x.PointsAward))
                - (!invoice.IsVoided || pointsNotRefunded.Contains(invoice.Id) ? invoice.InvoiceLines.Sum(x => x.PointsTotal) : 0));
        }

        /// <summary>
        /// Refuses payments from the user's deposits that the deposits do not cover.
        /// </summary>
        private void CheckDeposits(int userId, IEnumerable<Payment> payments)
        {
            if (payments.Where(x => x.PaymentMethodId == (int)PaymentMethodType.Deposit).Sum(x => x.Amount) > DepositBalance(userId))
            {
                throw new DepositException("The deposit balance is lower than the amount paid.");
            }
        }

        private List<InvoicePayment> AddPayments(Invoice invoice, IEnumerable<Payment> payments)
        {
            return AddPayments(null, invoice, payments);
        }

        /// <summary>
        /// Adds the payments to the invoice; those paid from the deposits are charged to them. The open order of the invoice
        /// learns what is left to pay.
        /// </summary>
        private List<InvoicePayment> AddPayments(ServerDispatcher manager, Invoice invoice, IEnumerable<Payment> payments)
        {
            CheckDeposits(invoice.UserId, payments);
            var added = payments.Select(payment => (InvoicePayment)Add(typeof(InvoicePayment), new InvoicePayment
            {
                InvoiceId = invoice.Id,
                Amount = payment.Amount,
                Payment = (Payment)Add(typeof(Payment), payment),
            })).ToList();
            added.ForEach(x => invoice.InvoicePayments.Add(x));
            foreach (var payment in added.Where(x => x.Payment.PaymentMethodId == (int)PaymentMethodType.Deposit && x.Amount > 0))
            {
                AddDepositTransaction(manager, invoice.UserId, DepositTransactionType.Charge, payment.Amount);
            }

            invoice.Status = Outstanding(invoice) > 0 ? InvoiceStatus.UnPaid : InvoiceStatus.Paid;
            Changed(typeof(Invoice), EntityEventType.Updated, invoice);
            foreach (var info in orders.Values.Where(x => x.InvoiceId == invoice.Id && x.Status != OrderStatus.COMPLETED))
            {
                info.Outstanding = Outstanding(invoice);
                info.InvoiceStatus = invoice.Status;
                server.Push(new OrderInvoicePaymentEventArgs { OrderId = info.ProductOrderId, Outstanding = info.Outstanding });
            }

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
            var balance = DepositBalance(Get<UserMember>(userId).Id) + (IsCredit(type) ? amount : -amount);
            var transaction = new DepositTransaction { UserId = userId, Type = type, Amount = amount, Balance = balance, CreatedById = manager?.Operator.Id };
            Add(typeof(DepositTransaction), transaction);
            Changed(typeof(DepositTransaction), EntityEventType.Added, transaction);
            server.Push(new UserBalanceEventArgs { UserId = userId, Balance = Balance(userId) });
            return transaction;
        }

        private decimal DepositBalance(int userId)
        {
            return All<DepositTransaction>().Where(x => x.UserId == userId)
                .Sum(x => IsCredit(x.Type) ? x.Amount : -x.Amount);
        }

        /// <summary>
        /// Gets a value indicating whether a transaction of the type raises the deposits.
        /// </summary>
        private static bool IsCredit(DepositTransactionType type)
        {
            return type == DepositTransactionType.Deposit || type == DepositTransactionType.Credit;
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
                PreviousBalance = transaction.Balance - (IsCredit(transaction.Type) ? transaction.Amount : -transaction.Amount),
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

        /// <summary>
        /// Sets the product's stock and records the change; a sale of a product that takes its stock from this one records
        /// the change in the sold product's units too.
        /// </summary>
        private StockTransaction SetStock(ServerDispatcher manager, int productId, decimal amount, StockTransactionType type, ProductBase soldProduct = null)
        {
            var transaction = new StockTransaction { ProductId = productId, Type = type, Amount = Math.Abs(amount - StockOf(productId)), OnHand = amount, CreatedById = manager?.Operator.Id };
            if (soldProduct != null && soldProduct.StockProductAmount > 0)
            {
                transaction.SourceProductId = soldProduct.Id;
                transaction.SourceProductAmount = transaction.Amount / soldProduct.StockProductAmount;
                transaction.SourceProductOnHand = amount / soldProduct.StockProductAmount;
            }

            stock[productId] = amount;
            Add(typeof(StockTransaction), transaction);
            Changed(typeof(StockTransaction), EntityEventType.Added, transaction);
            return transaction;
        }

        /// <summary>
        /// Places an order from the client PC of a host, as a user does there: the order waits to be accepted by an operator.
        /// </summary>
        public ProductOrderInfo PlaceOrder(int hostId, ProductOrder order, int? preferedPaymentMethodId = null, string userNote = null)
        {
            lock (this)
            {
                GenericAdd(typeof(ProductOrder), order, false, false);
                foreach (var line in order.OrderLines)
                {
                    line.Id = ++lastId;
                    line.ProductOrderId = order.Id;
                }

                var total = order.OrderLines.Where(x => x.PayType != OrderLinePayType.Points).Sum(x => decimal.Round(x.UnitPrice * x.Quantity, 2));
                var info = orders[order.Id] = new ProductOrderInfo
                {
                    ProductOrderId = order.Id,
                    UserId = Get<UserMember>(order.UserId).Id,
                    OrderHostId = hostId,
                    CreatedTime = DateTime.Now,
                    Status = OrderStatus.RESERVED,
                    UserNote = userNote,
                    PreferedPaymentMethodId = preferedPaymentMethodId,
                    Total = total,
                    Outstanding = total,
                    Products = order.OrderLines.Select(x => new ProductOrderLineInfo
                    {
                        OrderLineId = x.Id,
                        Name = ProductOf(x)?.Name ?? x.ProductName,
                        Type = x is ProductOLTime ? ProductType.Time : ProductType.Product,
                        PayType = x.PayType,
                        Quantity = x.Quantity,
                    }).ToList(),
                };
                server.Push(new OrderStatusChangeEventArgs { OrderId = order.Id, NewStatus = OrderStatus.RESERVED });
                return info;
            }
        }

        #endregion
    }
}
