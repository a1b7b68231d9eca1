using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IntegrationLib;
using Manager.ViewModels;
using ServerService;
using SharedLib;
using TransformLib;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.WaitingLine
{
    /// <summary>
    /// The waiting line, reservation, multi-login and license reservation modules cannot load here (their types hold WPF
    /// views), so their jobs are checked through the service calls they make against the stand-in.
    /// </summary>
    public class WaitingLineTests : StandInTestsBase
    {
        [Fact]
        public async Task TheSecondUserMovedToTheTopGetsTheFreeHostAndTheFirstLeavesTheLineOnLoggingIn()
        {
            var group = await AddHostGroupAsync("Main");
            var host = await AddHostAsync(1, group.Id);
            var members = await AddUserGroupAsync(new UserGroup { Name = "Members" });
            var first = await AddUserAsync("first", members.Id);
            var second = await AddUserAsync("second", members.Id);

            await _service.WaitingLineAddUserAsync(first.Id, group.Id);
            var entry = (await _service.WaitingLineAddUserAsync(second.Id, group.Id)).Single();
            Assert.Equal(2, entry.Position);

            var moved = new TaskCompletionSource<WaitingLineEventArgs>();
            _service.WaitingLineChange += (sender, e) =>
            {
                if (e.ActiveEntries.OrderBy(x => x.Position).First().UserId == second.Id)
                    moved.TrySetResult(e);
            };
            await _service.WaitingLineEntryMoveToAsync(entry.Id, 1);
            var line = (await WaitForAsync(moved)).ActiveEntries.OrderBy(x => x.Position).ToList();
            Assert.Equal(new[] { second.Id, first.Id }, line.Select(x => x.UserId));
            Assert.Equal(new int?[] { host.Id, null }, line.Select(x => x.EstimatedHostId));

            await _service.UserLoginAsync(first.Id, host.Id, null, false);
            var left = (await _service.WaitingLineEntryInfoGetAsync()).Single();
            Assert.Equal(second.Id, left.UserId);
            Assert.Equal(1, left.Position);

            var freed = new TaskCompletionSource<WaitingLineEventArgs>();
            _service.WaitingLineChange += (sender, e) =>
            {
                if (e.ActiveEntries.Any(x => x.UserId == second.Id && x.EstimatedHostId == host.Id))
                    freed.TrySetResult(e);
            };
            await _service.UserLogoutAsync(first.Id);
            await WaitForAsync(freed);
        }

        [Fact]
        public async Task AUserOfAGroupDisallowedForTheHostGroupIsRefusedAPlaceInItsLine()
        {
            var main = await AddHostGroupAsync("Main");
            var vip = await AddHostGroupAsync("VIP");
            var kids = await AddUserGroupAsync(new UserGroup { Name = "Kids", DissalowedHostGroups = { new UserGroupHostDisallowed { HostGroupId = vip.Id, IsDisallowed = true } } });
            var user = await AddUserAsync("kid", kids.Id);

            Assert.True(await _service.UserGroupHostDisallowedGetAsync(kids.Id, vip.Id));
            var refused = await Assert.ThrowsAsync<WaitingLineException>(() => _service.WaitingLineAddUserAsync(user.Id, vip.Id));
            Assert.Equal(WaitingLineExceptionErrorCode.DisallowedHostGroup, refused.ErrorCode);

            var entries = await _service.WaitingLineAddUserAsync(user.Id);
            Assert.Equal(main.Id, entries.Single().HostGroupId);
        }

        [Fact]
        public async Task AReservationIsAddedEditedAndDeletedWithTheChangeSeenEachTime()
        {
            var host = await AddHostAsync(1, null);
            var user = await AddUserAsync("booker", 0);
            var changes = new SemaphoreSlim(0);
            _service.ReservationChange += (sender, e) => changes.Release();
            var day = new ReservationFilter { Start = DateTime.Today.AddDays(1), End = DateTime.Today.AddDays(2) };

            var added = await _service.ReservationAddAsync(Reservation(DateTime.Today.AddDays(1).AddHours(10), 60, host.Id, user.Id));
            Assert.True(await changes.WaitAsync(WAIT));
            Assert.NotEqual(0, added.Id);

            added.Duration = 90;
            await _service.ReservationUpdateAsync(added);
            Assert.True(await changes.WaitAsync(WAIT));
            var listed = (await _service.ReservationInfoGetAsync(day)).Single();
            Assert.Equal(new[] { 90, host.Id, user.Id }, new[] { listed.Duration, listed.Hosts.Single().HostId, listed.Users.Single().UserId });

            await _service.ReservationRemoveAsync(added.Id);
            Assert.True(await changes.WaitAsync(WAIT));
            Assert.Empty(await _service.ReservationInfoGetAsync(day));
        }

        [Fact]
        public async Task AReservationOverlappingAnotherOnTheSameHostIsRefused()
        {
            var first = await AddHostAsync(1, null);
            var second = await AddHostAsync(2, null);
            var start = DateTime.Today.AddDays(1).AddHours(10);
            await _service.ReservationAddAsync(Reservation(start, 60, first.Id, null));

            await Assert.ThrowsAsync<InvalidOperationException>(() => _service.ReservationAddAsync(Reservation(start.AddMinutes(30), 60, first.Id, null)));
            await _service.ReservationAddAsync(Reservation(start.AddMinutes(30), 60, second.Id, null));
            await _service.ReservationAddAsync(Reservation(start.AddMinutes(60), 30, first.Id, null));
            Assert.Equal(3, (await _service.ReservationInfoGetAsync(new ReservationFilter())).Count());
        }

        [Fact]
        public async Task TwoGuestsAreLoggedInAtOnceOnTwoHostsTheOneWithoutAGroupInItsHostGroupsGuestGroup()
        {
            var guests = await AddUserGroupAsync(new UserGroup { Name = "Guests", Options = UserGroupOptionType.GuestGroup });
            var hallGuests = await AddUserGroupAsync(new UserGroup { Name = "Hall guests", Options = UserGroupOptionType.GuestGroup });
            var hall = new HostGroup { Name = "Hall", DefaultGuestGroupId = hallGuests.Id };
            await _service.HostGroupAddAsync(hall);
            var reservedHost = await AddHostAsync(1, null);
            var freeHost = await AddHostAsync(2, hall.Id);

            var reserved = await _service.UserGuestReserveAsync(reservedHost.Id, null, guests.Id);
            Assert.Equal(UserReserveResult.Success, reserved.Result);
            Assert.Equal(LoginResult.Success, await _service.UserLoginAsync(reserved.UserId.Value, reservedHost.Id, null, false));
            // The hosts' guest menu sends no user group.
            Assert.Equal(LoginResult.Success, await _service.UserGuestLoginAsync(freeHost.Id, null, null, true, false));

            var sessions = _service.UserSessionOpenInfoGet().ToList();
            Assert.Equal(new[] { reservedHost.Id, freeHost.Id }, sessions.Select(x => x.HostId).OrderBy(x => x));
            Assert.Equal(2, sessions.Select(x => x.UserId).Distinct().Count());
            var guest = sessions.Single(x => x.HostId == freeHost.Id).UserId;
            Assert.Equal(hallGuests.Id, _service.UserGet().Single(x => x.Id == guest).UserGroupId);
        }

        [Fact]
        public async Task ALicenseReservationIsListedForTheSessionOnTheHostItsKeyIsAssignedTo()
        {
            var host = await AddHostAsync(1, null);
            var user = await AddUserAsync("player", 0);
            var license = new License { Name = "Game licenses" };
            license.LicenseKeys.Add(new LicenseKey { IsEnabled = true, AssignedHostId = host.Id, Value = new TextLicenseKey("AAAA-BBBB").Serialize() });
            var exe = new AppExe { Caption = "game.exe" };
            exe.Licenses.Add(new AppExeLicense { License = license });
            var app = new App { Title = "Game" };
            app.AppExes.Add(exe);
            await _service.AppAddAsync(app);

            Assert.Empty(await _service.LicenseReservationGetAsync());
            var reserved = new TaskCompletionSource<LicenseReservationEventArgs>();
            var released = new TaskCompletionSource<LicenseReservationEventArgs>();
            _service.LicenseReservationChange += (sender, e) => (e.Released ? released : reserved).TrySetResult(e);
            await _service.UserLoginAsync(user.Id, host.Id, null, false);

            var reservation = (await _service.LicenseReservationGetAsync()).Single();
            Assert.Equal(reservation.Id, (await WaitForAsync(reserved)).Reservation.Id);
            Assert.Equal(new object[] { host.Id, "Game", "game.exe" }, new object[] { reservation.HostId, reservation.Application, reservation.Executable });
            var key = reservation.Licenses.Values.Single();
            Assert.Equal(new[] { "Game licenses", "AAAA-BBBB" }, new[] { key.LicenseProfileName, key.Key.KeyString });

            await _service.UserLogoutAsync(user.Id);
            Assert.Equal(reservation.Id, (await WaitForAsync(released)).Reservation.Id);
            Assert.Empty(await _service.LicenseReservationGetAsync());
        }

        private static ReservationInfo Reservation(DateTime date, int duration, int hostId, int? userId)
        {
            return new ReservationInfo
            {
                Date = date,
                Duration = duration,
                UserId = userId,
                Pin = "123456",
                Hosts = new List<ReservationHostInfo> { new ReservationHostInfo { HostId = hostId } },
                Users = userId.HasValue ? new List<ReservationUserInfo> { new ReservationUserInfo { UserId = userId.Value } } : new List<ReservationUserInfo>(),
            };
        }

        private async Task<HostGroup> AddHostGroupAsync(string name)
        {
            var group = new HostGroup { Name = name };
            await _service.HostGroupAddAsync(group);
            return group;
        }

        private async Task<UserGroup> AddUserGroupAsync(UserGroup group)
        {
            await _service.UserGroupAddAsync(group);
            return group;
        }

        private async Task<Host> AddHostAsync(int number, int? groupId)
        {
            var host = new HostComputer { Name = $"PC-{number}", Number = number, HostGroupId = groupId };
            await _service.HostAddAsync(host);
            return host;
        }

        private async Task<UserMember> AddUserAsync(string name, int groupId)
        {
            var user = new UserMember { Username = name, UserGroupId = groupId };
            await _service.UserCreateAsync(user);
            return user;
        }

        private static async Task<T> WaitForAsync<T>(TaskCompletionSource<T> source)
        {
            Assert.Same(source.Task, await Task.WhenAny(source.Task, Task.Delay(WAIT)));
            return await source.Task;
        }
    }
}
