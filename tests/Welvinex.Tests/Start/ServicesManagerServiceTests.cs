using System.ComponentModel;
using System.Linq;
using Manager;
using Manager.Services;
using SharedLib.Configuration;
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
    }
}
