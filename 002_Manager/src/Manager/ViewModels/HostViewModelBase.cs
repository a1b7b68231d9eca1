using System.Collections.Generic;
using System.Linq;
using CoreLib.Tools;
using SharedLib;
using SharedLib.Configuration;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// Base of the host view models.
    /// </summary>
    public abstract class HostViewModelBase : PropertyChangedBase, IManagerHostViewModel
    {
        private bool isDeleted;
        private int id;
        private string name;
        private int number;
        private int? hostGroupId;
        private bool isOutOfOrder;
        private int maximumUsers;
        private int? dispatcherId;
        private string groupName;
        private string hostName;
        private string ipAddress;
        private string macAddress;
        private int port;
        private bool isConnected;
        private bool isLocked;
        private bool isSecurityEnabled;
        private bool isMaintenanceMode;
        private HostState state;
        private ApplicationModule module;
        private OperatingSystemInfo osInfo;
        private int? iconId;
        private bool hasReservedGuest;
        private int x;
        private int y;
        private int width;
        private int height;
        private List<IUserMemberViewModel> users = new List<IUserMemberViewModel>();
        private readonly object usersLock = new object();

        /// <summary>
        /// Gets or sets a value indicating whether the host is marked deleted.
        /// </summary>
        public bool IsDeleted
        {
            get => isDeleted;
            set => SetProperty(ref isDeleted, value);
        }

        public int Id { get => id; set => SetProperty(ref id, value); }

        public string Name { get => name; set => SetProperty(ref name, value); }

        public int Number { get => number; set => SetProperty(ref number, value); }

        public int? HostGroupId { get => hostGroupId; set => SetProperty(ref hostGroupId, value); }

        public bool IsOutOfOrder { get => isOutOfOrder; set => SetProperty(ref isOutOfOrder, value); }

        public virtual int MaximumUsers { get => maximumUsers; set => SetProperty(ref maximumUsers, value); }

        public int? DispatcherId { get => dispatcherId; set => SetProperty(ref dispatcherId, value); }

        public string GroupName { get => groupName; set => SetProperty(ref groupName, value); }

        public string HostName { get => hostName; set => SetProperty(ref hostName, value); }

        public string IPAddress { get => ipAddress; set => SetProperty(ref ipAddress, value); }

        public string MacAddress { get => macAddress; set => SetProperty(ref macAddress, value); }

        public int Port { get => port; set => SetProperty(ref port, value); }

        public virtual bool IsConnected { get => isConnected; set => SetProperty(ref isConnected, value); }

        public bool IsLocked { get => isLocked; set => SetProperty(ref isLocked, value); }

        public bool IsSecurityEnabled { get => isSecurityEnabled; set => SetProperty(ref isSecurityEnabled, value); }

        public bool IsMaintenanceMode { get => isMaintenanceMode; set => SetProperty(ref isMaintenanceMode, value); }

        public HostState State { get => state; set => SetProperty(ref state, value); }

        public ApplicationModule Module { get => module; set => SetProperty(ref module, value); }

        public OperatingSystemInfo OsInfo { get => osInfo; set => SetProperty(ref osInfo, value); }

        public int? IconId { get => iconId; set => SetProperty(ref iconId, value); }

        public bool HasReservedGuest { get => hasReservedGuest; set => SetProperty(ref hasReservedGuest, value); }

        public int X { get => x; set => SetProperty(ref x, value); }

        public int Y { get => y; set => SetProperty(ref y, value); }

        public int Width { get => width; set => SetProperty(ref width, value); }

        public int Height { get => height; set => SetProperty(ref height, value); }

        /// <summary>
        /// Gets the users logged in on the host; the list is replaced on each change.
        /// </summary>
        public IEnumerable<IUserMemberViewModel> Users => users;

        public int UsersCount => users.Count;

        public IUserMemberViewModel CurrentUser => users.FirstOrDefault();

        public void AddUser(IUserMemberViewModel user)
        {
            lock (usersLock)
            {
                if (user == null || users.Contains(user))
                {
                    return;
                }

                users = users.Concat(new[] { user }).ToList();
            }

            OnUsersChanged();
        }

        public void RemoveUser(IUserMemberViewModel user)
        {
            lock (usersLock)
            {
                if (!users.Contains(user))
                {
                    return;
                }

                users = users.Where(x => x != user).ToList();
            }

            OnUsersChanged();
        }

        private void OnUsersChanged()
        {
            RaisePropertyChanged(nameof(Users));
            RaisePropertyChanged(nameof(UsersCount));
            RaisePropertyChanged(nameof(CurrentUser));
        }

        protected void FromSource(Host source)
        {
            Id = source.Id;
            Number = source.Number;
            Name = source.Name;
            HostGroupId = source.HostGroupId;
            IconId = source.IconId;
            State = source.State;
            IsDeleted = source.IsDeleted;
            IsOutOfOrder = source.State.HasFlag(HostState.OutOfOrder);
            IsLocked = source.State.HasFlag(HostState.Locked);
        }

        protected void ToSource(Host source)
        {
            source.Id = Id;
            source.Number = Number;
            source.Name = Name;
            source.HostGroupId = HostGroupId;
            source.IconId = IconId;
            source.State = State;
            source.IsDeleted = IsDeleted;
        }
    }
}
