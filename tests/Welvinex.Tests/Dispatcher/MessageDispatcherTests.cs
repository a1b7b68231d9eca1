using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetLib;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using SharedLib.Dispatcher.Exceptions;
using Xunit;

namespace Welvinex.Tests.Dispatcher
{
    public class MessageDispatcherTests : IDisposable
    {
        private const int WAIT = 10000;

        private readonly TestDispatcher _client = new TestDispatcher(false);
        private readonly TestDispatcher _server;
        private readonly TestParser _parser = new TestParser();
        private readonly SocketConnection _clientConnection = new SocketConnection();
        private readonly SocketConnection _serverConnection;

        public MessageDispatcherTests() : this(false)
        {
        }

        private MessageDispatcherTests(bool requireAuthentication)
        {
            _server = new TestDispatcher(requireAuthentication);
            _server.Parsers.Add(_parser);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _clientConnection.Connect(new Uri($"tcp://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}"));
            _serverConnection = new SocketConnection(listener.AcceptSocket());
            listener.Stop();

            _client.Connection = _clientConnection;
            _server.Connection = _serverConnection;
        }

        public void Dispose()
        {
            _clientConnection.Close();
            _serverConnection.Close();
        }

        private ISyncOperation Create(ManagerToServiceOpType opType, params object[] parameters)
        {
            var all = new object[parameters.Length + 1];
            all[0] = opType;
            parameters.CopyTo(all, 1);
            var operation = _client.CreateSyncOperation(CommandType.Sales, all);
            operation.Timeout = WAIT;
            return operation;
        }

        [Fact]
        public void RequestReturnsItsResult()
        {
            _client.CompressionLevel = 9;

            var operation = Create(ManagerToServiceOpType.StockAdd, 2, 40);
            operation.StartEx();
            operation.WaitCompleteEx();

            Assert.Equal(42, ((object[])operation.Data)[0]);
        }

        [Fact]
        public void UpdatesComeBackInOrderUntilRelease()
        {
            var operation = Create(ManagerToServiceOpType.StockSet);
            operation.StartEx();

            operation.SendUpdate(1);
            operation.SendUpdate(2);
            operation.WaitUpdateEx();
            Assert.Equal(2, ((object[])operation.Data)[0]);
            operation.WaitUpdateEx();
            Assert.Equal(4, ((object[])operation.Data)[0]);

            operation.SendUpdate(new byte[] { 9, 1, 2, 9 }, 1, 2);
            operation.WaitUpdateEx();
            Assert.Equal(new byte[] { 1, 2 }, operation.DataObject);

            operation.Release();
            Assert.True(_parser.Released.Wait(WAIT));
        }

        [Fact]
        public void FailuresOfTheHandlerAreRaisedOnTheCallersSide()
        {
            var denied = Create(ManagerToServiceOpType.StockRemove, "VoidClosedShiftInvoices");
            denied.StartEx();
            Assert.Equal("VoidClosedShiftInvoices", Assert.Throws<AccessDeniedException>(() => denied.WaitCompleteEx()).Message);

            var thrown = Create(ManagerToServiceOpType.StockGet, "broken");
            Assert.Equal("broken", Assert.Throws<InvalidOperationException>(() => thrown.StartEx()).Message);
        }

        [Fact]
        public void AMessageHoldingATypeOutsideTheProgramIsNotRead()
        {
            var foreign = Create(ManagerToServiceOpType.StockAdd, 1, 1, new Version(1, 0));
            foreign.Timeout = 500;
            Assert.Throws<TimeoutException>(() => foreign.StartEx());

            var operation = Create(ManagerToServiceOpType.StockAdd, 1, 1);
            operation.StartEx();
            operation.WaitCompleteEx();
            Assert.Equal(2, ((object[])operation.Data)[0]);
        }

        [Fact]
        public void OperationNoParserHandlesIsRefused()
        {
            var operation = _client.CreateSyncOperation(CommandType.Retrieve, FileOperations.FileExists, "a");
            operation.Timeout = WAIT;

            Assert.Throws<OperationNotSupportedException>(() => operation.StartEx());
        }

        [Fact]
        public void CommandsWaitForAuthenticationAndTheHeadersReachThePeer()
        {
            using (var test = new MessageDispatcherTests(true))
            {
                var early = test.Create(ManagerToServiceOpType.StockAdd, 1, 1);
                Assert.Throws<AccessDeniedException>(() => early.StartEx());

                Assert.Throws<AccessDeniedException>(() => test._client.Authenticate(new Dictionary<string, object> { ["PASSWORD"] = "wrong" }));
                test._client.Authenticate(new Dictionary<string, object> { ["PASSWORD"] = "secret" });

                Assert.Equal("secret", test._server.Headers["PASSWORD"]);
                Assert.Equal(Environment.MachineName, test._server.Headers["COMPUTER_NAME"]);

                var operation = test.Create(ManagerToServiceOpType.StockAdd, 1, 1);
                operation.StartEx();
                operation.WaitCompleteEx();
                Assert.Equal(2, ((object[])operation.Data)[0]);
            }
        }

        [Fact]
        public void LostConnectionFailsTheWaitingOperation()
        {
            var lost = new ManualResetEventSlim();
            _client.StateChanged += (sender, e) => lost.Set();
            var operation = Create(ManagerToServiceOpType.StockGetLogical);
            operation.StartEx();

            var wait = operation.WaitCompleteAsync();
            _serverConnection.Close();

            Assert.Throws<IOException>(() => wait.GetAwaiter().GetResult());
            Assert.True(lost.Wait(WAIT));
            Assert.False(_client.IsValid);
            Assert.True(_parser.Aborted.Wait(WAIT));
        }

        private class TestDispatcher : MessageDispatcherBase
        {
            public TestDispatcher(bool requireAuthentication) : base(requireAuthentication, true)
            {
            }

            public Dictionary<string, object> Headers { get; private set; }

            protected override void OnPreAuthenticate(Dictionary<string, object> authHeaders)
            {
                authHeaders["COMPUTER_NAME"] = Environment.MachineName;
            }

            protected override bool OnAuthenticate(Dictionary<string, object> authHeaders)
            {
                Headers = authHeaders;
                return (string)authHeaders["PASSWORD"] == "secret";
            }
        }

        private class TestParser : CommandParserBase
        {
            public readonly SemaphoreSlim Released = new SemaphoreSlim(0);

            public readonly SemaphoreSlim Aborted = new SemaphoreSlim(0);

            public override bool TryParse(IDispatcherCommand cmd)
            {
                if (cmd.Type != CommandType.Sales)
                    return false;

                cmd.Operation = new TestOperation(cmd, this);
                return true;
            }
        }

        private class TestOperation : IOperationBase
        {
            private readonly TestParser _parser;

            public TestOperation(IDispatcherCommand cmd, TestParser parser) : base(cmd)
            {
                _parser = parser;
            }

            public override void Execute()
            {
                switch (GetParameterAt<ManagerToServiceOpType>(0))
                {
                    case ManagerToServiceOpType.StockAdd:
                        RaiseCompleted(GetParameterAt<int>(1) + GetParameterAt<int>(2));
                        break;
                    case ManagerToServiceOpType.StockRemove:
                        RaiseStarted();
                        RaiseFailed(new AccessDeniedException(GetParameterAt<string>(1)));
                        break;
                    case ManagerToServiceOpType.StockGet:
                        throw new InvalidOperationException(GetParameterAt<string>(1));
                    default:
                        RaiseStarted();
                        break;
                }
            }

            public override void Update(params object[] parameters)
            {
                RaiseOperationUpdate(GetParameterAt<int>(0, parameters) * 2);
            }

            public override void Update(byte[] data)
            {
                RaiseOperationUpdate(data, 0, data.Length);
            }

            public override void Abort()
            {
                _parser.Aborted.Release();
                base.Release();
            }

            public override void Release()
            {
                _parser.Released.Release();
                base.Release();
            }
        }
    }
}
