using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IdentityModel.Services;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using IntegrationLib;
using Manager.Modules;
using Manager.ViewModels;
using Manager.Views;
using POSDeviceService;
using SharedLib.Plugins;

namespace Manager
{
    /// <summary>
    /// The Manager program: composes its parts, shows the shell and starts the main module.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Gets or sets the principal of the logged-in operator, null while nobody is logged in.
        /// </summary>
        public static ClaimsUserPrincipal Principal { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(App).Assembly),
                new AssemblyCatalog(typeof(POSDeviceGenericService).Assembly));
            ImportComposer.Container = new CompositionContainer(catalog);

            // every thread, the UI thread and the pool's, asks the logged-in operator's principal
            var principal = new OperatorPrincipal();
            AppDomain.CurrentDomain.SetThreadPrincipal(principal);
            Thread.CurrentPrincipal = principal;

            // the [ClaimsPrincipalPermission] checks of the modules ask this manager
            FederatedAuthentication.FederationConfiguration.IdentityConfiguration.ClaimsAuthorizationManager = new AuthorizationManager();

            var shellViewModel = ImportComposer.Container.GetExportedValue<ShellViewModel>();
            MainWindow = (ShellView)shellViewModel.ViewCore;
            MainWindow.Show();

            ImportComposer.Container.GetExportedValue<MainModule>().Start();
        }

        /// <summary>
        /// The principal of every thread: hands each question on to <see cref="Principal"/>, and holds no identity while
        /// nobody is logged in.
        /// </summary>
        private sealed class OperatorPrincipal : ClaimsPrincipal
        {
            public override IEnumerable<ClaimsIdentity> Identities => Principal?.Identities ?? Enumerable.Empty<ClaimsIdentity>();

            public override IIdentity Identity => Principal?.Identity;
        }
    }
}
