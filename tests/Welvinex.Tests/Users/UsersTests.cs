using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Manager;
using Manager.Services;
using Manager.ViewModels;
using ServerService;
using SharedLib.ViewModels;
using Welvinex.DAL.Entities;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.Users
{
    public class UsersTests : StandInTestsBase
    {
        private async Task<UserMember> CreateAsync(string userName, string firstName = null, string email = null)
        {
            var user = new UserMember { Username = userName, FirstName = firstName, Email = email };
            await _service.UserCreateAsync(user);
            return user;
        }

        private async Task<T> PushedAsync<T>(TaskCompletionSource<T> pushed)
        {
            Assert.Same(pushed.Task, await Task.WhenAny(pushed.Task, Task.Delay(WAIT)));
            return await pushed.Task;
        }

        [Fact]
        public async Task CreatedUserIsPushedToTheUsersListWithItsProfile()
        {
            var created = new TaskCompletionSource<UserProfileEventArgs>();
            _service.UserProfileChange += (sender, e) =>
            {
                if (e.Type == UserChangeType.Created)
                    created.TrySetResult((UserProfileEventArgs)e);
            };

            var entity = await CreateAsync("anna", "Anna");

            Assert.NotEqual(0, entity.Id);
            var user = new UserMemberViewModel((UserMember)(await PushedAsync(created)).UserProfile);
            Assert.Equal(entity.Id, user.Id);
            Assert.Equal("anna", user.UserName);
            Assert.Equal("Anna", user.FirstName);
            Assert.Contains(_service.UserGet(), x => x.Id == entity.Id);
        }

        [Fact]
        public async Task DisabledUserIsRefusedAHostLoginUntilEnabled()
        {
            var host = new HostComputer { Name = "PC-1", Number = 1 };
            await _service.HostAddAsync(host);
            var entity = await CreateAsync("bob");
            var enabled = new TaskCompletionSource<UserEnabledChangedEventArgs>();
            _service.UserProfileChange += (sender, e) =>
            {
                if (e is UserEnabledChangedEventArgs changed)
                    enabled.TrySetResult(changed);
            };

            await _service.UserDisableAsync(entity.Id, true);

            Assert.True((await PushedAsync(enabled)).Disabled);
            Assert.True(new UserMemberViewModel(_service.UserGet().Single(x => x.Id == entity.Id)).IsDisabled);
            await Assert.ThrowsAsync<InvalidOperationException>(() => _service.UserLoginAsync(entity.Id, host.Id, null, false));

            await _service.UserDisableAsync(entity.Id, false);
            Assert.Equal(IntegrationLib.LoginResult.Success, await _service.UserLoginAsync(entity.Id, host.Id, null, false));
        }

        [Fact]
        public async Task NoteIsAddedEditedAndRemoved()
        {
            var user = await CreateAsync("carl");
            var note = new UserNoteViewModel { UserId = user.Id, Text = "Left a bag" };

            var entity = note.ToSource();
            await _service.UserNoteAddAsync(entity);
            note.FromSource(entity);
            Assert.NotEqual(0, note.Id);
            Assert.NotEqual(default(DateTime), note.CreatedTime);

            note.Text = "Took the bag";
            await _service.UserNoteUpdateAsync(note.ToSource());
            var stored = (await _service.UserNoteGetAsync(user.Id)).Single();
            Assert.Equal("Took the bag", stored.Text);
            Assert.Equal(note.CreatedTime, stored.CreatedTime);
            Assert.Equal(1, await _service.EntityCountAsync<UserNote>(Filter.CreateSingle("UserId", user.Id, Op.Equals)));

            await _service.UserNoteRemoveAsync(note.Id);
            Assert.Empty(await _service.UserNoteGetAsync(user.Id));
        }

        [Fact]
        public async Task BillingOptionsAndTimeCreditSetAreReadBack()
        {
            var entity = await CreateAsync("dora");
            var changed = new TaskCompletionSource<BillingOptionsChangedEventArgs>();
            _service.UserProfileChange += (sender, e) =>
            {
                if (e is BillingOptionsChangedEventArgs options)
                    changed.TrySetResult(options);
            };

            await _service.UserBillingOptionsSetAync(entity.Id, BillingOption.Deposit | BillingOption.Fixed);
            Assert.True(await _service.UserNegativeBalanceEnableAsync(entity.Id, true));

            Assert.Equal(BillingOption.Deposit | BillingOption.Fixed, (await PushedAsync(changed)).Options);
            var user = new UserMemberViewModel(_service.UserGet().Single(x => x.Id == entity.Id));
            Assert.Equal(BillingOption.Deposit | BillingOption.Fixed, user.BillingOptions);
            Assert.True(user.IsCustomBillingOptions);
            Assert.Equal(true, user.IsNegativeBalanceAllowed);
        }

        [Fact]
        public async Task SearchProviderFindsUsersByTheFieldsItSearches()
        {
            await CreateAsync("erin", "Elaine", "erin@example.com");
            await CreateAsync("frank", "Anna", "frank@example.com");
            var users = _service.UserGet().Select(x => new UserMemberViewModel(x)).ToList();

            var byName = new SearchProvider(users, UserSearchFields.FirstName);
            Assert.Equal(new[] { "erin" }, byName.GetSuggestions("er").Cast<UserMemberViewModel>().Select(x => x.UserName));
            Assert.Equal(new[] { "frank" }, byName.GetSuggestions("ann").Cast<UserMemberViewModel>().Select(x => x.UserName));
            Assert.Empty(byName.GetSuggestions("frank@").Cast<object>());

            var byEmail = new SearchProvider(users, UserSearchFields.Email);
            Assert.Empty(byEmail.GetSuggestions("ann").Cast<object>());
            Assert.Equal(new[] { "frank" }, byEmail.GetSuggestions("frank@").Cast<UserMemberViewModel>().Select(x => x.UserName));
        }

        [Fact]
        public void AdvancedSearchFieldsReachTheSearchFilterWithThePropertiesTheySearch()
        {
            var catalog = new TypeCatalog(typeof(UserNameSearchField), typeof(LastNameSearchField), typeof(PhoneSearchField), typeof(ExactMatchSearchField));

            var fields = new CompositionContainer(catalog).GetExportedValues<ISearchField>().ToList();

            Assert.Equal(4, fields.Count);
            Assert.Equal(new[] { "Phone", "Mobile" }, fields.OfType<PhoneSearchField>().Single().TargetProperties.OrderByDescending(x => x));
        }

        [Fact]
        public async Task ServerRefusesAnEmptyOrUsedUserName()
        {
            await CreateAsync("gina");

            await Assert.ThrowsAsync<ArgumentException>(() => CreateAsync(" "));
            await Assert.ThrowsAsync<ArgumentException>(() => CreateAsync("GINA"));
            Assert.Single(_service.UserGet());
        }

        private sealed class SearchProvider : UserSearchProvider
        {
            public SearchProvider(IList<UserMemberViewModel> users, UserSearchFields fields)
            {
                UserLocator = new Locator(users);
                ExtendedFields = fields;
            }
        }

        private sealed class Locator : IViewModelLocatorList<UserMemberViewModel>
        {
            public Locator(IList<UserMemberViewModel> users) => ListSource = users;

            public IList<UserMemberViewModel> ListSource { get; }

            public IEnumerable<UserMemberViewModel> EnumerableSource => ListSource;

            public IEnumerable<UserMemberViewModel> Get() => ListSource;

            public UserMemberViewModel TryGetViewModel(int itemId) => ListSource.FirstOrDefault(x => x.Id == itemId);
        }
    }
}
