using System.Diagnostics;
using System.Reflection;
using SharedLib;
using SharedLib.Configuration;
using Xunit;

namespace Welvinex.Tests.Settings
{
    public class ApplicationModuleTests
    {
        [Fact]
        public void ReportsTheRunningModuleFileAndVersion()
        {
            var module = new ApplicationModule(true);

            Assert.Equal(Process.GetCurrentProcess().MainModule.FileName, module.FileName);
            Assert.Equal(Assembly.GetEntryAssembly().GetName().Version.ToString(), module.ModuleVersion);
            Assert.Equal(ModuleEnum.Unknown, module.ModuleType);
            Assert.Null(new ApplicationModule(false).FileName);
        }
    }
}
