using System.IO;
using Manager.Services;
using SharedLib.Configuration;
using Xunit;

namespace Welvinex.Tests.Start
{
    [Collection(nameof(ManagerDirectory))]
    public class ConfigurationServiceTests
    {
        [Fact]
        public void CreatesManagerJsonWhenMissingAndReloadsWhatWasSaved()
        {
            using (var directory = new ManagerDirectory())
            {
                var service = new ConfigurationService();
                var config = service.GetConfiguration();

                Assert.True(File.Exists(Path.Combine(directory.Path, "Manager.json")));
                Assert.True(service.IsInitial);
                Assert.Empty(config.Services);

                var changed = 0;
                service.ConfigurationChanged += (sender, e) => changed++;
                config.Services.Add(new ServiceConnectionConfig { FriendlyName = "Front desk", HostName = "127.0.0.1", Port = 44970 });
                service.Save(config);

                Assert.Equal(1, changed);
                Assert.False(service.IsInitial);
                var reloaded = new ConfigurationService();
                var server = Assert.Single(reloaded.GetConfiguration().Services);
                Assert.Equal("Front desk", server.FriendlyName);
                Assert.Equal(44970, server.Port);
                Assert.False(reloaded.IsInitial);
            }
        }

        [Fact]
        public void AnEmptyManagerJsonLoadsAsANewConfiguration()
        {
            using (var directory = new ManagerDirectory())
            {
                File.WriteAllText(Path.Combine(directory.Path, "Manager.json"), string.Empty);

                var config = new ConfigurationService().GetConfiguration();

                Assert.NotNull(config.Devices);
                Assert.Empty(config.Services);
            }
        }
    }
}
