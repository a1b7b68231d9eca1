using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using ServerService;
using SharedLib.Commands;
using SharedLib.Configuration;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;
using Welvinex.Web.Api.Models;

namespace Manager.Services
{
    public partial class WelvinexService
    {
        #region Configuration

        public ConfigurationRoot ConfigurationGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ConfigurationGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<ConfigurationRoot>(operation, 0);
        }

        public Task<ConfigurationRoot> ConfigurationGetAsync()
        {
            return Task.Run(() => ConfigurationGet());
        }

        public async Task ConfigurationSetAsync(ConfigurationRoot configuration)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ConfigurationSet, configuration);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Gets the server's license, null when the server has none.
        /// </summary>
        public async Task<ILicenseV2> SystemLicenseGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.SystemLicenseGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<ILicenseV2>(operation, 0);
        }

        /// <summary>
        /// Gets the culture names of the languages the client is translated to.
        /// </summary>
        public async Task<IEnumerable<string>> LanguagesGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.LanguagesGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<string>>(operation, 0);
        }

        /// <summary>
        /// Gets the names of the client skins.
        /// </summary>
        public async Task<IEnumerable<string>> SkinsGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.SkinsGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<string>>(operation, 0);
        }

        #endregion

        #region UserAgreement

        public async Task<PagedList<UserAgreementModel>> UserAgreementGetAsync(UserAgreementsFilter filter, CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserAgreementGet, filter);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<PagedList<UserAgreementModel>>(operation, 0);
        }

        public async Task<UserAgreementModel> UserAgreementCreateAsync(UserAgreementModelCreate model)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserAgreementCreate, model);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<UserAgreementModel>(operation, 0);
        }

        public async Task UserAgreementUpdateAsync(UserAgreementModelUpdate model)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserAgreementUpdate, model);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task UserAgreementDeleteAsync(int userAgreementId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserAgreementDelete, userAgreementId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Providers

        /// <summary>
        /// Gets the payment provider plugins, the one with the guid when one is given.
        /// </summary>
        public async Task<IEnumerable<PaymentProviderMetadataModel>> PaymentProviderMetadataGetAsync(Guid? guid, CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.PaymentProviderMetadataGet, guid);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<IEnumerable<PaymentProviderMetadataModel>>(operation, 0);
        }

        public async Task<IEnumerable<PaymentProviderMetadataModel>> SmsProviderMetadataGetAsync(CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.SmsProviderMetadataGet);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<IEnumerable<PaymentProviderMetadataModel>>(operation, 0);
        }

        /// <summary>
        /// Reads the stored options of the options type.
        /// </summary>
        public async Task<StoreOptionsReadPack> StoreOptionsReadAsync(string optionsType, CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.StoreOptionsRead, optionsType);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<StoreOptionsReadPack>(operation, 0);
        }

        public async Task StoreOptionsWriteAsync(StoreOptionsWritePack options)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.StoreOptionsWrite, options);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region News / Feed

        public async Task NewsAddAsync(News entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.NewsAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<News>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task NewsUpdateAsync(News entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.NewsUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<News>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task NewsRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.NewsRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<Feed>> FeedGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.FeedGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<Feed>>(operation, 0);
        }

        public async Task FeedAddAsync(Feed entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.FeedAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Feed>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task FeedUpdateAsync(Feed entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.FeedUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<Feed>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task FeedRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.FeedRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion
    }
}
