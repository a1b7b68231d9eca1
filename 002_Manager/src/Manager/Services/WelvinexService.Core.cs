using System;
using System.Collections.Generic;
using System.Net.Sockets;
using NetLib;
using ServerService;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Configuration;
using SharedLib.Dispatcher;
using Welvinex.DAL;

namespace Manager.Services
{
    /// <summary>
    /// Client of one Welvinex server: the connection, the operator's authentication and the events the server pushes.
    /// <para>The remote operations are in the other parts of this class; each sends one <see cref="ManagerToServiceOpType"/>
    /// through <see cref="Dispatcher"/> and waits for its result. The server's own operations reach
    /// <see cref="ProcessEventArgs(HostIdEventArgs)"/> and its overloads through <see cref="ServiceDispatcherRouter"/>.</para>
    /// </summary>
    public partial class WelvinexService : PropertyChangedBase, IRemoteWelvinexService
    {
        #region Constants

        /// <summary>
        /// The command type of the operations sent to the server's worker.
        /// </summary>
        private const int WorkerRequest = (int)CommandType.ManagerToService;

        /// <summary>
        /// Header that carries the operator's user name when authenticating.
        /// </summary>
        public const string USER_NAME_HEADER = "USER_NAME";

        /// <summary>
        /// Header that carries the operator's password when authenticating.
        /// </summary>
        public const string PASSWORD_HEADER = "PASSWORD";

        #endregion

        #region Fields

        /// <summary>
        /// Names of the entity properties the server assigns; copied back to the caller's entity after an add or update.
        /// </summary>
        private static readonly string[] propertiesSet = { "Id", "CreatedTime", "CreatedById", "ModifiedTime", "ModifiedById" };

        /// <summary>
        /// Time in milliseconds an operation that prints a fiscal receipt may take.
        /// </summary>
        private readonly int _fiscalTransactionTimeout = 3 * 60 * 1000;

        private readonly ServiceConnectionConfig config;
        private bool isAuthenticated;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the client of the server the configuration names; it connects on <see cref="Connect"/>.
        /// </summary>
        public WelvinexService(ServiceConnectionConfig config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));

            Dispatcher = new ManagerDispatcher();
            Dispatcher.StateChanged += OnDispatcherStateChanged;
            ServiceDispatcherRouter.Set(this, Dispatcher);
        }

        /// <summary>
        /// Gets the name the server list shows for this server.
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(config.FriendlyName) ? config.HostName : config.FriendlyName;

        #endregion

        #region Events

        public event EventHandler<DispatcherStateEventArgs> ConnectionStateChange;
        public event EventHandler<AuthEventArgs> Authenticated;
        public event EventHandler<HostIdEventArgs> HostEvent;
        public event EventHandler<HostPropertiesChangedEventArgs> HostPropertiesChange;
        public event EventHandler<UserProfileChangeEventArgs> UserProfileChange;
        public event EventHandler<UserProfileChangeEventArgs> UserProfileChangeCompleted;
        public event EventHandler<UserStateChangeEventArgs> UserStateChange;
        public event EventHandler<UserStateChangeEventArgs> UserStateChangeCompleted;
        public event EventHandler<UserBalanceEventArgs> UserBalanceChange;
        public event EventHandler<UserBalanceEventArgs> UserBalanceChangeCompleted;
        public event EventHandler<UserBalanceCloseEventArgs> UserBalanceClose;
        public event EventHandler<UserSessionChangedEventArgs> UserSessionChange;
        public event EventHandler<UserSessionChangedEventArgs> UserSessionChangeCompleted;
        public event EventHandler<UsageSessionChangedEventArgs> UsageSessionChanged;
        public event EventHandler<WaitingLineEventArgs> WaitingLineChange;
        public event EventHandler<OrderEventArgsBase> OrderEvent;
        public event EventHandler<IEntityEventArgs> EntityEvent;
        public event EventHandler<ReservationEventArgs> ReservationChange;
        public event EventHandler<LicenseReservationEventArgs> LicenseReservationChange;
        public event EventHandler<LogChangeEventArgs> LogChange;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the dispatcher that exchanges operations with the server.
        /// </summary>
        public ManagerDispatcher Dispatcher { get; }

        /// <summary>
        /// Gets a value that indicates whether the server is connected.
        /// </summary>
        public bool IsConnected => Dispatcher.IsValid;

        /// <summary>
        /// Gets a value that indicates whether the operator has authenticated on the current connection.
        /// </summary>
        public bool IsAuthenticated
        {
            get => isAuthenticated;
            private set => SetProperty(ref isAuthenticated, value);
        }

        #endregion

        #region Connection

        /// <summary>
        /// Connects to the server over TCP, WS or WSS as the configuration's <see cref="ServiceConnectionConfig.Type"/> says.
        /// </summary>
        public void Connect()
        {
            IConnection connection;
            string scheme;
            switch (config.Type)
            {
                case 0:
                    connection = new SocketConnection();
                    scheme = "tcp";
                    break;
                case 1:
                    connection = new ClientWebSocketConnection();
                    scheme = "ws";
                    break;
                case 2:
                    connection = new ClientWebSocketConnection();
                    scheme = "wss";
                    break;
                default:
                    throw new NotSupportedException($"Connection type {config.Type} is not supported.");
            }

            connection.Connect(new UriBuilder(scheme, config.HostName, config.Port).Uri);

            if (config.KeepAlive)
            {
                SetKeepAlive((connection as ISocketConnection)?.Socket ?? (connection as ClientWebSocketConnection)?.Socket);
            }

            Dispatcher.CompressionLevel = config.CompressionLevel;
            Dispatcher.Connection = connection;
        }

        /// <summary>
        /// Authenticates the operator on the current connection.
        /// </summary>
        /// <exception cref="SharedLib.Dispatcher.Exceptions.AccessDeniedException">The server refused the credentials.</exception>
        public void Authenticate(string username, string password)
        {
            Dispatcher.ThrowIfInvalidDispatcher();

            Dispatcher.Authenticate(new Dictionary<string, object>
            {
                { USER_NAME_HEADER, username },
                { PASSWORD_HEADER, password },
            });

            IsAuthenticated = true;
            Authenticated?.Invoke(this, new AuthEventArgs());
        }

        /// <summary>
        /// Logs the operator out by closing the connection to the server; whoever listens hears the lost connection before
        /// this returns.
        /// </summary>
        public void Logout()
        {
            var connection = Dispatcher.Connection;
            Dispatcher.Connection = null;
            connection?.Close();
            IsAuthenticated = false;
        }

        /// <summary>
        /// Gets a dispatcher that sends operations to the host the server knows by the dispatcher id.
        /// </summary>
        public IMessageDispatcher ProxyDispatcherGet(int dispatcherId)
        {
            return new ClientProxyDispatcher(Dispatcher, dispatcherId);
        }

        private void SetKeepAlive(Socket socket)
        {
            var values = new byte[12];
            BitConverter.GetBytes(1u).CopyTo(values, 0);
            BitConverter.GetBytes((uint)config.KeepAliveTimeout).CopyTo(values, 4);
            BitConverter.GetBytes((uint)config.KeepAliveInterval).CopyTo(values, 8);

            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            socket.IOControl(IOControlCode.KeepAliveValues, values, null);
        }

        private void OnDispatcherStateChanged(object sender, DispatcherStateEventArgs e)
        {
            if (!e.IsConnected)
            {
                IsAuthenticated = false;
            }

            RaisePropertyChanged(nameof(IsConnected));
            ConnectionStateChange?.Invoke(this, e);
        }

        #endregion

        #region Results

        /// <summary>
        /// Gets the result at the index of the completed operation.
        /// </summary>
        protected T GetProtoResult<T>(ISyncOperation operation, int index = 0)
        {
            return (T)((object[])operation.Data)[index];
        }

        #endregion

        #region Server events

        public void ProcessEventArgs(HostIdEventArgs e)
        {
            HostEvent?.Invoke(this, e);
        }

        public void ProcessEventArgs(HostPropertiesChangedEventArgs e)
        {
            HostPropertiesChange?.Invoke(this, e);
        }

        public void ProcessEventArgs(UserProfileChangeEventArgs e)
        {
            UserProfileChange?.Invoke(this, e);
            UserProfileChangeCompleted?.Invoke(this, e);
        }

        public void ProcessEventArgs(UserStateChangeEventArgs e)
        {
            UserStateChange?.Invoke(this, e);
            UserStateChangeCompleted?.Invoke(this, e);
        }

        public void ProcessEventArgs(UserBalanceEventArgs e)
        {
            UserBalanceChange?.Invoke(this, e);
            UserBalanceChangeCompleted?.Invoke(this, e);
        }

        public void ProcessEventArgs(UserBalanceCloseEventArgs e)
        {
            UserBalanceClose?.Invoke(this, e);
        }

        public void ProcessEventArgs(UserSessionChangedEventArgs e)
        {
            UserSessionChange?.Invoke(this, e);
            UserSessionChangeCompleted?.Invoke(this, e);
        }

        public void ProcessEventArgs(UsageSessionChangedEventArgs e)
        {
            UsageSessionChanged?.Invoke(this, e);
        }

        public void ProcessEventArgs(WaitingLineEventArgs e)
        {
            WaitingLineChange?.Invoke(this, e);
        }

        public void ProcessEventArgs(OrderEventArgsBase e)
        {
            OrderEvent?.Invoke(this, e);
        }

        public void ProcessEventArgs(IEntityEventArgs e)
        {
            EntityEvent?.Invoke(this, e);
        }

        public void ProcessEventArgs(ReservationEventArgs e)
        {
            ReservationChange?.Invoke(this, e);
        }

        public void ProcessEventArgs(LicenseReservationEventArgs e)
        {
            LicenseReservationChange?.Invoke(this, e);
        }

        public void ProcessEventArgs(LogChangeEventArgs e)
        {
            LogChange?.Invoke(this, e);
        }

        #endregion
    }
}
