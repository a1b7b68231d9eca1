/*
 * Forwards sales requests to a remote service through Dispatcher and hands the replies back to the
 * caller. Nearly every method follows one sequence: ThrowIfInvalidDispatcher, CreateSyncOperation
 * with CommandType.Sales, an operation type and the call's arguments, start, wait for completion,
 * then read reply slot 0, either by casting operation.Data to object[] or through GetProtoResult.
 * Writes that get an entity back copy its values onto the caller's object with SyncEntity and the
 * shared propertiesSet. Most Async methods wrap the blocking version in Task.Run, a few await
 * StartAsync and WaitCompleteAsync instead, and order, invoice and deposit money operations set
 * _fiscalTransactionTimeout before starting.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models.InputModel;
using ServerService;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using SharedLib.Extensions;
using Filter = System.Linq.Expressions.Filter;
using System.Threading.Tasks;
using Welvinex.Web.Api.Models;
using ServerService.Reporting;
using SharedLib;

namespace Manager.Services
{
    public partial class WelvinexService : PropertyChangedBase, IRemoteWelvinexService
    {
        #region Product

        /// <summary>
        /// Sends the whole group and blocks until the operation completes; the reply is not read,
        /// so values the service assigns are not copied back onto entity.
        /// </summary>
        public void ProductGroupUpdate(ProductGroup entity) {
            // Checked first so that no operation is created when the dispatcher check throws.
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductGroupUpdate,
                entity);
            // StartEx only launches the operation; WaitCompleteEx is what makes this method return
            // after the service has finished, so dropping it would let callers proceed before the
            // update is applied.
            operation.StartEx();
            operation.WaitCompleteEx();
        }
        /// <summary>
        /// Runs the blocking call on a thread-pool thread; an exception from the dispatcher check
        /// or the operation is carried by the returned Task instead of being thrown at the call
        /// site.
        /// </summary>
        public Task ProductGroupUpdateAsync(ProductGroup entity) {
            return Task.Run(() => { ProductGroupUpdate(entity); });
        }

        /// <summary>
        /// Removal is keyed by id alone and, like the update, reads nothing back.
        /// </summary>
        public void ProductGroupRemove(int entityId) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductGroupRemove,
                entityId);
            operation.StartEx();
            operation.WaitCompleteEx();
        }
        public Task ProductGroupRemoveAsync(int entityId) {
            return Task.Run(() => { ProductGroupRemove(entityId); });
        }

        /// <summary>
        /// Sends no argument besides the operation type, so no filtering is requested; the list is
        /// read from reply slot 0 by GetProtoResult.
        /// </summary>
        public IEnumerable<BillProfile> BillProfileGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.RepBillProfileGet);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<IEnumerable<BillProfile>>(operation, 0);
        }

        public Task<IEnumerable<BillProfile>> BillProfileGetAsync()
        {
            return Task.Run(() => BillProfileGet());
        }

        /// <summary>
        /// The caller's entity is sent and then updated in place from the service's copy, so fields
        /// filled in remotely become visible on the object the caller already holds.
        /// </summary>
        public void BillProfileAdd(BillProfile entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.RepBillProfileAdd,
                entity);
            operation.StartEx();
            // After completion the profile in Data[0] is synced onto entity; if the reply were
            // read before this wait, Data would not yet hold it.
            operation.WaitCompleteEx();

            ((BillProfile)((object[])operation.Data)[0]).SyncEntity(entity, propertiesSet);
        }

        public Task BillProfileAddAsync(BillProfile entity)
        {
            return Task.Run(() => { BillProfileAdd(entity); });
        }

        /// <summary>
        /// Same round trip as BillProfileAdd with the update operation type, again syncing the
        /// returned profile onto the caller's instance.
        /// </summary>
        public void BillProfileUpdate(BillProfile entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.RepBillProfileUpdate,
                entity);
            operation.StartEx();
            operation.WaitCompleteEx();

            ((BillProfile)((object[])operation.Data)[0]).SyncEntity(entity, propertiesSet);
        }

        public Task BillProfileUpdateAsync(BillProfile entity)
        {
            return Task.Run(() => { BillProfileUpdate(entity); });
        }

        /// <summary>
        /// Removal by id with no result read back.
        /// </summary>
        public void BillProfileRemove(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.RepBillProfileRemove,
                entityId);
            operation.StartEx();
            operation.WaitCompleteEx();
        }

        public Task BillProfileRemoveAsync(int entityId)
        {
            return Task.Run(() => { BillProfileRemove(entityId); });
        }

        #endregion

        #region ProductBase
        /// <summary>
        /// Convenience overload that delegates with Filter.Default, so the no-argument and filtered
        /// requests share one code path.
        /// </summary>
        public IEnumerable<ProductBase> ProductGet() {
            return ProductGet(Filter.Default);
        }
        public Task<IEnumerable<ProductBase>> ProductGetAsync() {
            return Task.Run(() => ProductGet());
        }

        /// <summary>
        /// Sends the filter collection as the single argument; the overload taking an int below
        /// uses the same ProductGet operation type, and the two requests differ only in the
        /// argument passed.
        /// </summary>
        public IEnumerable<ProductBase> ProductGet(IEnumerable<Filter> filters) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductGet,
                filters);
            operation.StartEx();
            operation.WaitCompleteEx();
            return this.GetProtoResult<IEnumerable<ProductBase>>(operation, 0);
        }
        /// <summary>
        /// Returns a single ProductBase from reply slot 0 rather than a collection, even though the
        /// operation type matches the filtered overload.
        /// </summary>
        public ProductBase ProductGet(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductGet,
                entityId);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<ProductBase>(operation, 0);
        }
        public Task<ProductBase> ProductGetAsync(int entityId)
        {
            return Task.Run(() => ProductGet(entityId));
        }

        /// <summary>
        /// Same delegation pattern as ProductGet(), using Filter.Default for the basic variant.
        /// </summary>
        public IEnumerable<ProductBase> ProductGetBasic() {
            return ProductGetBasic(Filter.Default);
        }

        public Task<IEnumerable<ProductBase>> ProductGetBasicAsync() {
            return Task.Run(() => ProductGetBasic());
        }

        /// <summary>
        /// Identical to ProductGet(filters) except for the ProductGetBasic operation type; the
        /// result still comes back as ProductBase items.
        /// </summary>
        public IEnumerable<ProductBase> ProductGetBasic(IEnumerable<Filter> filters)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductGetBasic,
                filters);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<IEnumerable<ProductBase>>(operation, 0);
        }
        /// <summary>
        /// Adds a product and then copies the stored version onto entity so the caller's object
        /// reflects values assigned by the service.
        /// </summary>
        public void ProductAdd(ProductBase entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductAdd,
                entity);
            operation.StartEx();
            operation.WaitCompleteEx();

            // The reply in Data[0] is a separate ProductBase; SyncEntity copies its values onto
            // the caller's entity using propertiesSet.
            ProductBase resultEntity = (ProductBase)((object[])operation.Data)[0];
            resultEntity.SyncEntity(entity, propertiesSet);
            // When the returned product carries a Period, the caller's Period is given the
            // product's Id, so the product and its period share one key on the caller's side.
            if (resultEntity.Period != null)
            {
                entity.Period.Id = resultEntity.Id;
            }
            // Only ProductTime has UsePeriod; the pattern match skips every other product type,
            // and a null UsePeriod is left untouched. It receives productTime.Id as it stands
            // after the sync above.
            if(entity is ProductTime productTime && productTime.UsePeriod != null)
            {
                productTime.UsePeriod.Id = productTime.Id;
            }
        }

        public Task ProductAddAsync(ProductBase entity)
        {
            return Task.Run(() => { ProductAdd(entity); });
        }

        /// <summary>
        /// Full update: the stored product from Data[0] is synced back onto entity, without the
        /// period id handling that ProductAdd does.
        /// </summary>
        public void ProductUpdate(ProductBase entity) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductUpdate,
                entity);
            operation.StartEx();
            operation.WaitCompleteEx();

            ((ProductBase)((object[])operation.Data)[0]).SyncEntity(entity, propertiesSet);
        }

        public Task ProductUpdateAsync(ProductBase entity)
        {
            return Task.Run(() => { ProductUpdate(entity); });
        }

        /// <summary>
        /// Same as ProductUpdate but with the ProductUpdateBasic operation type.
        /// </summary>
        public void ProductUpdateBasic(ProductBase entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductUpdateBasic,
                entity);
            operation.StartEx();
            operation.WaitCompleteEx();

            ((ProductBase)((object[])operation.Data)[0]).SyncEntity(entity, propertiesSet);
        }
        public Task ProductUpdateBasicAsync(ProductBase entity)
        {
            return Task.Run(() => { ProductUpdateBasic(entity); });
        }

        /// <summary>
        /// Sends the whole dictionary in one operation; nothing is read back.
        /// </summary>
        public void ProductPrioritySet(Dictionary<int, int> priorities)
        {
            // A null map is rejected locally with ArgumentNullException, before the dispatcher is
            // checked or an operation is created.
            if (priorities == null)
            {
                throw new ArgumentNullException(nameof(priorities));
            }

            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductPrioritySet,
                priorities);
            operation.StartEx();
            operation.WaitCompleteEx();
        }

        /// <summary>
        /// Unlike the other wrappers the lambda is not wrapped in braces, but it still resolves to
        /// a Task for this void call.
        /// </summary>
        public Task ProductPrioritySetAsync(Dictionary<int, int> priorities)
        {
            return Task.Run(() => ProductPrioritySet(priorities));
        }
        #endregion

        #region ProductOrder
        /// <summary>
        /// Filtered order query; the list comes from reply slot 0.
        /// </summary>
        public IEnumerable<ProductOrder> ProductOrderGet(IEnumerable<Filter> filter) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderGet,
                filter);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<IEnumerable<ProductOrder>>(operation, 0);
        }
        public Task<IEnumerable<ProductOrder>> ProductOrderGetAsync(IEnumerable<Filter> filter) {
            return Task.Run(() => ProductOrderGet(filter));
        } 


        /// <summary>
        /// Delegates with Filter.Default, as the product overloads do.
        /// </summary>
        public IEnumerable<ProductOrder> ProductOrderGet() {
            return ProductOrderGet(Filter.Default);
        }

        public Task<IEnumerable<ProductOrder>> ProductOrderGetAsync() {
            return Task.Run(() => ProductOrderGet());
        }

        /// <summary>
        /// Awaits the operation's own async start and completion instead of blocking a thread-pool
        /// thread through Task.Run.
        /// </summary>
        public async Task<IEnumerable<ProductOrderInfo>> ProductOrderOpenInfoGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderOpenInfoGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();

            return this.GetProtoResult<IEnumerable<ProductOrderInfo>>(operation, 0);
        }

        /// <summary>
        /// Same operation type as the no-argument overload but with an id, and the reply is read as
        /// a single ProductOrderInfo.
        /// </summary>
        public async Task<ProductOrderInfo> ProductOrderOpenInfoGetAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderOpenInfoGet,
                entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();

            return this.GetProtoResult<ProductOrderInfo>(operation, 0);
        }

        /// <summary>
        /// Sends the order, the payments and the receiptOverride flag as three arguments in that
        /// order, and returns the Invoice cast directly from Data[0] rather than through
        /// GetProtoResult.
        /// </summary>
        public Invoice ProductOrderInvoice(ProductOrder entity, IEnumerable<Payment> payments, bool receiptOverride) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderInvoice,
                entity,
                payments,
                receiptOverride);
            // The longer fiscal timeout is assigned before StartEx so it is in place when the
            // operation runs.
            operation.Timeout = _fiscalTransactionTimeout;
            operation.StartEx();
            operation.WaitCompleteEx();

            return (Invoice)((object[])operation.Data)[0];
        }
        public Task<Invoice> ProductOrderInvoiceAsync(ProductOrder entity, IEnumerable<Payment> payments, bool receiptOverride) {
            return Task.Run(() => ProductOrderInvoice(entity, payments, receiptOverride));
        }

        /// <summary>
        /// Cancellation also uses the fiscal timeout and reads no result.
        /// </summary>
        public void ProductOrderCancel(int entityId) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderCancel,
                entityId);
            operation.Timeout = _fiscalTransactionTimeout;
            operation.StartEx();
            operation.WaitCompleteEx();
        }
        public Task ProductOrderCancelAsync(int entityId) {
            return Task.Run(() => ProductOrderCancel(entityId));
        }

        /// <summary>
        /// Accepting an order uses the fiscal timeout and returns a ProductOrderAcceptResult from
        /// reply slot 0.
        /// </summary>
        public ProductOrderAcceptResult ProductOrderAccept(int entityId) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderAccept,
                entityId);
            operation.Timeout = _fiscalTransactionTimeout;
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<ProductOrderAcceptResult>(operation, 0);
        }

        public Task<ProductOrderAcceptResult> ProductOrderAcceptAsync(int entityId) {
            return Task.Run(() => ProductOrderAccept(entityId));
        }

        /// <summary>
        /// Async-only completion call: fiscal timeout, awaited start and wait, no result read.
        /// </summary>
        public async Task ProductOrderCompleAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderCompleteOrder,
                entityId);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Sends all line states in one operation; there is no per-line result.
        /// </summary>
        public async Task ProductOrderLineUpdateStateAsync(IEnumerable<OrderLineState> states)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.ProductOrderLineUpdateState,
                states);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Invoice
        /// <summary>
        /// ignorePermissions defaults to false and is always forwarded as the second argument after
        /// the filter.
        /// </summary>
        public IEnumerable<Invoice> InvoiceGet(IEnumerable<Filter> filter, bool ignorePermissions = false) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.InvoiceGet,
                filter, 
                ignorePermissions);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<IEnumerable<Invoice>>(operation, 0);
        }

        public Task<IEnumerable<Invoice>> InvoiceGetAsync(IEnumerable<Filter> filter, bool ignorePermissions = false) {
            return Task.Run(() => InvoiceGet(filter, ignorePermissions));
        }
        /// <summary>
        /// Fetches refunds for one invoice id and reads the list from reply slot 0.
        /// </summary>
        public IEnumerable<RefundDTO> InvoiceRefundGet(int invoiceId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.InvoiceRefundGet,
                invoiceId);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<IEnumerable<RefundDTO>>(operation, 0);
        }
        public Task<IEnumerable<RefundDTO>> InvoiceRefundGetAsync(int invoiceId)
        {
            return Task.Run(() => InvoiceRefundGet(invoiceId));
        }

        #endregion

        #region InvoicePayment
        /// <summary>
        /// Filtered payment query, same shape as InvoiceGet without the permissions flag.
        /// </summary>
        public IEnumerable<InvoicePayment> InvoicePaymentGet(IEnumerable<Filter> filter) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.InvoicePaymentGet,
                filter);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<IEnumerable<InvoicePayment>>(operation, 0);
        }
        public Task<IEnumerable<InvoicePayment>> InvoicePaymentGetAsync(IEnumerable<Filter> filter) {
            return Task.Run(() => InvoicePaymentGet(filter));
        }

        /// <summary>
        /// Forwards refundMethodId unchanged, including null, together with the two flags, under
        /// the fiscal timeout.
        /// </summary>
        public async Task InvoiceVoidAsync(int entityId, int? refundMethodId, bool refundPoints, bool receiptOverride)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.InvoiceVoid,
                entityId,
                refundMethodId,
                refundPoints,
                receiptOverride);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Deposit void sends the payment id, the amount, the nullable refund method and
        /// receiptOverride in that order, under the fiscal timeout.
        /// </summary>
        public async Task DepositVoidAsync(int depositPaymentId, decimal amount, int? refundMethodId, bool receiptOverride)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.DepositVoid,
                depositPaymentId,
                amount,
                refundMethodId,
                receiptOverride);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Applies payments to an existing invoice and returns the resulting InvoicePayment records
        /// from reply slot 0.
        /// </summary>
        public async Task<IEnumerable<InvoicePayment>> InvoicePaymentAsync(int entityId, IEnumerable<Payment> payments)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.InvoicePayment,
                entityId,
                payments);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return this.GetProtoResult<IEnumerable<InvoicePayment>>(operation, 0);
        }
        #endregion

        #region Deposit


        /// <summary>
        /// Returns one user's balance; the overload without arguments uses the same operation type
        /// and returns balances for many users instead.
        /// </summary>
        public int PointsBalanceGet(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.PointsBalanceGet,
                userId);
            operation.StartEx();
            operation.WaitCompleteEx();

            // Unboxes Data[0] straight to int, which succeeds only if the slot holds a boxed int;
            // a boxed long or a null would throw here.
            return (int)((object[])operation.Data)[0];
        }
        public Task<int> PointsBalanceGetAsync(int userId)
        {
            return Task.Run(() => PointsBalanceGet(userId));
        }

        /// <summary>
        /// Reply slot 0 is cast to Dictionary&lt;int, int&gt;, keyed by int, rather than converted
        /// through GetProtoResult.
        /// </summary>
        public Dictionary<int, int> PointsBalanceGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.PointsBalanceGet);
            operation.StartEx();
            operation.WaitCompleteEx();

            return (Dictionary<int, int>)((object[])operation.Data)[0];
        }
        public Task<Dictionary<int, int>> PointsBalanceGetAsync()
        {
            return Task.Run(() => PointsBalanceGet());
        }

        /// <summary>
        /// Filtered deposit payment query, returned from reply slot 0 by GetProtoResult.
        /// </summary>
        public IEnumerable<DepositPayment> DepositPaymentGet(IEnumerable<Filter> filter) {
            Dispatcher.ThrowIfInvalidDispatcher();

            ISyncOperation operation = Dispatcher.CreateSyncOperation(
                CommandType.Sales,
                ManagerToServiceOpType.DepositPaymentGet,
                filter);
            operation.StartEx();
            operation.WaitCompleteEx();

            return this.GetProtoResult<IEnumerable<DepositPayment>>(operation, 0);
        }
        public Task<IEnumerable<DepositPayment>> DepositPaymentGetAsync(IEnumerable<Filter> filter) {
            return Task.Run(() => DepositPaymentGet(filter));
        }

        #endregion

    }
}
