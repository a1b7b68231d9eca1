using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using IntegrationLib;
using ServerService;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL;
using Welvinex.DAL.Entities;

namespace Manager.Services
{
    public partial class WelvinexService
    {
        #region User

        public IEnumerable<UserMember> UserGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<UserMember>>(operation, 0);
        }

        public async Task UserCreateAsync(UserMember entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserCreate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserMember>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task UserUpdateAsync(UserMember entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserMember>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        /// <summary>
        /// Marks the user deleted; <see cref="UserUndeleteAsync"/> brings it back.
        /// </summary>
        public async Task UserDeleteAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserDelete, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task UserUndeleteAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserUndelete, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Removes the user for good.
        /// </summary>
        public async Task UserRemoveAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserRemove, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Disables or enables the user; a disabled user is enabled again at <paramref name="enableDate"/> when one is given.
        /// </summary>
        public async Task UserDisableAsync(int userId, bool disable, DateTime? enableDate = null)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserDisable, userId, disable, enableDate);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Sets the user's password; a null password clears it, and <paramref name="requestChange"/> asks the user for a new one.
        /// </summary>
        public async Task UserPasswordSetAsync(int userId, string password, bool requestChange)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserPasswordSet, userId, password, requestChange);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Clears the user's personal information so that the user enters it again.
        /// </summary>
        public async Task UserPersonalInfoResetAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserPersonalInfoReset, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<byte[]> UserPictureGetAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserPictureGet, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<byte[]>(operation, 0);
        }

        public async Task UserPictureSetAsync(int userId, byte[] picture)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserPictureSet, userId, picture);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Assigns the smart card to the user; null unassigns the user's card.
        /// </summary>
        public async Task UserSmartCardUIDSetAsync(int userId, string smartCardUID)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserSmartCardUIDSet, userId, smartCardUID);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task UserBillingOptionsSetAync(int userId, BillingOption options)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserBillingOptionsSet, userId, options);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Allows or refuses the user a negative balance; returns the value set.
        /// </summary>
        public async Task<bool> UserNegativeBalanceEnableAsync(int userId, bool enable)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserNegativeBalanceEnable, userId, enable);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<bool>(operation, 0);
        }

        #endregion

        #region Balance

        /// <summary>
        /// Gets the balance of every user by user id.
        /// </summary>
        public Dictionary<int, UserBalance> UserBalanceGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserBalanceGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<Dictionary<int, UserBalance>>(operation, 0);
        }

        public UserBalance UserBalanceGet(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserBalanceGet, userId);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<UserBalance>(operation, 0);
        }

        public Task<UserBalance> UserBalanceGetAsync(int userId)
        {
            return Task.Run(() => UserBalanceGet(userId));
        }

        /// <summary>
        /// Gets the user's balance with the time available on the hosts of the host group.
        /// </summary>
        public UserBalance UserBalanceGet(int userId, int hostGroupId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserBalanceGet, userId, hostGroupId);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<UserBalance>(operation, 0);
        }

        public Task<UserBalance> UserBalanceGetAsync(int userId, int hostGroupId)
        {
            return Task.Run(() => UserBalanceGet(userId, hostGroupId));
        }

        /// <summary>
        /// Pays the user's outstanding invoices and closes the user's balance.
        /// </summary>
        public async Task UserCloseBalanceAsync(int userId, IEnumerable<Payment> payments, IEnumerable<int> invoiceIds)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserCloseBalance, userId, payments, invoiceIds);
            operation.Timeout = _fiscalTransactionTimeout;
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<UserProductTime>> UserProductTimeGetAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserProductTimeGet, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<UserProductTime>>(operation, 0);
        }

        #endregion

        #region Session

        public async Task<LoginResult> UserLoginAsync(int userId, int hostId, int? slot, bool waitForClient)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserLogin, userId, hostId, slot, waitForClient);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<LoginResult>(operation, 0);
        }

        public async Task<LogoutResult> UserLogoutAsync(int userId, bool waitForClient = false)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserLogout, userId, waitForClient);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<LogoutResult>(operation, 0);
        }

        /// <summary>
        /// Moves the logged in user to another host.
        /// </summary>
        public async Task<LoginResult> UserMoveAsync(int userId, int hostId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserMove, userId, hostId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<LoginResult>(operation, 0);
        }

        /// <summary>
        /// Creates a guest of the user group and logs it in on the host.
        /// </summary>
        public async Task<LoginResult> UserGuestLoginAsync(int hostId, int? userGroupId, int? slot, bool allowNegative, bool waitForClient)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGuestLogin, hostId, userGroupId, slot, allowNegative, waitForClient);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<LoginResult>(operation, 0);
        }

        /// <summary>
        /// Reserves a guest, for a host when one is given.
        /// </summary>
        public async Task<GuestReserveResult> UserGuestReserveAsync(int? hostId, int? slot, int? userGroupId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGuestReserve, hostId, slot, userGroupId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<GuestReserveResult>(operation, 0);
        }

        public async Task<IEnumerable<UserSessionInfo>> UserSessionInfoGetAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserSessionInfoGet, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<UserSessionInfo>>(operation, 0);
        }

        /// <summary>
        /// Gets the sessions that are not ended.
        /// </summary>
        public IEnumerable<UserSessionInfo> UserSessionOpenInfoGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserSessionOpenInfoGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<UserSessionInfo>>(operation, 0);
        }

        public IEnumerable<UsageSessionInfo> UsageSessionActiveInfoGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UsageSessionActiveInfoGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<UsageSessionInfo>>(operation, 0);
        }

        /// <summary>
        /// Invoices the time the user has used in the active usage session.
        /// </summary>
        public async Task UsageSessionInvoiceActiveAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UsageSessionInvoiceActive, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region UserNote

        public async Task<IEnumerable<UserNote>> UserNoteGetAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserNoteGet, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<UserNote>>(operation, 0);
        }

        public async Task<IEnumerable<UserNote>> UserNoteGetAsync(IEnumerable<Filter> filters)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserNoteGet, filters);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<UserNote>>(operation, 0);
        }

        public async Task UserNoteAddAsync(UserNote entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserNoteAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserNote>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task UserNoteUpdateAsync(UserNote entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserNoteUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserNote>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task UserNoteRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserNoteRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region UserGroup

        public IEnumerable<UserGroup> UserGroupGet()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGroupGet);
            operation.StartEx();
            operation.WaitCompleteEx();
            return GetProtoResult<IEnumerable<UserGroup>>(operation, 0);
        }

        public Task<IEnumerable<UserGroup>> UserGroupGetAsync()
        {
            return Task.Run(() => UserGroupGet());
        }

        public async Task UserGroupAddAsync(UserGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGroupAdd, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task UserGroupUpdateAsync(UserGroup entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGroupUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserGroup>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        /// <summary>
        /// Removes the user group; its users move to <paramref name="newUserGroupId"/>, or to the default group when null.
        /// </summary>
        public async Task UserGroupRemoveAsync(int entityId, int? newUserGroupId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGroupRemove, entityId, newUserGroupId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Gets whether the users of the user group are kept off the hosts of the host group.
        /// </summary>
        public async Task<bool> UserGroupHostDisallowedGetAsync(int userGroupId, int hostGroupId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserGroupHostDisallowedGet, userGroupId, hostGroupId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<bool>(operation, 0);
        }

        #endregion

        #region UserOperator

        public async Task<IEnumerable<UserOperator>> UserOperatorGetAsync(CancellationToken cancellation = default)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserOperatorGet);
            await operation.StartAsync(cancellation);
            await operation.WaitCompleteAsync(cancellation);
            return GetProtoResult<IEnumerable<UserOperator>>(operation, 0);
        }

        public async Task<UserOperator> UserOperatorGetAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserOperatorGet, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<UserOperator>(operation, 0);
        }

        public async Task UserOperatorCreateAsync(UserOperator entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserOperatorCreate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserOperator>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task UserOperatorUpdateAsync(UserOperator entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserOperatorUpdate, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            GetProtoResult<UserOperator>(operation, 0).SyncEntity(entity, propertiesSet);
        }

        public async Task UserOperatorRemoveAsync(int entityId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.UserOperatorRemove, entityId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion

        #region Entity

        /// <summary>
        /// Counts the stored entities of the type that pass the filters.
        /// </summary>
        public async Task<int> EntityCountAsync<TEntity>(IEnumerable<Filter> filters) where TEntity : EntityBase
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.EntityCount, typeof(TEntity), filters);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<int>(operation, 0);
        }

        /// <summary>
        /// Marks the stored entity with the id and type of <paramref name="entity"/> deleted.
        /// </summary>
        public async Task MarkDeletedAsync(IDeletable entity)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.MarkDeleted, entity);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        #endregion
    }
}
