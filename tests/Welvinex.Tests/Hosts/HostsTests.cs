using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoreLib.Diagnostics;
using ServerService;
using SharedLib.Commands;
using SharedLib.Dispatcher.Exceptions;
using Welvinex.DAL.Entities;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.Hosts
{
    /// <summary>
    /// The hosts module's jobs, through the calls its code makes, against the server stand-in and its stand-in hosts. The
    /// module and its view models hold WPF types and cannot load here.
    /// </summary>
    public class HostsTests : StandInTestsBase
    {
        private async Task<HostComputer> AddHostAsync(int number)
        {
            var host = new HostComputer { Name = "PC-" + number, Number = number, MACAddress = "00-11-22-33-44-0" + number };
            await _service.HostAddAsync(host);
            return host;
        }

        /// <summary>
        /// Runs a host operation as the hosts module sends it: the operation type, the host id, then its parameters.
        /// </summary>
        private void RunHostOperation(ManagerToServiceOpType type, int hostId, object parameter)
        {
            var operation = _service.Dispatcher.CreateSyncOperation(CommandType.ManagerToService, type, hostId, parameter);
            operation.StartEx();
            operation.WaitCompleteEx();
        }

        /// <summary>
        /// Turns the host on as the power menu does after the wake-up; returns the dispatcher id the pushed event gives it.
        /// </summary>
        private async Task<int> TurnOnAsync(int hostId)
        {
            var connected = new TaskCompletionSource<IDictionary<HostPropertyType, object>>();
            _service.HostEvent += (sender, e) =>
            {
                if (e.HostId == hostId && e.ParametersArray[1] is IDictionary<HostPropertyType, object> changed && changed.ContainsKey(HostPropertyType.DispatcherId))
                {
                    connected.TrySetResult(changed);
                }
            };

            await _service.HostEndpointTurnOnAsync(hostId);
            Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(WAIT)));
            var changed = await connected.Task;
            Assert.Equal(true, changed[HostPropertyType.IsConnected]);
            return (int)changed[HostPropertyType.DispatcherId];
        }

        [Fact]
        public async Task LayoutMovedAndSavedIsReadBackWithItsBackground()
        {
            var host = await AddHostAsync(1);
            var group = new HostLayoutGroup { Name = "Hall" };
            await _service.HostLayoutGroupAddAsync(group);

            var saved = new TaskCompletionSource<bool>();
            var background = new TaskCompletionSource<byte[]>();
            _service.EntityEvent += (sender, e) =>
            {
                if (e is Welvinex.DAL.EntityEventArgs<HostLayoutGroup> args && args.Type == Welvinex.DAL.EntityEventType.Updated)
                {
                    saved.TrySetResult(true);
                }
                else if (e is Welvinex.DAL.EntityEventArgs<HostLayoutGroupImage> images)
                {
                    background.TrySetResult(images.AddedItems.Single(x => x.Id == group.Id).Image);
                }
            };

            group.Layouts.Add(new HostLayoutGroupLayout { HostId = host.Id, HostLayoutGroupId = group.Id, X = 144, Y = 72, Width = 72, Height = 72 });
            await _service.HostLayoutGroupUpdateAsync(group);

            Assert.Same(saved.Task, await Task.WhenAny(saved.Task, Task.Delay(WAIT)));
            var layout = (await _service.HostLayoutGroupGetAsync()).Single(x => x.Id == group.Id).Layouts.Single();
            Assert.Equal(new[] { host.Id, 144, 72 }, new[] { layout.HostId, layout.X, layout.Y });

            await _service.HostLayoutGroupImageSetAsync(group.Id, new byte[] { 1, 2, 3 });
            Assert.Same(background.Task, await Task.WhenAny(background.Task, Task.Delay(WAIT)));
            Assert.Equal(new byte[] { 1, 2, 3 }, await background.Task);
            Assert.Equal(new byte[] { 1, 2, 3 }, await _service.HostLayoutGroupImageGetAsync(group.Id));
            await _service.HostLayoutGroupImageSetAsync(group.Id, null);
            Assert.Null(await _service.HostLayoutGroupImageGetAsync(group.Id));
        }

        [Fact]
        public async Task PowerGivesTheHostADispatcherAndTheModuleRestartReplacesItsClient()
        {
            var host = await AddHostAsync(1);
            Assert.True(await _service.WakeOnLanAsync(host.MACAddress));
            Assert.False(await _service.WakeOnLanAsync("00-00-00-00-00-00"));
            var dispatcherId = await TurnOnAsync(host.Id);
            Assert.Equal(dispatcherId, _service.HostGetProperties(host.Id)[HostPropertyType.DispatcherId]);

            var dispatcher = _service.ProxyDispatcherGet(dispatcherId);
            var client = (await CoreProcess.GetProcessesAsync(dispatcher)).Single();

            RunHostOperation(ManagerToServiceOpType.RestartModule, host.Id, ModuleManagement.Restart);
            var restarted = (await CoreProcess.GetProcessesAsync(dispatcher)).Single();
            Assert.Equal(client.ProcessName, restarted.ProcessName);
            Assert.NotEqual(client.Id, restarted.Id);

            RunHostOperation(ManagerToServiceOpType.RestartModule, host.Id, ModuleManagement.ApplicationTerminate);
            Assert.Empty(await CoreProcess.GetProcessesAsync(dispatcher));

            // A restart is the power operation followed by turning the endpoints off, which leaves a PC on.
            RunHostOperation(ManagerToServiceOpType.Power, host.Id, PowerStates.Restart);
            await _service.HostEndpointTurnOffAsync(host.Id);
            Assert.Equal(dispatcherId, _service.HostGetProperties(host.Id)[HostPropertyType.DispatcherId]);

            RunHostOperation(ManagerToServiceOpType.Power, host.Id, PowerStates.Off);
            Assert.Null(_service.HostGetProperties(host.Id)[HostPropertyType.DispatcherId]);
            await Assert.ThrowsAnyAsync<Exception>(() => CoreProcess.GetProcessesAsync(dispatcher));
        }

        [Fact]
        public async Task RemoteSessionRequestReachesTheHostInTheModeAsked()
        {
            var host = await AddHostAsync(1);
            var dispatcherId = await TurnOnAsync(host.Id);

            var viewed = await _service.RemoteDesktopStartAsync(dispatcherId, true);
            var controlled = await _service.RemoteDesktopStartAsync(dispatcherId, false);
            lock (_server.State)
            {
                var sessions = _server.State.RemoteDesktopSessions.ToDictionary(x => x.Id);
                Assert.True(sessions[viewed].IsViewOnly);
                Assert.False(sessions[controlled].IsViewOnly);
                Assert.All(sessions.Values, x => Assert.Equal(host.Id, x.HostId));
            }

            var screen = await _service.HostScreenCaptureAsync(dispatcherId, 50);
            Assert.Equal("BM", new string(new[] { (char)screen[0], (char)screen[1] }));

            await _service.RemoteDesktopStopAsync(dispatcherId, viewed);
            lock (_server.State)
            {
                Assert.Equal(new[] { controlled }, _server.State.RemoteDesktopSessions.Select(x => x.Id));
            }
        }

        [Fact]
        public async Task UserLoggedInThenMovedShowsOnTheSecondHostAndOutOfOrderHostsRefuseLogins()
        {
            var first = await AddHostAsync(1);
            var second = await AddHostAsync(2);
            var user = new UserMember { Username = "player" };
            await _service.UserCreateAsync(user);

            var moved = new TaskCompletionSource<UserSessionChangedEventArgs>();
            _service.UserSessionChange += (sender, e) =>
            {
                if (e.UserId == user.Id && e.HostId == second.Id && e.State.HasFlag(SessionState.Active))
                {
                    moved.TrySetResult(e);
                }
            };

            Assert.Equal(IntegrationLib.LoginResult.Success, await _service.UserLoginAsync(user.Id, first.Id, null, false));
            Assert.Equal(IntegrationLib.LoginResult.Success, await _service.UserMoveAsync(user.Id, second.Id));
            Assert.Same(moved.Task, await Task.WhenAny(moved.Task, Task.Delay(WAIT)));
            Assert.Equal(second.Id, _service.UserSessionOpenInfoGet().Single(x => x.UserId == user.Id).HostId);

            RunHostOperation(ManagerToServiceOpType.SetHostOutOfOrderState, first.Id, true);
            Assert.Equal(IntegrationLib.LoginResult.HostInactiveOutOfOrder, await _service.UserLoginAsync(user.Id, first.Id, null, false));
            Assert.Equal(second.Id, _service.UserSessionOpenInfoGet().Single(x => x.UserId == user.Id).HostId);
        }
    }
}
