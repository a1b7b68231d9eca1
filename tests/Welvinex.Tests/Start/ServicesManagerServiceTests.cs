using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Manager;
using Manager.Services;
using Manager.Services.Extensions;
using SharedLib.Configuration;
using Welvinex.Server.StandIn;
using Xunit;

namespace Welvinex.Tests.Start
{
    [Collection(nameof(ManagerDirectory))]
    public class ServicesManagerServiceTests
    {
        [Fact]
        public void MakesOneServicePerServerAndRaisesCurrentChanged()
        {
            using (new ManagerDirectory())
            {
                var configuration = new ConfigurationService();
                var config = configuration.GetConfiguration();
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "A", HostName = "127.0.0.1", Port = 1 });
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "B", HostName = "127.0.0.1", Port = 2 });
                configuration.Save(config);

                var manager = new ServicesManagerService(configuration);
                Assert.Equal(2, manager.Services.Count);

                CurrentServiceChangedEventArgs raised = null;
                manager.CurrentChanged += (sender, e) => raised = e;
                var first = (WelvinexService)manager.Services.First();
                manager.Current = first;

                Assert.Same(first, raised.Current);
                Assert.Null(raised.Previous);
                Assert.Throws<InvalidEnumArgumentException>(() => manager.Current = new WelvinexService(new ServiceConnectionConfig()));
            }
        }

        [Fact]
        public void RebuildsItsServicesWhenTheServerListIsSaved()
        {
            using (new ManagerDirectory())
            {
                var configuration = new ConfigurationService();
                var config = configuration.GetConfiguration();
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "A", HostName = "127.0.0.1", Port = 1 });
                configuration.Save(config);
                var manager = new ServicesManagerService(configuration);
                var kept = manager.Services.Single();

                config = configuration.GetConfiguration();
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "B", HostName = "127.0.0.1", Port = 2 });
                configuration.Save(config);

                Assert.Equal(2, manager.Services.Count);
                Assert.Same(kept, manager.Services.First());
            }
        }

        [Fact]
        public async Task LogsInAtTheEditedPortOfAServerWhoseNameIsUnchanged()
        {
            var settings = new ServerSettings { Address = "127.0.0.1", Port = 0 };
            settings.Operators.Add(new OperatorAccount { Username = "admin", Password = "secret" });
            using (new ManagerDirectory())
            using (var server = new ServerHost(settings))
            {
                server.Start();
                var configuration = new ConfigurationService();
                var config = configuration.GetConfiguration();
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "A", HostName = "127.0.0.1", Port = 1 });
                configuration.Save(config);
                var manager = new ServicesManagerService(configuration);

                config = configuration.GetConfiguration();
                config.Services.Single().Port = server.EndPoint.Port;
                configuration.Save(config);

                var service = (WelvinexService)manager.Services.Single();
                await manager.LoginAsync(service, "admin", "secret");
                Assert.Same(service, manager.Current);
                service.Logout();
            }
        }
    }
}
