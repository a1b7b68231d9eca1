using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using ServerService;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;

namespace Manager.Services
{
    public partial class WelvinexService
    {
        #region Register

        public async Task<IEnumerable<Register>> RegisterGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.RegisterGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Register>>(operation, 0);
        }

        /// <summary>
        /// Gets the register of this workstation, null when it has none.
        /// </summary>
        public async Task<Register> RegisterGetCurrentAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.RegisterGetCurrent);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<Register>(operation, 0);
        }

        public async Task RegisterAddAsync(Register entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.RegisterAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Register>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task RegisterUpdateAsync(Register entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.RegisterUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Register>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        /// <summary>
        /// Pays money into or out of this workstation's register.
        /// </summary>
        public async Task RegisterTransactionAddAsync(RegisterTransactionType type, decimal amount, string note)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.RegisterTransactionAdd, type, amount, note);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<RegisterTransactionInfo>> RegisterTransactionGetAsync(RegisterTransactionInfoFilter filter)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.RegisterTransactionGet, filter);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<RegisterTransactionInfo>>(operation, 0);
        }

        #endregion

        #region Shift

        /// <summary>
        /// Gets the active shift of the operator, null when there is none.
        /// </summary>
        public async Task<ShiftInfo> GetActiveShiftAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftGetActive);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<ShiftInfo>(operation, 0);
        }

        /// <summary>
        /// Gets the active shift of this workstation's register, null when there is none.
        /// </summary>
        public ShiftInfo GetActiveRegisterShift()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftGetActiveRegister);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<ShiftInfo>(operation, 0);
        }

        public Task<ShiftInfo> GetActiveRegisterShiftAsync()
        {
            return Task.Run(() => GetActiveRegisterShift());
        }

        /// <summary>
        /// Starts a shift of the operator on this workstation's register.
        /// </summary>
        public async Task ShiftStartAsync(decimal startCash)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftStart, startCash);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Ends the shift with the money counted.
        /// </summary>
        public async Task ShiftEndAsync(int shiftId, IEnumerable<ShiftCount> counts)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftEnd, shiftId, counts);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Marks the shift as ending, so that no sale is made in it while its money is counted.
        /// </summary>
        public async Task ShiftLockAsync(int shiftId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftLock, shiftId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task ShiftUnlockAsync(int shiftId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftUnlock, shiftId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<ShiftInfo>> ShiftInfoGetAsync(IEnumerable<Filter> filters)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftInfoGet, filters);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<ShiftInfo>>(operation, 0);
        }

        public async Task<ShiftSummaryReport> ShiftSummaryGetAsync(int shiftId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftSummaryGet, shiftId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<ShiftSummaryReport>(operation, 0);
        }

        #endregion

        #region Report

        public async Task<IEnumerable<ShiftReport>> ShiftReportGetAsync(IEnumerable<Filter> filters)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ShiftReportGet, filters);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<ShiftReport>>(operation, 0);
        }

        public async Task<SaleReport> SaleReportGetAsync(DateTime? start, DateTime? end, int? operatorId, int? registerId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.SaleReportGet, start, end, operatorId, registerId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<SaleReport>(operation, 0);
        }

        public async Task<SaleSummaryReport> SaleSummaryReportGetAsync(DateTime? start, DateTime? end)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.SaleSummaryReportGet, start, end);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<SaleSummaryReport>(operation, 0);
        }

        /// <summary>
        /// Prints the fiscal X report (the day's totals so far).
        /// </summary>
        public async Task PrintXReportAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PrintXReport);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Prints the fiscal Z report, which closes the fiscal day.
        /// </summary>
        public async Task PrintZReportAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PrintZReport);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region ProductGroup

        public async Task<IEnumerable<ProductGroup>> ProductGroupGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ProductGroupGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<ProductGroup>>(operation, 0);
        }

        public async Task ProductGroupAddAsync(ProductGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ProductGroupAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<ProductGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        #endregion

        #region PresetTimeSale

        public async Task<IEnumerable<PresetTimeSale>> PresetTimeSaleGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<PresetTimeSale>>(operation, 0);
        }

        public async Task PresetTimeSaleAddAsync(PresetTimeSale entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<PresetTimeSale>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task PresetTimeSaleUpdateAsync(PresetTimeSale entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<PresetTimeSale>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task PresetTimeSaleRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<PresetTimeSaleMoney>> PresetTimeSaleMoneyGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleMoneyGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<PresetTimeSaleMoney>>(operation, 0);
        }

        public async Task PresetTimeSaleMoneyAddAsync(PresetTimeSaleMoney entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleMoneyAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<PresetTimeSaleMoney>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task PresetTimeSaleMoneyUpdateAsync(PresetTimeSaleMoney entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleMoneyUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<PresetTimeSaleMoney>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task PresetTimeSaleMoneyRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PresetTimeSaleMoneyRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Tax / MonetaryUnit

        public async Task<IEnumerable<Tax>> TaxGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.TaxGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Tax>>(operation, 0);
        }

        /// <summary>
        /// Adds or updates the taxes; the ids the server assigned are set on the given entities.
        /// </summary>
        public async Task TaxUpdateAsync(IEnumerable<Tax> entitySet)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.TaxUpdate, entitySet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            SyncEntities(entitySet, GetProtoResult<IEnumerable<Tax>>(operation, 0));
        }

        public async Task<IEnumerable<MonetaryUnit>> MonetaryUnitGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.MonetaryUnitGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<MonetaryUnit>>(operation, 0);
        }

        /// <summary>
        /// Adds or updates the monetary units; the ids the server assigned are set on the given entities.
        /// </summary>
        public async Task MonetaryUnitUpdateAsync(IEnumerable<MonetaryUnit> entitySet)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.MonetaryUnitUpdate, entitySet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            SyncEntities(entitySet, GetProtoResult<IEnumerable<MonetaryUnit>>(operation, 0));
        }

        /// <summary>
        /// Copies the values the server assigned onto the entities sent, matched by position.
        /// </summary>
        private void SyncEntities(IEnumerable<EntityBase> entitySet, IEnumerable<EntityBase> results)
        {
            foreach (var pair in results.Zip(entitySet, (result, entity) => new { result, entity }))
            {
                pair.result.SyncEntity(pair.entity, propertiesSet);
            }
        }

        #endregion

        #region Stock / PaymentMethod

        /// <summary>
        /// Gets the stock level of every product.
        /// </summary>
        public Task<IEnumerable<StockTransaction>> StockGetAsync()
        {
            return Task.Run(() => StockGet(Filter.Default));
        }

        public async Task<IEnumerable<PaymentMethod>> PaymentMethodGetAsync(CancellationToken cancellation)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PaymentMethodGet);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<IEnumerable<PaymentMethod>>(operation, 0);
        }

        #endregion
    }
}
