using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Manager.Services;
using ServerService;
using SharedLib.Commands;
using SharedLib.Configuration;
using SharedLib.Dispatcher.Exceptions;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Server.StandIn;
using Xunit;

namespace Welvinex.Tests.Service
{
    public class WelvinexServiceTests : IDisposable
    {
        private const int WAIT = 10000;

        private readonly ServerHost _server;
        private readonly WelvinexService _service;

        public WelvinexServiceTests()
        {
            var settings = new ServerSettings { Address = "127.0.0.1", Port = 0 };
            settings.Operators.Add(new OperatorAccount { Username = "admin", Password = "s3cret" });
            _server = new ServerHost(settings);
            _server.Start();

            var config = new ServiceConnectionConfig();
            config.SetDefaults();
            config.Port = _server.EndPoint.Port;
            _service = new WelvinexService(config);
            _service.Connect();
        }

        public void Dispose()
        {
            _service.Logout();
            _server.Dispose();
        }

        [Fact]
        public void LoginChecksTheOperatorsPassword()
        {
            var authenticated = 0;
            _service.Authenticated += (sender, e) => authenticated++;

            Assert.Throws<AccessDeniedException>(() => _service.Authenticate("admin", "wrong"));
            Assert.False(_service.IsAuthenticated);

            _service.Authenticate("ADMIN", "s3cret");
            Assert.True(_service.IsAuthenticated);
            Assert.Equal(1, authenticated);

            _service.Logout();
            Assert.False(_service.IsAuthenticated);
        }

        [Fact]
        public async Task ProductGroupIsAddedReadUpdatedAndRemoved()
        {
            _service.Authenticate("admin", "s3cret");
            var group = new ProductGroup { Name = "Drinks" };

            await _service.ProductGroupAddAsync(group);
            Assert.NotEqual(0, group.Id);
            Assert.Equal("Drinks", (await _service.ProductGroupGetAsync()).Single(x => x.Id == group.Id).Name);

            group.Name = "Cold drinks";
            await _service.ProductGroupUpdateAsync(group);
            Assert.Equal("Cold drinks", (await _service.ProductGroupGetAsync()).Single().Name);

            await _service.ProductGroupRemoveAsync(group.Id);
            Assert.Empty(await _service.ProductGroupGetAsync());
        }

        [Fact]
        public async Task HostStateChangeReachesHostEventSubscribers()
        {
            _service.Authenticate("admin", "s3cret");
            var host = new HostComputer { Name = "PC-1", Number = 1 };
            await _service.HostAddAsync(host);

            var changed = new TaskCompletionSource<HostIdEventArgs>();
            _service.HostEvent += (sender, e) =>
            {
                if (e.Type == HostEventType.PropertiesChanged)
                {
                    changed.TrySetResult(e);
                }
            };

            var operation = _service.Dispatcher.CreateSyncOperation(CommandType.ManagerToService, ManagerToServiceOpType.SetHostLockState, host.Id, true);
            operation.StartEx();
            operation.WaitCompleteEx();

            Assert.Same(changed.Task, await Task.WhenAny(changed.Task, Task.Delay(WAIT)));
            var pushed = await changed.Task;
            Assert.Equal(host.Id, pushed.HostId);
            Assert.Equal(true, ((IDictionary<HostPropertyType, object>)pushed.ParametersArray[1])[HostPropertyType.IsLocked]);
            Assert.True((bool)_service.HostGetProperties(host.Id)[HostPropertyType.IsLocked]);
        }

        [Fact]
        public async Task RefusedOperationRaisesTheServersException()
        {
            _service.Authenticate("admin", "s3cret");

            var refused = await Assert.ThrowsAsync<ShiftException>(() => _service.ShiftStartAsync(100));

            Assert.Equal(ShiftExceptionErrorCode.NoRegister, refused.ErrorCode);
        }
    }
}
