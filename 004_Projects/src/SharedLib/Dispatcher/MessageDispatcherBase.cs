using System;
using System.Collections.Generic;
using System.Buffers;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using NetLib;
using SharedLib.Commands;
using SharedLib.Dispatcher.Exceptions;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Base class of the dispatchers that exchange operations with a peer over an <see cref="IConnection"/>.
    /// <para>Each operation carries an id, a <see cref="CommandType"/> and its parameters, the first one usually the operation
    /// type. The peer hands it to its <see cref="Parsers"/>; the handler they create replies with updates, results or a
    /// failure, which reach the <see cref="ISyncOperation"/> waiting here. A command no parser handles is refused with
    /// <see cref="OperationNotSupportedException"/>. When the connection is lost the waiting operations fail.</para>
    /// </summary>
    public abstract class MessageDispatcherBase : IMessageDispatcher
    {
        #region Constants
        private const int PROTOCOL_VERSION = 1;
        #endregion

        #region Fields
        private readonly bool requireAuthentication;
        private readonly bool asyncExecution;
        private readonly object opLock = new object();
        private readonly object sendLock = new object();
        private readonly Dictionary<int, SyncOperation> operations = new Dictionary<int, SyncOperation>();
        private readonly Dictionary<int, IOperationBase> handlers = new Dictionary<int, IOperationBase>();
        private IConnection connection;
        private string hostname;
        private bool isAuthenticated;
        private int lastId;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a dispatcher.
        /// </summary>
        /// <param name="requireAuthentication">True to refuse the peer's commands until it has authenticated.</param>
        /// <param name="asyncExecution">True to run received commands on the thread pool instead of the receiving thread.</param>
        protected MessageDispatcherBase(bool requireAuthentication, bool asyncExecution)
        {
            this.requireAuthentication = requireAuthentication;
            this.asyncExecution = asyncExecution;
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when a connection is set or lost.
        /// </summary>
        public event EventHandler<DispatcherStateEventArgs> StateChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the parsers that create the handlers of received commands.
        /// </summary>
        public List<CommandParserBase> Parsers { get; } = new List<CommandParserBase>();

        /// <summary>
        /// Gets or sets the connection to the peer. Setting a connection starts receiving on it; the operations still waiting
        /// on a previous, still connected one fail.
        /// </summary>
        public IConnection Connection
        {
            get => connection;
            set
            {
                IConnection previous;
                lock (opLock)
                {
                    previous = connection;
                    connection = value;
                }

                if (previous == value)
                {
                    return;
                }

                if (previous != null)
                {
                    previous.Received -= OnReceived;
                    previous.EndpointDisconnected -= OnDisconnected;
                    if (previous.IsConnected)
                    {
                        Reset(OperationState.Aborted);
                    }
                }

                if (value != null)
                {
                    hostname = ((value as ISocketConnection)?.Socket.RemoteEndPoint as IPEndPoint)?.Address.ToString();
                    value.Received += OnReceived;
                    value.EndpointDisconnected += OnDisconnected;
                    value.Receive();
                    StateChanged?.Invoke(this, new DispatcherStateEventArgs(value.IsConnected));
                }
            }
        }

        public bool IsValid => Connection?.IsConnected == true;

        public string Hostname => hostname;

        /// <summary>
        /// Gets or sets the level of compression of sent messages, 0 for none.
        /// </summary>
        public int CompressionLevel { get; set; }

        /// <summary>
        /// Gets or sets the protocol version of the peer, known after authentication.
        /// </summary>
        public int ProtocolVersion { get; set; }

        #endregion

        #region Operations

        public ISyncOperation CreateSyncOperation(CommandType type, params object[] parameters)
        {
            return CreateOperation(MessageKind.Start, 0, type, parameters);
        }

        internal SyncOperation CreateOperation(MessageKind kind, int destinationId, CommandType type, object[] parameters)
        {
            var request = new DispatcherMessage
            {
                Kind = kind,
                Id = Interlocked.Increment(ref lastId),
                DestinationId = destinationId,
                Type = type,
                Parameters = parameters ?? new object[0],
            };

            return new SyncOperation(this, request);
        }

        /// <summary>
        /// Registers the operation for its replies and sends it.
        /// </summary>
        internal void Start(SyncOperation operation, DispatcherMessage request)
        {
            lock (opLock)
            {
                operations.Add(operation.Id, operation);
            }

            try
            {
                Send(request);
            }
            catch
            {
                Remove(operation);
                throw;
            }
        }

        /// <summary>
        /// Stops taking replies for the operation; returns false when it had already ended.
        /// </summary>
        internal bool Remove(SyncOperation operation)
        {
            lock (opLock)
            {
                return operations.Remove(operation.Id);
            }
        }

        internal void Send(DispatcherMessage message)
        {
            var current = Connection;
            if (current == null || !current.IsConnected)
            {
                throw new InvalidOperationException("The dispatcher is not connected.");
            }

            var frame = message.ToFrame(CompressionLevel);
            lock (sendLock)
            {
                current.Send(frame, 0, frame.Length);
            }
        }

        #endregion

        #region Authentication

        /// <summary>
        /// Sends the headers, completed by <see cref="OnPreAuthenticate"/>, to the peer.
        /// </summary>
        /// <exception cref="AccessDeniedException">The peer refused them.</exception>
        public void Authenticate(Dictionary<string, object> authHeaders)
        {
            if (authHeaders == null)
            {
                throw new ArgumentNullException(nameof(authHeaders));
            }

            OnPreAuthenticate(authHeaders);

            var operation = CreateOperation(MessageKind.Authenticate, 0, default, new object[] { authHeaders, PROTOCOL_VERSION });
            operation.StartEx();
            operation.WaitCompleteEx();

            ProtocolVersion = (int)((object[])operation.Data)[0];
        }

        /// <summary>
        /// Adds this side's headers before they are sent to the peer.
        /// </summary>
        protected virtual void OnPreAuthenticate(Dictionary<string, object> authHeaders)
        {
        }

        /// <summary>
        /// Decides whether the headers the peer sent authenticate it.
        /// </summary>
        protected virtual bool OnAuthenticate(Dictionary<string, object> authHeaders)
        {
            return true;
        }

        private void OnAuthenticateRequest(DispatcherMessage message)
        {
            try
            {
                if (!OnAuthenticate((Dictionary<string, object>)message.Parameters[0]))
                {
                    Fail(message.Id, new AccessDeniedException("Authentication failed."));
                    return;
                }

                lock (opLock)
                {
                    isAuthenticated = true;
                }

                ProtocolVersion = (int)message.Parameters[1];
                Reply(message.Id, new DispatcherMessage { State = OperationState.Completed, Parameters = new object[] { PROTOCOL_VERSION } });
            }
            catch (Exception ex)
            {
                Fail(message.Id, ex);
            }
        }

        #endregion

        #region Receiving

        private void OnReceived(object sender, SentReceivedEventArgs e)
        {
            if (e.Flags.HasFlag(DataFlags.Control))
            {
                return;
            }

            DispatcherMessage message;
            try
            {
                message = DispatcherMessage.FromFrame(e.Data.ToArray());
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{GetType()} : unreadable message : {ex}");
                return;
            }

            switch (message.Kind)
            {
                case MessageKind.Start:
                    OnCommand(message);
                    break;

                case MessageKind.Update:
                    var handler = GetHandler(message.Id);
                    if (handler != null)
                    {
                        Enqueue(handler, message.Data != null ? () => handler.Update(message.Data) : (Action)(() => handler.Update(message.Parameters)));
                    }
                    break;

                case MessageKind.Release:
                    var released = GetHandler(message.Id);
                    if (released != null)
                    {
                        Enqueue(released, released.Release);
                    }
                    break;

                case MessageKind.Reply:
                    OnReply(message);
                    break;

                case MessageKind.Authenticate:
                    OnAuthenticateRequest(message);
                    break;
            }
        }

        private void OnCommand(DispatcherMessage message)
        {
            bool allowed;
            lock (opLock)
            {
                allowed = !requireAuthentication || isAuthenticated;
            }

            if (!allowed)
            {
                Fail(message.Id, new AccessDeniedException("Authentication required."));
                return;
            }

            var command = new DispatcherCommand(this, message.Id, message.Type, message.Parameters ?? new object[0]) { DestinationId = message.DestinationId };
            try
            {
                if (!Parsers.Any(parser => parser.TryParse(command)) || command.Operation == null)
                {
                    Fail(message.Id, new OperationNotSupportedException($"Operation {message.Type} is not supported."));
                    return;
                }
            }
            catch (Exception ex)
            {
                Fail(message.Id, ex);
                return;
            }

            var handler = command.Operation;
            lock (opLock)
            {
                handlers[message.Id] = handler;
            }

            Enqueue(handler, handler.Execute);
        }

        private void OnReply(DispatcherMessage message)
        {
            SyncOperation operation;
            lock (opLock)
            {
                if (!operations.TryGetValue(message.Id, out operation))
                {
                    return;
                }

                if (message.State == OperationState.Completed || message.State == OperationState.Failed)
                {
                    operations.Remove(message.Id);
                }
            }

            operation.OnReply(message);
        }

        private IOperationBase GetHandler(int id)
        {
            lock (opLock)
            {
                handlers.TryGetValue(id, out var handler);
                return handler;
            }
        }

        /// <summary>
        /// Runs a step of the handler, on the thread pool after its previous steps when execution is asynchronous; a step that
        /// throws fails the operation.
        /// </summary>
        private void Enqueue(IOperationBase handler, Action step)
        {
            void Run()
            {
                try
                {
                    step();
                }
                catch (Exception ex)
                {
                    Fail(((DispatcherCommand)handler.Command).Id, ex);
                }
            }

            if (!asyncExecution)
            {
                Run();
                return;
            }

            lock (opLock)
            {
                handler.Queue = handler.Queue.ContinueWith(_ => Run(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            }
        }

        #endregion

        #region Replying

        /// <summary>
        /// Sends a reply of a received operation; a completion or a failure ends it. A reply that cannot be sent is dropped,
        /// as its caller is gone.
        /// </summary>
        internal void Reply(int id, DispatcherMessage reply)
        {
            reply.Kind = MessageKind.Reply;
            reply.Id = id;

            if (reply.State == OperationState.Completed || reply.State == OperationState.Failed)
            {
                lock (opLock)
                {
                    handlers.Remove(id);
                }
            }

            try
            {
                try
                {
                    Send(reply);
                }
                catch (SerializationException ex)
                {
                    Send(new DispatcherMessage { Kind = MessageKind.Reply, Id = id, State = OperationState.Failed, Parameters = new object[] { ex } });
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"{GetType()} : reply {id} not sent : {ex.Message}");
            }
        }

        private void Fail(int id, Exception error)
        {
            Reply(id, new DispatcherMessage { State = OperationState.Failed, Parameters = new object[] { error } });
        }

        /// <summary>
        /// Stops passing updates to the handler.
        /// </summary>
        internal void Remove(int id, IOperationBase handler)
        {
            lock (opLock)
            {
                if (handlers.TryGetValue(id, out var current) && current == handler)
                {
                    handlers.Remove(id);
                }
            }
        }

        #endregion

        #region Reset

        private void OnDisconnected(object sender, ConnectDisconnectEventArgs e)
        {
            if (sender == Connection)
            {
                Reset(OperationState.Aborted);
            }
        }

        private void Reset(OperationState state)
        {
            OnReset(state);
            StateChanged?.Invoke(this, new DispatcherStateEventArgs(false));
        }

        /// <summary>
        /// Ends the operations of the lost connection: the waiting ones end with the state, the running handlers are aborted,
        /// and the peer has to authenticate again.
        /// </summary>
        protected virtual void OnReset(OperationState state)
        {
            SyncOperation[] waiting;
            IOperationBase[] running;
            lock (opLock)
            {
                waiting = operations.Values.ToArray();
                operations.Clear();
                running = handlers.Values.ToArray();
                handlers.Clear();
                isAuthenticated = false;
            }

            foreach (var operation in waiting)
            {
                operation.OnReply(new DispatcherMessage { Kind = MessageKind.Reply, Id = operation.Id, State = state });
            }

            foreach (var handler in running)
            {
                Enqueue(handler, handler.Abort);
            }
        }

        #endregion
    }
}
