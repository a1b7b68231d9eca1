// Stand-in of the Welvinex server: the listener that accepts the Managers and pushes the server's events to them.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetLib;
using SharedLib.Commands;

namespace Welvinex.Server.StandIn
{
    /// <summary>
    /// Listens for Managers on the address and port of the settings; each connection gets a <see cref="ServerDispatcher"/>
    /// working on the one <see cref="ServerState"/>.
    /// </summary>
    public sealed class ServerHost : IDisposable
    {
        #region Fields
        private readonly ServerSettings settings;
        private readonly List<ServerDispatcher> managers = new List<ServerDispatcher>();
        private TcpListener listener;
        #endregion

        #region Constructor
        public ServerHost(ServerSettings settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            State = new ServerState(this, settings.Operators);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the data the stand-in holds and the handlers of the operations.
        /// </summary>
        public ServerState State { get; }

        /// <summary>
        /// Gets the settings the stand-in runs with.
        /// </summary>
        public ServerSettings Settings => settings;

        /// <summary>
        /// Gets the address and port the stand-in listens on.
        /// </summary>
        public IPEndPoint EndPoint => (IPEndPoint)listener.LocalEndpoint;

        #endregion

        #region Functions

        public void Start()
        {
            listener = new TcpListener(IPAddress.Parse(settings.Address), settings.Port);
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = nameof(ServerHost) }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return;
                }

                var manager = new ServerDispatcher(State);
                manager.StateChanged += (sender, e) =>
                {
                    if (!e.IsConnected)
                    {
                        lock (managers)
                        {
                            managers.Remove(manager);
                        }
                    }
                };

                lock (managers)
                {
                    managers.Add(manager);
                }

                manager.Connection = new SocketConnection(socket);
            }
        }

        /// <summary>
        /// Sends the events to every Manager that has logged in, as one batch.
        /// </summary>
        public void Push(params EventArgs[] events)
        {
            ServerDispatcher[] targets;
            lock (managers)
            {
                targets = managers.ToArray();
            }

            foreach (var manager in targets)
            {
                if (manager.Operator == null || !manager.IsValid)
                {
                    continue;
                }

                try
                {
                    manager.CreateSyncOperation(CommandType.ServiceToManOperation, ServiceToManagerOpType.EventBatch, new List<EventArgs>(events)).Start();
                }
                catch (InvalidOperationException)
                {
                    // The Manager has just disconnected.
                }
            }
        }

        public void Dispose()
        {
            listener?.Stop();

            ServerDispatcher[] targets;
            lock (managers)
            {
                targets = managers.ToArray();
            }

            foreach (var manager in targets)
            {
                manager.Connection?.Close();
            }
        }

        #endregion
    }
}
