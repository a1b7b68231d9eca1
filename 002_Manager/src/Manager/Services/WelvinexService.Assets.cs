using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using ServerService;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;

namespace Manager.Services
{
    public partial class WelvinexService
    {
        #region Asset

        public async Task<IEnumerable<Asset>> AssetGetAsync(IEnumerable<Filter> filters)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetGet, filters);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Asset>>(operation, 0);
        }

        /// <summary>
        /// Gets the assets that pass the filters, all when null, each with the user who has it checked out.
        /// </summary>
        public IEnumerable<AssetTransactionInfoExtended> AssetInfoGet(IEnumerable<Filter> filters)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetInfoGet, filters);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<AssetTransactionInfoExtended>>(operation, 0);
        }

        public Task<IEnumerable<AssetTransactionInfoExtended>> AssetInfoGetAsync()
        {
            return Task.Run(() => AssetInfoGet(null));
        }

        public async Task AssetCheckOutAsync(int assetId, int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetCheckOut, assetId, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task AssetCheckInAsync(int assetId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetCheckIn, assetId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Checks in every asset the user has checked out.
        /// </summary>
        public async Task AssetCheckInByUserAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetCheckInByUser, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Gets the assets that are checked out.
        /// </summary>
        public async Task<IEnumerable<AssetCheckoutInfo>> AssetCheckoutInfoGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetCheckoutInfoGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<AssetCheckoutInfo>>(operation, 0);
        }

        public async Task<IEnumerable<AssetTransaction>> AssetTransactionGetAsync(IEnumerable<Filter> filters)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetTransactionGet, filters);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<AssetTransaction>>(operation, 0);
        }

        #endregion

        #region AssetType

        public async Task<IEnumerable<AssetType>> AssetTypeGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetTypeGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<AssetType>>(operation, 0);
        }

        public async Task AssetTypeAddAsync(AssetType entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetTypeAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<AssetType>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task AssetTypeUpdateAsync(IEnumerable<AssetType> entitySet)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetTypeUpdate, entitySet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            SyncEntities(entitySet, GetProtoResult<IEnumerable<AssetType>>(operation, 0));
        }

        public async Task AssetTypeRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssetTypeRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region AssistanceRequest

        public async Task<PagedList<AssistanceRequestModel>> AssistanceRequestsGetAsync(AssistanceRequestFilter filter, CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssistanceRequestGet, filter);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<PagedList<AssistanceRequestModel>>(operation, 0);
        }

        public async Task AssistanceRequestAcceptAsync(int assistanceRequestId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssistanceRequestAccept, assistanceRequestId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task AssistanceRequestRejectAsync(int assistanceRequestId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssistanceRequestReject, assistanceRequestId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<PagedList<AssistanceRequestTypeModel>> AssistanceRequestTypesGetAsync(AssistanceRequestTypeFilter filter, CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssistanceRequestTypeGet, filter);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<PagedList<AssistanceRequestTypeModel>>(operation, 0);
        }

        public async Task<AssistanceRequestTypeModel> AssistanceRequestTypeCreateAsync(AssistanceRequestTypeModelCreate model)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssistanceRequestTypeCreate, model);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<AssistanceRequestTypeModel>(operation, 0);
        }

        public async Task AssistanceRequestTypeUpdateAsync(AssistanceRequestTypeModelUpdate model)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssistanceRequestTypeUpdate, model);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task AssistanceRequestTypeDeleteAsync(int assistanceRequestTypeId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AssistanceRequestTypeDelete, assistanceRequestTypeId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion
    }
}
