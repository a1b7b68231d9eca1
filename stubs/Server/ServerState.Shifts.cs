// Stand-in of the Welvinex server: registers, shifts, money in and out of registers, and the reports made from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.PointOfService;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;

namespace Welvinex.Server.StandIn
{
    public sealed partial class ServerState
    {
        #region Types

        /// <summary>
        /// A shift of an operator on a register; its properties are what shift queries filter on.
        /// </summary>
        private sealed class ShiftRecord
        {
            public Shift Entity { get; set; }
            public int ShiftId => Entity.Id;
            public int RegisterId => Entity.RegisterId;
            public bool IsActive => Entity.IsActive;
            public bool IsEnding => Entity.IsEnding;
            public int OperatorId { get; set; }
            public decimal StartCash { get; set; }
            public DateTime ShiftStart { get; set; }
            public DateTime? ShiftEnd { get; set; }
            public DateTime CreatedTime => ShiftStart;
            public DateTime? EndTime => ShiftEnd;
            public int? EndedById { get; set; }
            public List<ShiftCount> Counts { get; set; } = new List<ShiftCount>();
        }

        #endregion

        #region Fields
        private readonly List<ShiftRecord> shifts = new List<ShiftRecord>();
        #endregion

        #region Handlers

        private void AddShiftHandlers()
        {
            On(ManagerToServiceOpType.RegisterGetCurrent, (manager, args) => CurrentRegister(manager));
            On(ManagerToServiceOpType.RegisterTransactionAdd, (manager, args) => Add(typeof(RegisterTransactionInfo), new RegisterTransactionInfo
            {
                RegisterId = CurrentRegister(manager)?.Id ?? 0,
                ShiftId = RegisterShift(manager)?.ShiftId,
                CreatedById = manager.Operator.Id,
                Type = (RegisterTransactionType)args[0],
                Amount = (decimal)args[1],
                Note = args[2] as string,
                CreatedTime = DateTime.Now,
            }));
            On(ManagerToServiceOpType.RegisterTransactionGet, (manager, args) =>
            {
                var filter = (RegisterTransactionInfoFilter)args[0];
                var found = All<RegisterTransactionInfo>().Where(x => (filter.Type == null || x.Type == filter.Type)
                    && (filter.Start == null || x.CreatedTime >= filter.Start)
                    && (filter.End == null || x.CreatedTime <= filter.End));
                return (filter.Take.HasValue ? found.Take(filter.Take.Value) : found).ToList();
            });

            On(ManagerToServiceOpType.ShiftGetActive, (manager, args) => InfoOf(ActiveShift(x => x.OperatorId == manager.Operator.Id)));
            On(ManagerToServiceOpType.ShiftGetActiveRegister, (manager, args) => InfoOf(RegisterShift(manager)));
            On(ManagerToServiceOpType.ShiftStart, (manager, args) =>
            {
                var register = CurrentRegister(manager) ?? throw new ShiftException(ShiftExceptionErrorCode.NoRegister);
                var active = ActiveShift(x => x.RegisterId == register.Id || x.OperatorId == manager.Operator.Id);
                if (active != null)
                {
                    throw new ShiftException(active.OperatorId == manager.Operator.Id ? ShiftExceptionErrorCode.AlreadyActive : ShiftExceptionErrorCode.AnotherShift);
                }

                var shift = (Shift)Add(typeof(Shift), new Shift { RegisterId = register.Id, IsActive = true });
                shifts.Add(new ShiftRecord { Entity = shift, OperatorId = manager.Operator.Id, StartCash = (decimal)args[0], ShiftStart = DateTime.Now });
                Changed(typeof(Shift), EntityEventType.Added, shift);
                return null;
            });
            On(ManagerToServiceOpType.ShiftEnd, (manager, args) =>
            {
                var record = ShiftOf((int)args[0]);
                record.Entity.IsActive = false;
                record.Entity.IsEnding = false;
                record.ShiftEnd = DateTime.Now;
                record.EndedById = manager.Operator.Id;
                record.Counts = ((IEnumerable<ShiftCount>)args[1]).ToList();
                record.Counts.ForEach(x => x.PaymentMethodName = x.PaymentMethodName ?? Find<PaymentMethod>(x.PaymentMethodId)?.Name);
                Changed(typeof(Shift), EntityEventType.Updated, record.Entity);
                return null;
            });
            On(ManagerToServiceOpType.ShiftLock, (manager, args) => SetShiftEnding((int)args[0], true, ShiftExceptionErrorCode.ShiftEnding));
            On(ManagerToServiceOpType.ShiftUnlock, (manager, args) => SetShiftEnding((int)args[0], false, ShiftExceptionErrorCode.AlreadyUnlocked));
            On(ManagerToServiceOpType.ShiftInfoGet, (manager, args) => Where(shifts, (IEnumerable<Filter>)args[0]).Select(InfoOf).ToList());
            On(ManagerToServiceOpType.ShiftSummaryGet, (manager, args) => Summary(ShiftOfAny((int)args[0]), new ShiftSummaryReport()));
            On(ManagerToServiceOpType.ShiftReportGet, (manager, args) => Where(shifts, (IEnumerable<Filter>)args[0]).Select(record =>
            {
                var register = Find<Register>(record.RegisterId);
                var report = Summary(record, new ShiftReport
                {
                    ShiftId = record.ShiftId,
                    IsActive = record.IsActive,
                    IsEnding = record.IsEnding,
                    ShiftStart = record.ShiftStart,
                    ShiftEnd = record.ShiftEnd,
                    Operator = Find<UserOperator>(record.OperatorId)?.Username,
                    EndedBy = record.EndedById.HasValue ? Find<UserOperator>(record.EndedById.Value)?.Username : null,
                    RegisterNumber = register?.Number ?? 0,
                    RegisterName = register?.Name,
                });
                report.Counts = record.Counts.ToDictionary(x => x.PaymentMethodId);
                return report;
            }).ToList());

            On(ManagerToServiceOpType.PrintXReport, (manager, args) => PrintXReport(manager));
            On(ManagerToServiceOpType.PrintZReport, (manager, args) => throw new FiscalPrinterException("No fiscal printer is attached."));
        }

        #endregion

        #region Functions

        /// <summary>
        /// The register of the Manager's workstation: the one with the MAC address of its connection.
        /// </summary>
        private Register CurrentRegister(ServerDispatcher manager)
        {
            return All<Register>().FirstOrDefault(x => !x.IsDeleted && NormalizeMac(x.MacAddress) == NormalizeMac(manager.MacAddress));
        }

        private ShiftRecord ActiveShift(Func<ShiftRecord, bool> predicate)
        {
            return shifts.FirstOrDefault(x => x.IsActive && predicate(x));
        }

        private ShiftRecord RegisterShift(ServerDispatcher manager)
        {
            var register = CurrentRegister(manager);
            return register == null ? null : ActiveShift(x => x.RegisterId == register.Id);
        }

        private ShiftRecord ShiftOfAny(int shiftId)
        {
            return shifts.FirstOrDefault(x => x.ShiftId == shiftId) ?? throw new ShiftException(ShiftExceptionErrorCode.InvalidShiftId);
        }

        /// <summary>
        /// Gets the shift that is still active; an ended one is refused.
        /// </summary>
        private ShiftRecord ShiftOf(int shiftId)
        {
            var record = ShiftOfAny(shiftId);
            return record.IsActive ? record : throw new ShiftException(ShiftExceptionErrorCode.AlreadyEnded);
        }

        private object SetShiftEnding(int shiftId, bool isEnding, ShiftExceptionErrorCode unchanged)
        {
            var record = ShiftOf(shiftId);
            if (record.IsEnding == isEnding)
            {
                throw new ShiftException(unchanged);
            }

            record.Entity.IsEnding = isEnding;
            Changed(typeof(Shift), EntityEventType.Updated, record.Entity);
            return null;
        }

        private ShiftInfo InfoOf(ShiftRecord record)
        {
            if (record == null)
            {
                return null;
            }

            var name = Find<UserOperator>(record.OperatorId)?.Username;
            return new ShiftInfo
            {
                ShiftId = record.ShiftId,
                OperatorId = record.OperatorId,
                Operator = name,
                CreatedBy = name,
                EndedBy = record.EndedById.HasValue ? Find<UserOperator>(record.EndedById.Value)?.Username : null,
                RegisterName = Find<Register>(record.RegisterId)?.Name,
                ShiftStart = record.ShiftStart,
                IsEnding = record.IsEnding,
            };
        }

        /// <summary>
        /// Fills the summary with the money of the shift: start cash, pay-ins and outs, invoice payments and refunds, deposits
        /// and withdrawals by payment method.
        /// </summary>
        private T Summary<T>(ShiftRecord record, T summary) where T : ShiftSummaryReport
        {
            var transactions = All<RegisterTransactionInfo>().Where(x => x.ShiftId == record.ShiftId).ToList();
            var invoices = All<Invoice>().Where(x => x.Shift?.Id == record.ShiftId).ToList();
            var depositTransactions = All<DepositTransaction>().Where(x => x.CreatedById == record.OperatorId && InPeriod(x.CreatedTime, record.ShiftStart, record.ShiftEnd)).ToList();

            summary.StartCash = record.StartCash;
            summary.PayIns = transactions.Where(x => x.Type == RegisterTransactionType.PayIn).Sum(x => x.Amount);
            summary.PayOuts = transactions.Where(x => x.Type == RegisterTransactionType.PayOut).Sum(x => x.Amount);
            var depositPayments = All<DepositPayment>().Where(x => depositTransactions.Any(t => t.Id == x.DepositTransactionId)).Select(x => (x.PaymentMethodId, x.Amount)).ToList();
            summary.Payments = ByMethod(invoices.SelectMany(x => x.InvoicePayments).Select(x => (x.Payment.PaymentMethodId, x.Amount)).Concat(depositPayments));
            summary.Refunds = ByMethod(invoices.Where(x => refunds.ContainsKey(x.Id)).SelectMany(x => refunds[x.Id]).Where(x => x.PaymentMethodId.HasValue).Select(x => (x.PaymentMethodId.Value, x.Amount)));
            summary.DepositPayments = ByMethod(depositPayments);
            summary.Withdrawals = ByMethod(depositTransactions.Where(x => withdrawalMethods.ContainsKey(x.Id)).Select(x => (withdrawalMethods[x.Id], x.Amount)));
            return summary;
        }

        /// <summary>
        /// Prints the X report, the money of the register's active shift so far, on the first POS printer of the stand-in's
        /// device settings; without a printer it is refused as the fiscal printer's error.
        /// </summary>
        private object PrintXReport(ServerDispatcher manager)
        {
            var record = RegisterShift(manager) ?? throw new ShiftException(ShiftExceptionErrorCode.NoActiveShift);
            var explorer = new PosExplorer();
            var device = explorer.GetDevices().FirstOrDefault(x => x.Type == "PosPrinter") ?? throw new FiscalPrinterException("No printer is attached.");
            var printer = (PosPrinter)explorer.CreateInstance(device);
            var summary = Summary(record, new ShiftSummaryReport());
            printer.Open();
            printer.Claim(1000);
            printer.DeviceEnabled = true;
            try
            {
                printer.PrintNormal(PrinterStation.Receipt, $"X REPORT {Find<Register>(record.RegisterId)?.Name} #{record.ShiftId} {DateTime.Now:g}\n");
                printer.PrintNormal(PrinterStation.Receipt, $"START CASH {summary.StartCash:F2}\nPAY IN {summary.PayIns:F2}\nPAY OUT {summary.PayOuts:F2}\n");
                foreach (var payment in summary.Payments)
                {
                    printer.PrintNormal(PrinterStation.Receipt, $"{Find<PaymentMethod>(payment.Key)?.Name ?? ((PaymentMethodType)payment.Key).ToString()} {payment.Value.Amount:F2}\n");
                }
            }
            finally
            {
                printer.Release();
                printer.Close();
            }

            return null;
        }

        private static IDictionary<int, PaymentSummary> ByMethod(IEnumerable<(int Method, decimal Amount)> amounts)
        {
            return amounts.GroupBy(x => x.Method).ToDictionary(x => x.Key, x => new PaymentSummary { Amount = x.Sum(a => a.Amount) });
        }

        private IEnumerable<Invoice> InvoicesIn(DateTime? start, DateTime? end)
        {
            return All<Invoice>().Where(x => InPeriod(x.CreatedTime, start, end));
        }

        private static bool InPeriod(DateTime? time, DateTime? start, DateTime? end)
        {
            return time.HasValue && (start == null || time >= start) && (end == null || time <= end);
        }

        #endregion
    }
}
