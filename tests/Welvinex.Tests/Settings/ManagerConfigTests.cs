using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Manager;
using Newtonsoft.Json;
using SharedLib;
using SharedLib.Configuration;
using Xunit;

namespace Welvinex.Tests.Settings
{
    public class ManagerConfigTests
    {
        // The serializer settings of the Manager's ConfigurationService: Save writes, GetConfiguration reads.
        private static ManagerConfig SaveAndLoad(ManagerConfig config)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                using (var writer = new JsonTextWriter(new StreamWriter(path)))
                {
                    new JsonSerializer
                    {
                        Formatting = Formatting.Indented,
                        MissingMemberHandling = MissingMemberHandling.Error,
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        NullValueHandling = NullValueHandling.Ignore,
                        TypeNameHandling = TypeNameHandling.Auto
                    }.Serialize(writer, config);
                }
                using (var reader = new JsonTextReader(new StreamReader(path)))
                {
                    return new JsonSerializer
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                        MissingMemberHandling = MissingMemberHandling.Ignore,
                        DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                        NullValueHandling = NullValueHandling.Ignore
                    }.Deserialize<ManagerConfig>(reader);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ServersDevicesAndHiddenModulesSurviveTheManagerFile()
        {
            var local = new ServiceConnectionConfig { FriendlyName = "Local" };
            local.SetDefaults();
            var config = new ManagerConfig
            {
                Devices = new DevicesConfig
                {
                    Printer = new POSDevicePrinterConfig { Name = "Receipts", Provider = "Discovery", ReceiptPrintEnabled = true, DepositReceiptCount = 2 },
                    CashDrawer = new POSDevicePrinterConfig { Name = "Drawer", OpenCashDrawerCommand = "27,112" }
                },
                Modules = new List<ManagerModuleConfig> { new ManagerModuleConfig { ModuleType = "Manager.Modules.HostsModule", IsHidden = true } },
                Notifications = new ManagerNotificationsConfig { GuestLogoutSoundBalance = SoundNotificationBalanceOptions.Negative },
                ExtendedUserSearchFields = UserSearchFields.Email | UserSearchFields.Phone,
                NewUserAction = NewUserAction.CreditSale
            };
            config.Services.Add(local);
            config.Services.Add(new ServiceConnectionConfig { FriendlyName = "Hall", Type = 2, HostName = "127.0.0.1", Port = 443, CompressionLevel = 6 });

            var copy = SaveAndLoad(config);

            Assert.Equal(new[] { "Local", "Hall" }, copy.Services.Select(s => s.FriendlyName));
            Assert.Equal(44967, copy.Services[0].Port);
            Assert.True(copy.Services[0].KeepAlive);
            Assert.Equal(0, copy.Services[0].Type);
            Assert.Equal(2, copy.Services[1].Type);
            Assert.Equal(6, copy.Services[1].CompressionLevel);
            Assert.Equal("Receipts", copy.Devices.Printer.Name);
            Assert.True(copy.Devices.Printer.ReceiptPrintEnabled);
            Assert.Null(copy.Devices.Printer.ReceiptCount);
            Assert.Equal(2, copy.Devices.Printer.DepositReceiptCount);
            Assert.Equal("27,112", Assert.IsType<POSDevicePrinterConfig>(copy.Devices.CashDrawer).OpenCashDrawerCommand);
            Assert.Null(copy.Devices.RFIDScanner);
            Assert.True(copy.Modules.Single(m => string.Compare(m.ModuleType, "manager.modules.hostsmodule", true) == 0).IsHidden);
            Assert.Equal(SoundNotificationBalanceOptions.Negative, copy.Notifications.GuestLogoutSoundBalance);
            Assert.Equal(UserSearchFields.Email | UserSearchFields.Phone, copy.ExtendedUserSearchFields);
            Assert.Equal(NewUserAction.CreditSale, copy.NewUserAction);
        }

        [Fact]
        public void ConnectionsAreKnownByTheirName()
        {
            var old = new ServiceConnectionConfig { FriendlyName = "Hall", Port = 44967 };
            var moved = new ServiceConnectionConfig { FriendlyName = "Hall", Port = 8080 };
            var renamed = new ServiceConnectionConfig { FriendlyName = "Bar", Port = 44967 };

            Assert.Equal(0, moved.CompareTo(old));
            Assert.NotEqual(0, renamed.CompareTo(old));
            Assert.NotEqual(0, old.CompareTo(null));
        }
    }
}
