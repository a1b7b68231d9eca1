using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;

namespace Manager.Services
{
    using App = Welvinex.DAL.Entities.App;

    public partial class WelvinexService
    {
        #region App

        /// <summary>
        /// Gets the apps with their executables.
        /// </summary>
        public IEnumerable<App> AppGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<App>>(operation, 0);
        }

        /// <summary>
        /// Gets the apps without their executables.
        /// </summary>
        public async Task<IEnumerable<App>> AppGetWithoutExeAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGetWithoutExe);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<App>>(operation, 0);
        }

        /// <summary>
        /// Gets the app with everything it holds: executables, links, image, deployments, licenses and files.
        /// </summary>
        public async Task<App> AppGetGraphAsync(int appId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGetGraph, appId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<App>(operation, 0);
        }

        public async Task AppAddAsync(App entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<App>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        /// <summary>
        /// Gets the apps most or least used in the period, at most <paramref name="maxRecords"/>, whose title contains
        /// <paramref name="title"/> when one is given.
        /// </summary>
        public async Task<IEnumerable<App>> AppGetByUsageAsync(DateTime start, DateTime end, int maxRecords, FilterResultDirection direction, string title)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGetByUsage, start, end, maxRecords, direction, title);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<App>>(operation, 0);
        }

        /// <summary>
        /// Gets the executables of the app with their deployments.
        /// </summary>
        public async Task<IEnumerable<AppExe>> AppExeGetWithDeploymentAsync(int appId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppExeGetWithDeployment, appId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<AppExe>>(operation, 0);
        }

        #endregion

        #region AppGroup

        public async Task<IEnumerable<AppGroup>> AppGroupGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGroupGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<AppGroup>>(operation, 0);
        }

        public async Task AppGroupAddAsync(AppGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGroupAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<AppGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task AppGroupUpdateAsync(AppGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGroupUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<AppGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task AppGroupRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.AppGroupRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Deployment / PersonalFile / License

        public async Task<IEnumerable<Deployment>> DeploymentGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.DeploymentGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Deployment>>(operation, 0);
        }

        public async Task DeploymentRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.DeploymentRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Gets the apps whose executables use the deployment.
        /// </summary>
        public async Task<IEnumerable<App>> DeploymentGetDependentAppAync(int deploymentId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.DeploymentGetDependentApp, deploymentId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<App>>(operation, 0);
        }

        public async Task<IEnumerable<PersonalFile>> PersonalFileGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PersonalFileGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<PersonalFile>>(operation, 0);
        }

        public async Task PersonalFileRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PersonalFileRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Gets the apps whose executables use the personal file.
        /// </summary>
        public async Task<IEnumerable<App>> PersonalFileGetDependentAppAsync(int personalFileId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PersonalFileGetDependentApp, personalFileId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<App>>(operation, 0);
        }

        public async Task<IEnumerable<License>> LicenseGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.LicenseGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<License>>(operation, 0);
        }

        public async Task LicenseRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.LicenseRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Gets the apps whose executables use the license.
        /// </summary>
        public async Task<IEnumerable<App>> LicenseGetDependentAppAsync(int licenseId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.LicenseGetDependentApp, licenseId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<App>>(operation, 0);
        }

        #endregion

        #region Task / ClientTask

        public async Task<IEnumerable<TaskBase>> TaskGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.TaskGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<TaskBase>>(operation, 0);
        }

        public async Task TaskAddAsync(TaskBase entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.TaskAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<TaskBase>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task TaskUpdateAsync(TaskBase entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.TaskUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<TaskBase>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task TaskRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.TaskRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<ClientTask>> ClientTaskGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ClientTaskGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<ClientTask>>(operation, 0);
        }

        public async Task ClientTaskAddAsync(ClientTask entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ClientTaskAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<ClientTask>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task ClientTaskUpdateAsync(ClientTask entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ClientTaskUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<ClientTask>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task ClientTaskRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ClientTaskRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Mapping / PluginLibrary / Variable

        public async Task<IEnumerable<Mapping>> MappingGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.MappingGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Mapping>>(operation, 0);
        }

        public async Task MappingAddAsync(Mapping entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.MappingAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Mapping>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task MappingUpdateAsync(Mapping entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.MappingUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Mapping>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task MappingRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.MappingRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<PluginLibrary>> PluginLibGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PluginLibraryGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<PluginLibrary>>(operation, 0);
        }

        public async Task PluginLibUpdateAsync(PluginLibrary entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PluginLibraryUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<PluginLibrary>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task<IEnumerable<Variable>> VariableGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.VariableGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Variable>>(operation, 0);
        }

        /// <summary>
        /// Gets the variables whose scope holds <paramref name="scope"/>.
        /// </summary>
        public async Task<IEnumerable<Variable>> VariableGetAsync(ModuleScopes scope)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.VariableGet, scope);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Variable>>(operation, 0);
        }

        /// <summary>
        /// Adds or updates the variables; the ids the server assigned are set on the given entities.
        /// </summary>
        public async Task VariableUpdateAsync(IEnumerable<Variable> entitySet)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.VariableUpdate, entitySet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            SyncEntities(entitySet, GetProtoResult<IEnumerable<Variable>>(operation, 0));
        }

        #endregion
    }
}
