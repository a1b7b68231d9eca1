using System;
using ServerService;
using SharedLib.Dispatcher;
using Welvinex.DAL;

namespace Manager.Services
{
    /// <summary>
    /// A Welvinex server as the Manager's modules see it: the events it raises for the changes the server reports.
    /// </summary>
    public interface IRemoteWelvinexService
    {
        /// <summary>
        /// Occurs when the connection to the server is made or lost.
        /// </summary>
        event EventHandler<DispatcherStateEventArgs> ConnectionStateChange;

        /// <summary>
        /// Occurs when the operator has authenticated.
        /// </summary>
        event EventHandler<AuthEventArgs> Authenticated;

        event EventHandler<HostIdEventArgs> HostEvent;

        event EventHandler<HostPropertiesChangedEventArgs> HostPropertiesChange;

        event EventHandler<UserProfileChangeEventArgs> UserProfileChange;

        event EventHandler<UserStateChangeEventArgs> UserStateChange;

        /// <summary>
        /// Occurs after every handler of <see cref="UserStateChange"/> has run.
        /// </summary>
        event EventHandler<UserStateChangeEventArgs> UserStateChangeCompleted;

        event EventHandler<UserBalanceEventArgs> UserBalanceChange;

        /// <summary>
        /// Occurs after every handler of <see cref="UserBalanceChange"/> has run.
        /// </summary>
        event EventHandler<UserBalanceEventArgs> UserBalanceChangeCompleted;

        event EventHandler<UserBalanceCloseEventArgs> UserBalanceClose;

        event EventHandler<UserSessionChangedEventArgs> UserSessionChange;

        event EventHandler<IEntityEventArgs> EntityEvent;

        event EventHandler<ReservationEventArgs> ReservationChange;
    }
}
