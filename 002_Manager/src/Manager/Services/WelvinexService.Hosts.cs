using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;

namespace Manager.Services
{
    public partial class WelvinexService
    {
        #region Host

        public IEnumerable<Host> HostsGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<Host>>(operation, 0);
        }

        public Task<IEnumerable<Host>> HostsGetAsync()
        {
            return Task.Run(() => HostsGet());
        }

        /// <summary>
        /// Gets the current properties of every host by host id.
        /// </summary>
        public Dictionary<int, IDictionary<HostPropertyType, object>> HostGetProperties()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostGetProperties);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<Dictionary<int, IDictionary<HostPropertyType, object>>>(operation, 0);
        }

        public IDictionary<HostPropertyType, object> HostGetProperties(int hostId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostGetProperties, hostId);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IDictionary<HostPropertyType, object>>(operation, 0);
        }

        public async Task HostAddAsync(Host entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Host>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task HostUpdateAsync(Host entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Host>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task HostEndpointTurnOnAsync(int hostId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostEndpointTurnOn, hostId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task HostEndpointTurnOffAsync(int hostId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostEndpointTurnOff, hostId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Asks the server to wake the host with the MAC address; returns whether it sent the wake-up.
        /// </summary>
        public async Task<bool> WakeOnLanAsync(string macAddress)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WakeOnLan, macAddress);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<bool>(operation, 0);
        }

        #endregion

        #region Host system

        /// <summary>
        /// Gets a picture of the screen of the host reached by the dispatcher id, at the quality (1 to 100).
        /// </summary>
        public async Task<byte[]> HostScreenCaptureAsync(int dispatcherId, int quality)
        {
            return (byte[])await HostSystemOperationAsync(dispatcherId, SystemOperations.ScreenCapture, quality);
        }

        /// <summary>
        /// Asks the host for a remote-desktop session, view-only or in control; returns the session id.
        /// </summary>
        public async Task<int> RemoteDesktopStartAsync(int dispatcherId, bool isViewed)
        {
            return (int)await HostSystemOperationAsync(dispatcherId, SystemOperations.RemoteDesktopStart, isViewed);
        }

        public Task RemoteDesktopStopAsync(int dispatcherId, int sessionId)
        {
            return HostSystemOperationAsync(dispatcherId, SystemOperations.RemoteDesktopStop, sessionId);
        }

        private async Task<object> HostSystemOperationAsync(int dispatcherId, SystemOperations type, object parameter)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = ProxyDispatcherGet(dispatcherId).CreateSyncOperation(CommandType.SystemOperation, type, parameter);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<object>(operation, 0);
        }

        #endregion

        #region HostGroup

        public IEnumerable<HostGroup> HostGroupGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostGroupGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<HostGroup>>(operation, 0);
        }

        public Task<IEnumerable<HostGroup>> HostGroupGetAsync()
        {
            return Task.Run(() => HostGroupGet());
        }

        public async Task HostGroupAddAsync(HostGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostGroupAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<HostGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task HostGroupUpdateAsync(HostGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostGroupUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<HostGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task HostGroupRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostGroupRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region HostLayoutGroup

        public IEnumerable<HostLayoutGroup> HostLayoutGroupGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostLayoutGroupGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<HostLayoutGroup>>(operation, 0);
        }

        public Task<IEnumerable<HostLayoutGroup>> HostLayoutGroupGetAsync()
        {
            return Task.Run(() => HostLayoutGroupGet());
        }

        public async Task HostLayoutGroupAddAsync(HostLayoutGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostLayoutGroupAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<HostLayoutGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        /// <summary>
        /// Updates the layout group; returns the group as the server stored it.
        /// </summary>
        public async Task<HostLayoutGroup> HostLayoutGroupUpdateAsync(HostLayoutGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostLayoutGroupUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            var result = GetProtoResult<HostLayoutGroup>(operation, 0);
            result.SyncEntity(entity, propertiesSet);
            return result;
        }

        public async Task HostLayoutGroupRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostLayoutGroupRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<byte[]> HostLayoutGroupImageGetAsync(int layoutGroupId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostLayoutGroupImageGet, layoutGroupId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<byte[]>(operation, 0);
        }

        /// <summary>
        /// Sets the background image of the layout group; null removes it.
        /// </summary>
        public async Task HostLayoutGroupImageSetAsync(int layoutGroupId, byte[] image)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.HostLayoutGroupImageSet, layoutGroupId, image);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Icon

        public async Task<IEnumerable<Icon>> IconGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.IconGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Icon>>(operation, 0);
        }

        public async Task IconAddAsync(Icon entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.IconAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Icon>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task IconRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.IconRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Device

        public async Task<PagedList<DeviceModel>> DeviceGetAsync(DevicesFilter filter, CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.DeviceGet, filter);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<PagedList<DeviceModel>>(operation, 0);
        }

        public async Task<DeviceModel> DeviceCreateAsync(DeviceModelCreate model)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.DeviceCreate, model);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<DeviceModel>(operation, 0);
        }

        public async Task DeviceUpdateAsync(DeviceModelUpdate model)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.DeviceUpdate, model);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task DeviceDeleteAsync(int deviceId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.DeviceDelete, deviceId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion
    }
}
