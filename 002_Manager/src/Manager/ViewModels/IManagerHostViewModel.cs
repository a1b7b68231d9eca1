using System.Collections.Generic;
using CoreLib.Tools;
using SharedLib.Configuration;
using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a host with the state the server reports for it.
    /// </summary>
    public interface IManagerHostViewModel : IHostViewModel
    {
        int? DispatcherId { get; set; }

        string GroupName { get; set; }

        string HostName { get; set; }

        string IPAddress { get; set; }

        string MacAddress { get; set; }

        int Port { get; set; }

        bool IsConnected { get; set; }

        bool IsLocked { get; set; }

        bool IsSecurityEnabled { get; set; }

        bool IsMaintenanceMode { get; set; }

        HostState State { get; set; }

        ApplicationModule Module { get; set; }

        OperatingSystemInfo OsInfo { get; set; }

        int? IconId { get; set; }

        /// <summary>
        /// Gets the users logged in on the host.
        /// </summary>
        IEnumerable<IUserMemberViewModel> Users { get; }

        int UsersCount { get; }

        int X { get; set; }

        int Y { get; set; }

        int Width { get; set; }

        int Height { get; set; }
    }
}
