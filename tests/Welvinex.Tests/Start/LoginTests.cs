using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Manager.Services;
using Manager.Services.Extensions;
using SharedLib.Configuration;
using SharedLib.Dispatcher.Exceptions;
using Welvinex.DAL.Entities;
using Welvinex.Server.StandIn;
using Xunit;

namespace Welvinex.Tests.Start
{
    [Collection(nameof(ManagerDirectory))]
    public class LoginTests
    {
        [Fact]
        public async Task LogsInThroughTheServiceManagerWithTheOperatorsClaimsAndRefusesAWrongPassword()
        {
            var settings = new ServerSettings { Address = "127.0.0.1", Port = 0 };
            settings.Operators.Add(new OperatorAccount { Username = "admin", Password = "secret" });
            using (new ManagerDirectory())
            using (var server = new ServerHost(settings))
            {
                server.Start();
                var stored = server.State.Authenticate("admin", "secret");
                stored.Permissions.Add(new UserPermission { UserId = stored.Id, Type = "Shift", Value = "Start" });
                var configuration = new ConfigurationService();
                var config = configuration.GetConfiguration();
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "Stand-in", HostName = "127.0.0.1", Port = server.EndPoint.Port });
                configuration.Save(config);
                var manager = new ServicesManagerService(configuration);
                var service = manager.Services.Single();

                IRemoteWelvinexService currentWhenAuthenticated = null;
                service.Authenticated += (sender, e) => currentWhenAuthenticated = manager.Current;

                await Assert.ThrowsAsync<AccessDeniedException>(() => manager.LoginAsync(service, "admin", "wrong"));
                Assert.Null(manager.Current);

                var principal = await manager.LoginAsync(service, "admin", "secret");
                Assert.Same(service, manager.Current);
                Assert.Same(service, currentWhenAuthenticated);
                Assert.Equal(stored.Id, principal.UserIdentity.UserId);
                Assert.Equal("admin", principal.Identity.Name);
                Assert.True(principal.HasClaim("Shift", "Start"));
                Assert.True(principal.HasClaim(ServicesManagerServiceExtensions.SHIFT_OPTION_CLAIM, stored.ShiftOptions.ToString()));
                ((WelvinexService)service).Logout();
            }
        }
    }
}
