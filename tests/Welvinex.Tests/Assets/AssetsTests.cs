using System.Linq;
using System.Threading.Tasks;
using Manager.Services;
using Manager.ViewModels;
using ServerService;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Tests.Service;
using Welvinex.Web.Api.Models;
using Xunit;

namespace Welvinex.Tests.Assets
{
    /// <summary>
    /// The assets modules and the side modules hold WPF views and cannot load here; their jobs are checked through the
    /// service calls and events they rest on against the stand-in, the quick log through its view model.
    /// </summary>
    public class AssetsTests : StandInTestsBase
    {
        [Fact]
        public async Task AnAssetCheckedOutToAUserShowsAsHeldUntilCheckedIn()
        {
            var assetId = await AddAssetAsync();
            var user = await AddUserAsync("player");
            var transactions = new TaskCompletionSource<bool>[] { new TaskCompletionSource<bool>(), new TaskCompletionSource<bool>() };
            _service.EntityEvent += (sender, e) =>
            {
                foreach (var transaction in e.AddedItems.OfType<AssetTransaction>().Where(x => x.AssetId == assetId))
                    transactions[transaction.IsActive ? 0 : 1].TrySetResult(true);
            };

            await _service.AssetCheckOutAsync(assetId, user.Id);
            await WaitForAsync(transactions[0]);
            Assert.Equal(user.Id, (await _service.AssetInfoGetAsync()).Single().UsedById);
            var checkout = (await _service.AssetCheckoutInfoGetAsync()).Single();
            Assert.Equal(new object[] { assetId, user.Id, 1, "H1" }, new object[] { checkout.AssetId, checkout.UsedById, checkout.Number, checkout.Tag });

            await _service.AssetCheckInAsync(assetId);
            await WaitForAsync(transactions[1]);
            Assert.Null((await _service.AssetInfoGetAsync()).Single().UsedById);
            Assert.Empty(await _service.AssetCheckoutInfoGetAsync());
        }

        [Fact]
        public async Task AHeldAssetIsRefusedASecondCheckOutAndAFreeOneACheckIn()
        {
            var assetId = await AddAssetAsync();
            var first = await AddUserAsync("first");
            var second = await AddUserAsync("second");

            var notHeld = await Assert.ThrowsAsync<AssetException>(() => _service.AssetCheckInAsync(assetId));
            Assert.Equal(AssetExceptionErrorCode.AlreadyCheckedIn, notHeld.ErrorCode);

            await _service.AssetCheckOutAsync(assetId, first.Id);
            var held = await Assert.ThrowsAsync<AssetException>(() => _service.AssetCheckOutAsync(assetId, second.Id));
            Assert.Equal(AssetExceptionErrorCode.NotCheckedIn, held.ErrorCode);
            Assert.Equal(first.Id, (await _service.AssetCheckoutInfoGetAsync()).Single().UsedById);
        }

        [Fact]
        public async Task AnAcceptedAssistanceRequestLeavesTheOpenRequests()
        {
            var host = new HostComputer { Name = "PC-1", Number = 1 };
            await _service.HostAddAsync(host);
            var completed = new TaskCompletionSource<AssistanceRequest>();
            _service.EntityEvent += (sender, e) =>
            {
                var request = e.AddedItems.OfType<AssistanceRequest>().FirstOrDefault();
                if (request?.Status == Welvinex.DAL.Entities.AssistanceRequestStatus.Completed)
                    completed.TrySetResult(request);
            };
            AssistanceRequestModel sent;
            lock (_server.State)
            {
                sent = _server.State.AddAssistanceRequest(host.Id, null, 1, "Printer jammed");
            }

            var open = new AssistanceRequestFilter { Status = Welvinex.AssistanceRequestStatus.Open };
            Assert.Equal("Printer jammed", (await _service.AssistanceRequestsGetAsync(open)).Data.Single().Note);

            await _service.AssistanceRequestAcceptAsync(sent.Id);
            Assert.Equal(sent.Id, (await WaitForAsync(completed)).Id);
            Assert.Empty((await _service.AssistanceRequestsGetAsync(open)).Data);
        }

        [Fact]
        public async Task LoggingOutLeavesTheUserReservedForTheLogoutsPanel()
        {
            var host = new HostComputer { Name = "PC-1", Number = 1 };
            await _service.HostAddAsync(host);
            var user = await AddUserAsync("player");
            var reserved = new TaskCompletionSource<UserSessionChangedEventArgs>();
            _service.UserSessionChangeCompleted += (sender, e) =>
            {
                if (e.State == SessionState.Reserved)
                    reserved.TrySetResult(e);
            };

            await _service.UserLoginAsync(user.Id, host.Id, null, false);
            await _service.UserLogoutAsync(user.Id);

            var session = await WaitForAsync(reserved);
            Assert.Equal(new[] { user.Id, host.Id }, new[] { session.UserId, session.HostId });
        }

        [Fact]
        public void AMessageLoggedThroughTheLogServiceAppearsFirstInTheQuickLog()
        {
            var log = new ManagerLogService();
            var quickLog = new MessageLogViewModel(log);

            log.AddInformation("Shift started");
            log.AddError("Printer offline");

            Assert.Equal(new[] { "Printer offline", "Shift started" }, quickLog.Items.Select(x => x.Message));
        }

        private async Task<int> AddAssetAsync()
        {
            var type = new AssetType { Name = "Headset" };
            type.Assets.Add(new Asset { Number = 1, Tag = "H1", IsEnabled = true });
            await _service.AssetTypeAddAsync(type);
            return (await _service.AssetInfoGetAsync()).Single().AssetId;
        }

        private async Task<UserMember> AddUserAsync(string name)
        {
            var user = new UserMember { Username = name };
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
