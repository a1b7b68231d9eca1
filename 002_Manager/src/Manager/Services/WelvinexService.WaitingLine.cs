using System.Collections.Generic;
using System.Threading.Tasks;
using IntegrationLib;
using ServerService;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;

namespace Manager.Services
{
    public partial class WelvinexService
    {
        #region WaitingLine

        public async Task<IEnumerable<HostGroupWaitingLine>> WaitingLineGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<HostGroupWaitingLine>>(operation, 0);
        }

        /// <summary>
        /// Adds or updates the waiting lines; returns the waiting lines as the server stored them.
        /// </summary>
        public async Task<IEnumerable<HostGroupWaitingLine>> WaitingLineAddOrUpdateAsync(IEnumerable<HostGroupWaitingLine> entitySet)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineAddOrUpdate, entitySet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<HostGroupWaitingLine>>(operation, 0);
        }

        /// <summary>
        /// Sets the waiting line priority of the user groups, by user group id.
        /// </summary>
        public async Task WaitingLinePrioritiesSetAsync(Dictionary<int, int> priorities)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLinePrioritiesSet, priorities);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Puts the user in the waiting line of every host group the user may use; returns the entries made.
        /// </summary>
        public async Task<IEnumerable<HostGroupWaitingLineEntry>> WaitingLineAddUserAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineAddUser, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<HostGroupWaitingLineEntry>>(operation, 0);
        }

        public async Task<IEnumerable<HostGroupWaitingLineEntry>> WaitingLineAddUserAsync(int userId, int hostGroupId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineAddUser, userId, hostGroupId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<HostGroupWaitingLineEntry>>(operation, 0);
        }

        /// <summary>
        /// Takes the user out of every waiting line; returns the ids of the entries removed.
        /// </summary>
        public async Task<IEnumerable<int>> WaitingLineRemoveUserAsync(int userId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineRemoveUser, userId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<int>>(operation, 0);
        }

        public async Task<IEnumerable<int>> WaitingLineRemoveUserAsync(int userId, int hostGroupId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineRemoveUser, userId, hostGroupId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<int>>(operation, 0);
        }

        /// <summary>
        /// Moves the entry to the position, 1 being the top of its line.
        /// </summary>
        public async Task WaitingLineEntryMoveToAsync(int entryId, int position)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineEntryMoveTo, entryId, position);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task<IEnumerable<WaitingEntryInfo>> WaitingLineEntryInfoGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.WaitingLineEntryInfoGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<WaitingEntryInfo>>(operation, 0);
        }

        #endregion

        #region Reservation

        public async Task<IEnumerable<ReservationInfo>> ReservationInfoGetAsync(ReservationFilter filter)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ReservationInfoGet, filter);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<ReservationInfo>>(operation, 0);
        }

        /// <summary>
        /// Adds the reservation; returns it as the server stored it, with its id.
        /// </summary>
        public async Task<ReservationInfo> ReservationAddAsync(ReservationInfo reservation)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ReservationAdd, reservation);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<ReservationInfo>(operation, 0);
        }

        public async Task ReservationUpdateAsync(ReservationInfo reservation)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ReservationUpdate, reservation);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        public async Task ReservationRemoveAsync(int reservationId)
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.ReservationRemove, reservationId);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
        }

        /// <summary>
        /// Gets the licenses reserved for the executables running on the hosts.
        /// </summary>
        public async Task<IEnumerable<ILicenseReservation>> LicenseReservationGetAsync()
        {
            Dispatcher.ThrowIfInvalidDispatcher();
            var operation = Dispatcher.CreateSyncOperation((CommandType)WorkerRequest, ManagerToServiceOpType.LicenseReservationGet);
            await operation.StartAsync();
            await operation.WaitCompleteAsync();
            return GetProtoResult<IEnumerable<ILicenseReservation>>(operation, 0);
        }

        #endregion
    }
}
