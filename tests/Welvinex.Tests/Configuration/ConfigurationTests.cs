using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using CoreLib;
using IntegrationLib;
using Manager.Services;
using Manager.Services.Extensions;
using Manager.ViewModels;
using ServerService;
using SharedLib.Configuration;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Tests.Service;
using Welvinex.Tests.Start;
using Welvinex.Web.Api.Models;
using Xunit;

namespace Welvinex.Tests.Configuration
{
    /// <summary>
    /// The configuration's sections, through the service calls the configuration module makes, against the stand-in.
    /// </summary>
    [Collection(nameof(ManagerDirectory))]
    public class ConfigurationTests : StandInTestsBase
    {
        [Fact]
        public async Task BusinessSettingsAndTheConfigurationAreSavedAsTheModuleWritesThemAndReadBackAsItLoadsThem()
        {
            await _service.SettingSetAsync(Setting.VariableKeys.BUSINESS_NAME, "Arcade", Setting.VariableGroups.BUSINESS);
            await _service.SettingSetAsync(Setting.VariableKeys.BUSINESS_START_WEEK_DAY, DayOfWeek.Tuesday.ToString(), Setting.VariableGroups.BUSINESS);
            await _service.SettingSetAsync(Setting.VariableKeys.BUSINESS_DAY_START, TimeSpan.FromHours(9).ToString(), Setting.VariableGroups.BUSINESS);
            await _service.SettingSetAsync(Setting.VariableKeys.BUSINESS_DAY_END, null, Setting.VariableGroups.BUSINESS);

            Assert.Equal("Arcade", await _service.SettingGetAsync<string>("BUSINESS_NAME", "BUSINESS"));
            Assert.Equal(DayOfWeek.Tuesday, await _service.SettingGetAsync<DayOfWeek>("BUSINESS_START_WEEK_DAY", "BUSINESS"));
            Assert.Equal(TimeSpan.FromHours(9), await _service.SettingGetAsync<TimeSpan?>("BUSINESS_DAY_START", "BUSINESS"));
            Assert.Null(await _service.SettingGetAsync<TimeSpan?>("BUSINESS_DAY_END", "BUSINESS"));

            var configuration = await _service.ConfigurationGetAsync();
            configuration.Service.Network.BindPort = 45000;
            await _service.ConfigurationSetAsync(configuration);
            Assert.Equal(45000, (await _service.ConfigurationGetAsync()).Service.Network.BindPort);
        }

        [Fact]
        public async Task HostIsAddedToAGroupMovedToAnotherWithAWaitingLineAndLeftWithoutAGroupWhenItsGroupIsRemoved()
        {
            var first = new HostGroup { Name = "Main hall" };
            var second = new HostGroup { Name = "VIP" };
            await _service.HostGroupAddAsync(first);
            await _service.HostGroupAddAsync(second);
            var host = new HostComputer { Number = 1, Name = "PC1", Hostname = "pc1", MACAddress = "00-11-22-33-44-55", HostGroupId = first.Id };
            await _service.HostAddAsync(host);
            Assert.NotEqual(0, host.Id);

            host.HostGroupId = second.Id;
            await _service.HostUpdateAsync(host);
            Assert.Equal(second.Id, (await _service.HostsGetAsync()).Single(x => x.Id == host.Id).HostGroupId);

            await _service.WaitingLineAddOrUpdateAsync(new[] { new HostGroupWaitingLine { Id = second.Id, IsEnabled = true } });
            Assert.True((await _service.WaitingLineGetAsync()).Single(x => x.Id == second.Id).IsEnabled);

            await _service.HostGroupRemoveAsync(second.Id);
            Assert.Equal(new[] { first.Id }, (await _service.HostGroupGetAsync()).Select(x => x.Id));
            Assert.Null((await _service.HostsGetAsync()).Single(x => x.Id == host.Id).HostGroupId);
        }

        [Fact]
        public async Task OperatorAddedInTheOperatorsSectionWithAListedPermissionKeepsItsNameAndLogsInWithThatClaimAndItsNewPassword()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(ManagerClaimTypeInfoProvider), typeof(BasicClaimsInfoProvider)));
            container.ComposeExportedValue(new LocalizationService());
            var claim = container.GetExportedValue<IClaimTypeInfoProvider>().Get().Single(x => (WelvinexClaimTypes)x.Type == WelvinexClaimTypes.WELVINEX_SALE);

            var salt = PasswordHasher.GetNewSalt();
            var edited = new UserOperator { Username = "cashier", FirstName = "Ann", UserCredential = new UserCredential { Salt = salt, Password = PasswordHasher.GetHashedPassword("till", salt) } };
            edited.Permissions.Add(new UserPermission { Type = claim.Resource, Value = claim.Operation });
            // The section saves the source of the proxy that holds what the edit dialog made.
            var user = new UserOperatorViewModelProxy(edited).ToSource();
            await _service.UserOperatorCreateAsync(user);
            Assert.Equal("Ann", (await _service.UserOperatorGetAsync(user.Id)).FirstName);

            using (new ManagerDirectory())
            {
                var configuration = new ConfigurationService();
                var config = configuration.GetConfiguration();
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "Stand-in", HostName = "127.0.0.1", Port = _server.EndPoint.Port });
                configuration.Save(config);
                var manager = new ServicesManagerService(configuration);
                var service = manager.Services.Single();

                var principal = await manager.LoginAsync(service, "cashier", "till");
                Assert.Equal(user.Id, principal.UserIdentity.UserId);
                Assert.True(principal.HasClaim("Sale", "*"));
                ((WelvinexService)service).Logout();
            }
        }

        [Fact]
        public async Task SecurityProfileWithItsPoliciesAndRestrictionsRoundTrips()
        {
            var item = new SecurityProfileEditViewModelProxy
            {
                Name = "Kids",
                DisabledDrives = 4,
                Policies = new[] { new SecurityProfilePolicy { Type = SecurityPolicyType.DisableTaskManager } },
                Restrictions = new[] { new SecurityProfileRestriction { Type = RestrictionType.WebServiceAccessRestriction, Parameter = "example.org" } },
            };
            var entity = item.ToSource();
            await _service.SecurityProfileAddAsync(entity);
            item.FromSource(entity);

            var stored = new SecurityProfileEditViewModelProxy((await _service.SecurityProfileGetAsync()).Single());
            Assert.Equal((item.Id, "Kids", 4), (stored.Id, stored.Name, stored.DisabledDrives));
            Assert.Equal(SecurityPolicyType.DisableTaskManager, stored.Policies.Single().Type);
            Assert.Equal("example.org", stored.Restrictions.Single().Parameter);

            stored.Policies = new[] { new SecurityProfilePolicy { Type = SecurityPolicyType.DisableRun, SecurityProfileId = stored.Id } };
            await _service.SecurityProfileUpdateAsync(stored.ToSource());
            var updated = new SecurityProfileEditViewModelProxy((await _service.SecurityProfileGetAsync()).Single());
            Assert.Equal(SecurityPolicyType.DisableRun, updated.Policies.Single().Type);
            Assert.Equal("example.org", updated.Restrictions.Single().Parameter);
        }

        [Fact]
        public async Task AgreementIsAddedReadAndRemoved()
        {
            var created = await _service.UserAgreementCreateAsync(new UserAgreementModelCreate { Name = "Rules", Agreement = "Be nice.", IsEnabled = true, DisplayOrder = 0 });
            var stored = (await Agreements()).Single();
            Assert.Equal((created.Id, "Rules", "Be nice.", true), (stored.Id, stored.Name, stored.Agreement, stored.IsEnabled));

            await _service.UserAgreementDeleteAsync(created.Id);
            Assert.Empty(await Agreements());
        }

        [Fact]
        public async Task UserGroupStillInUseMovesItsUsersToTheChosenGroupWhenRemoved()
        {
            var removed = new UserGroup { Name = "Students" };
            var kept = new UserGroup { Name = "Members" };
            await _service.UserGroupAddAsync(removed);
            await _service.UserGroupAddAsync(kept);
            var user = new UserMember { Username = "ann", UserGroupId = removed.Id };
            await _service.UserCreateAsync(user);

            await _service.UserGroupRemoveAsync(removed.Id, kept.Id);

            Assert.Equal(new[] { kept.Id }, (await _service.UserGroupGetAsync()).Select(x => x.Id));
            Assert.Equal(kept.Id, _service.UserGet().Single(x => x.Id == user.Id).UserGroupId);
        }

        private async Task<IEnumerable<UserAgreementModel>> Agreements()
        {
            return (await _service.UserAgreementGetAsync(new UserAgreementsFilter { Pagination = new ModelFilterPagination { Limit = 1000000 } })).Data;
        }
    }
}
