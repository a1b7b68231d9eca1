using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using SharedLib;
using SharedLib.Configuration;
using Xunit;

namespace Welvinex.Tests.Settings
{
    public class SettingsFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ClientSettingsRoundTripThroughTheCacheFileTheRegistryNames()
        {
            // Mono keeps the registry in files; keep them out of the machine's store.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
            var settings = new ClientSettings { DataPath = folder, TurnOffTimeOut = 30, ManagerPassword = "abc" };
            settings.FilePath = Path.Combine(settings.CachePath, "Settings.gcf");

            settings.SaveSettings();

            Assert.Equal(folder, ClientSettings.GetRegistryDataPath());
            Assert.True(ClientSettings.TryGetCacheSettingsFileName(out var fileName));
            var copy = SharedSettings.FromFile<ClientSettings>(fileName);
            Assert.Equal(fileName, copy.FilePath);
            Assert.Equal(30, copy.TurnOffTimeOut);
            Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", copy.ManagerPassword);
            Assert.False(copy.FirstRun);
        }

        [Fact]
        public void ASettingsFileHoldingATypeOutsideTheProgramIsNotRead()
        {
            Directory.CreateDirectory(folder);
            var fileName = Path.Combine(folder, "Settings.gcf");
            using (var stream = File.Create(fileName))
            {
                new BinaryFormatter().Serialize(stream, new Version(1, 0));
            }

            Assert.Throws<SerializationException>(() => SharedSettings.FromFile<ClientSettings>(fileName));
        }

        [Fact]
        public void SettingsAreSetAndReadByName()
        {
            var settings = new ClientSettings();

            settings.Set("LogoutAction", "Reboot");
            settings.Set("TurnOffTimeOut", (object)45L);
            settings.Set("NoSuchSetting", "1");

            Assert.Equal(LogoutAction.Reboot, settings.Get<LogoutAction>("LogoutAction"));
            Assert.Equal(45, settings.Get<int>("TurnOffTimeOut"));
            Assert.Throws<ArgumentException>(() => settings.Get<int>("NoSuchSetting"));
        }
    }
}
