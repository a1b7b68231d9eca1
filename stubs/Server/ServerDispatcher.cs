// Stand-in of the Welvinex server: the dispatcher of one Manager's connection, its login and its operations.
using System.Collections.Generic;
using System.Linq;
using Manager.Services;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;

namespace Welvinex.Server.StandIn
{
    /// <summary>
    /// The server side of one Manager's connection: it requires the operator's login and hands the Manager's operations to
    /// the <see cref="ServerState"/>.
    /// </summary>
    public sealed class ServerDispatcher : MessageDispatcherBase
    {
        #region Constants
        private const string COMPUTER_NAME = "COMPUTER_NAME";
        private const string MAC_ADDRESS = "CONNECTION_MAC_ADDERESS";
        #endregion

        #region Fields
        private readonly ServerState state;
        #endregion

        #region Constructor
        public ServerDispatcher(ServerState state) : base(true, true)
        {
            this.state = state;
            Parsers.Add(new OperationParser(state));
            Parsers.Add(new ServerState.HostOperationParser(state));
            Parsers.Add(new ServerState.HostFileParser(state));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the operator logged in on this connection, null before the login.
        /// </summary>
        public UserOperator Operator { get; private set; }

        /// <summary>
        /// Gets the name of the Manager's computer.
        /// </summary>
        public string ComputerName { get; private set; }

        /// <summary>
        /// Gets the MAC address of the Manager's connection.
        /// </summary>
        public string MacAddress { get; private set; }

        #endregion

        #region Authentication

        protected override bool OnAuthenticate(Dictionary<string, object> authHeaders)
        {
            authHeaders.TryGetValue(WelvinexService.USER_NAME_HEADER, out var username);
            authHeaders.TryGetValue(WelvinexService.PASSWORD_HEADER, out var password);
            authHeaders.TryGetValue(COMPUTER_NAME, out var computerName);
            authHeaders.TryGetValue(MAC_ADDRESS, out var macAddress);

            lock (state)
            {
                Operator = state.Authenticate(username as string, password as string);
            }

            ComputerName = computerName as string;
            MacAddress = macAddress as string;
            return Operator != null;
        }

        protected override void OnReset(OperationState operationState)
        {
            base.OnReset(operationState);
            Operator = null;
        }

        #endregion

        #region Operations

        /// <summary>
        /// Creates the handlers of the operations the Manager sends: the operation type first, then its parameters.
        /// </summary>
        private sealed class OperationParser : CommandParserBase
        {
            private readonly ServerState state;

            public OperationParser(ServerState state)
            {
                this.state = state;
            }

            public override bool TryParse(IDispatcherCommand cmd)
            {
                if (cmd.Type != CommandType.ManagerToService && cmd.Type != CommandType.Sales && cmd.Type != CommandType.HostBase)
                {
                    return false;
                }

                if (cmd.ParamsArray.Length == 0 || !(cmd.ParamsArray[0] is ManagerToServiceOpType type) || !state.Handles(type))
                {
                    return false;
                }

                cmd.Operation = new ServerOperation(cmd, state, type);
                return true;
            }
        }

        /// <summary>
        /// Runs one operation of the Manager and replies with its results; a refusal is the exception its handler throws.
        /// </summary>
        private sealed class ServerOperation : IOperationBase
        {
            private readonly ServerState state;
            private readonly ManagerToServiceOpType type;

            public ServerOperation(IDispatcherCommand cmd, ServerState state, ManagerToServiceOpType type) : base(cmd)
            {
                this.state = state;
                this.type = type;
            }

            public override void Execute()
            {
                object result;
                lock (state)
                {
                    result = state.Run(type, (ServerDispatcher)Dispatcher, Command.ParamsArray.Skip(1).ToArray());
                }

                RaiseCompleted(result as object[] ?? new[] { result });
            }
        }

        #endregion
    }
}
