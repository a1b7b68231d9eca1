namespace Manager.Modules
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using MahApps.Metro.Controls;
    using Manager.Services.Extensions;
    using Manager.ViewModels;
    using SharedLib;
    using SharedLib.Configuration;
    using SharedLib.Dispatcher;
    using SkinInterfaces;

    /// <summary>
    /// The main module: log in and out, the main menu, the pluggable and side modules and switching between them.
    /// </summary>
    [Export]
    public class MainModule : ModuleBase
    {
        #region Fields

        private readonly HashSet<object> initializedModules = new HashSet<object>();
        private IManagerPlugableModule currentModule;
        private bool isBusy;
        private Flyout advancedSearchFlyout;

        /// <summary>
        /// Opens the advanced user search; the users module hands it to its view.
        /// </summary>
        internal IExecutionChangedAwareCommand advancedSearchCommand;

        #endregion

        #region Imports

        [Import]
        private ShellViewModel ShellViewModel { get; set; }

        [Import]
        private LoginViewModel LoginViewModel { get; set; }

        [Import]
        private Services.POSDeviceManagerService DeviceManager { get; set; }

        /// <summary>
        /// Makes a new settings window each time the settings open.
        /// </summary>
        [Import]
        private ExportFactory<ServicesEditViewModel> ServicesEditFactory { get; set; }

        [ImportMany]
        private IEnumerable<Lazy<IManagerPlugableModule, IPluginMetaDataView>> PlugableModules { get; set; }

        [ImportMany]
        private IEnumerable<Lazy<IManagerSideModule, IPluginMetaDataView>> SideModules { get; set; }

        [ImportMany]
        private IEnumerable<Lazy<IInitEnumerator>> InitEnumerators { get; set; }

        [ImportMany]
        private IEnumerable<Lazy<Services.ILocatorModule>> LocatorModules { get; set; }

        /// <summary>
        /// The shift module; null while a part it needs is not in the program.
        /// </summary>
        [Import(AllowDefault = true)]
        private Lazy<ShiftManagerModule> ShiftManagerModule { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the pluggable module shown now, null while nobody is logged in.
        /// </summary>
        public IManagerPlugableModule CurrentModule
        {
            get => currentModule;
            private set => SetProperty(ref currentModule, value);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Opens the server list when no server is configured yet, then shows the login.
        /// </summary>
        public void Start()
        {
            // The shift module and the locators it imports load their data when the service authenticates.
            _ = ShiftManagerModule?.Value;
            if (ConfigurationService.IsInitial || ConfigurationService.Current.Services.Count == 0)
                ShowServicesEdit();
            else
                ShowLogin();
        }

        /// <summary>
        /// Creates a flyout of the shell.
        /// </summary>
        public Flyout RegisterFlyout()
        {
            var flyout = new Flyout();
            ShellViewModel.Flyouts.Add(flyout);
            return flyout;
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            LoginViewModel.LoginCommand = new SimpleCommand<object, object>(OnCanLoginCommand, OnLoginCommand);
            LoginViewModel.ConfigureCommand = new SimpleCommand<object, object>(x => !isBusy, x => ShowServicesEdit());
            LoginViewModel.CancelCommand = new SimpleCommand<object, object>(x => !isBusy, x => Application.Current.Shutdown());
            LoginViewModel.PropertyChanged += (sender, e) => LoginViewModel.ResetCommands();
            LoginViewModel.ViewCore._password_box.PasswordChanged += (sender, e) => LoginViewModel.Password = ((PasswordBox)sender).Password;

            MenuService.CreateMenuArea(KnownMenuArea.MainModule);
            MenuService.CreateMenu(KnownMenuArea.MainModule, KnownMenuItem.Main_Tools, Loc("TOOLS"));
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_Settings, Loc("SETTINGS"), executing: x => !isBusy, execute: x => ShowServicesEdit());
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_Apps, Loc("APPS"), executing: x => App.Principal != null && !isBusy, execute: async x => await GetExportedValue<AppsModule>().Start());
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_Configuration, Loc("CONFIGURATION"), executing: x => App.Principal != null && !isBusy, execute: async x => await GetExportedValue<ConfigurationModule>().Start());
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_News, Loc("MODULE_NEWS_HEADER"), executing: x => App.Principal != null && !isBusy, execute: async x => await GetExportedValue<NewsModule>().Start());
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_LicenseReservations, Loc("HEADER_LICENSE_RESERVATIONS"), executing: x => App.Principal != null && !isBusy, execute: async x => await GetExportedValue<LicenseReservationModule>().StartAync());
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_AssetCheckouts, Loc("HEADER_ASSET_CHECKOUTS"), executing: x => App.Principal != null && !isBusy, execute: async x => await GetExportedValue<AssetsMonitoringModule>().StartAync());
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_Logout, Loc("LOGOUT"), executing: x => App.Principal != null && !isBusy, execute: async x => await LogoutAsync());
            MenuService.CreateMenu(KnownMenuItem.Main_Tools, KnownMenuItem.Main_Exit, Loc("EXIT"), execute: x => Application.Current.Shutdown());
            MenuService.CreateMenu(KnownMenuArea.MainModule, KnownMenuItem.Main_Help, Loc("HELP"));
            MenuService.CreateMenu(KnownMenuItem.Main_Help, KnownMenuItem.Main_About, Loc("ABOUT"), execute: x => GetExportedValue<AboutViewModel>().ShowDialog());

            advancedSearchCommand = new SimpleCommand<object, object>(x => App.Principal != null, x => ShowAdvancedUserSearch());
            ShellViewModel.Binders = MenuService.GetMenus(KnownMenuArea.MainModule);
            ShellViewModel.SelectedChanged += (sender, e) => SwitchTo(e.Current?.Value);
        }

        /// <summary>
        /// Hands a card scan to the module shown, when it takes scans.
        /// </summary>
        protected override void OnRFIDScannerServiceScan(object sender, RFIDScanEventArgs e)
        {
            base.OnRFIDScannerServiceScan(sender, e);
            if (!e.IsHandled && CurrentModule is Services.IRFIDReceiver receiver)
                e.IsHandled = receiver.HandleRFIDScannerServiceScan(sender, e);
        }

        /// <summary>
        /// Shows the advanced user search in a flyout of the shell.
        /// </summary>
        private void ShowAdvancedUserSearch()
        {
            var model = GetExportedValue<AdvancedUserSearchViewModel>();
            if (advancedSearchFlyout == null)
            {
                advancedSearchFlyout = RegisterFlyout();
                advancedSearchFlyout.Content = model.View;
                advancedSearchFlyout.SetBinding(Flyout.IsOpenProperty, new System.Windows.Data.Binding(nameof(model.IsOpen)) { Source = model, Mode = System.Windows.Data.BindingMode.TwoWay });
            }

            model.IsOpen = true;
        }

        #endregion

        #region Log in and out

        private bool OnCanLoginCommand(object parameter) => !isBusy && LoginViewModel.IsValid && LoginViewModel.SelectedItem != null;

        private async void OnLoginCommand(object parameter)
        {
            SetBusy(true);
            LoginViewModel.ConnectionStatus = ServerConnectionStates.Connecting;
            LoginViewModel.Status = Loc("CONNECT");
            try
            {
                App.Principal = await ServiceManagerService.LoginAsync(LoginViewModel.SelectedItem, LoginViewModel.Username, LoginViewModel.Password);
                LoginViewModel.ConnectionStatus = ServerConnectionStates.Connected;
                LoginViewModel.Status = Loc("CONNECTED");
                await OnLoggedInAsync();
            }
            catch (Exception ex)
            {
                TraceException(ex);
                if (App.Principal != null)
                    await LogoutAsync();
                LoginViewModel.ConnectionStatus = ServerConnectionStates.Disconnected;
                LoginViewModel.Status = ex.Message;
            }
            finally
            {
                SetBusy(false);
            }
        }

        /// <summary>
        /// Initializes the pluggable modules, loads the data of the modules, starts the shift module, the devices and the
        /// modules, and shows the first module.
        /// </summary>
        private async Task OnLoggedInAsync()
        {
            ShellViewModel.CurrentService = CurrentService;
            var plugableModules = PlugableModules.Where(x => !x.Value.IsHidden).OrderBy(x => x.Metadata.DisplayOrder).ToList();
            foreach (var module in plugableModules.Select(x => x.Value))
            {
                if (initializedModules.Add(module))
                    module.Initialize();
            }
            foreach (var enumerator in GetInitEnumerators())
                await enumerator.EnumerateAsync();
            foreach (var locator in LocatorModules)
                await locator.Value.InitializeAync(CancellationToken.None);

            var shiftManager = ShiftManagerModule?.Value;
            if (shiftManager != null)
            {
                ShellViewModel.ShiftManager = shiftManager;
                await shiftManager.ShiftInitAsync();
            }

            try
            {
                await DeviceManager.InitializeAsync(CancellationToken.None);
                await DeviceManager.InitDevicesAsync();
            }
            catch (Exception ex)
            {
                LogService.AddError(ex.Message, ex);
            }

            // A side module that exports itself and inherits the export of its base is listed once.
            var sideModules = SideModules.GroupBy(x => x.Value).Select(x => x.First()).OrderBy(x => x.Metadata.DisplayOrder).ToList();
            foreach (var sideModule in sideModules.Select(x => x.Value))
            {
                if (initializedModules.Add(sideModule))
                    sideModule.Initialize();
                sideModule.Start();
            }
            ShellViewModel.SideModules.SetItemSource(sideModules);

            foreach (var module in plugableModules.Select(x => x.Value))
                module.Start();
            ShellViewModel.SetItemSource(plugableModules);
            ShellViewModel.SelectFirstOrDefault();
            if (ShellViewModel.SelectedItem == null)
                ShellViewModel.CurrentView = null;
        }

        /// <summary>
        /// Undoes the log in: stops the modules, drops their data, closes the devices and the connection and shows the login.
        /// </summary>
        private async Task LogoutAsync()
        {
            SetBusy(true);
            try
            {
                ShellViewModel.SelectedItem = null;
                foreach (var module in ShellViewModel.Items.Select(x => x.Value))
                    module.Stop();
                ShellViewModel.SetItemSource(new List<Lazy<IManagerPlugableModule, IPluginMetaDataView>>());
                foreach (var sideModule in ShellViewModel.SideModules.Items.Select(x => x.Value))
                    sideModule.Stop();
                ShellViewModel.SideModules.SetItemSource(new List<Lazy<IManagerSideModule, IPluginMetaDataView>>());

                foreach (var enumerator in GetInitEnumerators())
                    await enumerator.ClearAsync();
                try
                {
                    await DeviceManager.DeInitDevicesAsync();
                }
                catch (Exception ex)
                {
                    LogService.AddError(ex.Message, ex);
                }

                CurrentService?.Logout();
                ServiceManagerService.Current = null;
                ShellViewModel.CurrentService = null;
                ShellViewModel.ShiftManager = null;
                App.Principal = null;
            }
            finally
            {
                SetBusy(false);
                ShowLogin();
            }
        }

        protected override void OnServiceConnectionStateChanged(object sender, DispatcherStateEventArgs e)
        {
            base.OnServiceConnectionStateChanged(sender, e);
            if (!e.IsConnected)
                Application.Current.Dispatcher.InvokeAsync(async () =>
                {
                    if (App.Principal != null && !isBusy)
                        await LogoutAsync();
                });
        }

        private void ShowLogin()
        {
            LoginViewModel.SetItemSource(ServiceManagerService.Services.ToList());
            LoginViewModel.SelectFirstOrDefault();
            LoginViewModel.ConnectionStatus = ServerConnectionStates.Disconnected;
            ShellViewModel.CurrentView = LoginViewModel.ViewCore;
        }

        /// <summary>
        /// Shows the server list and the local settings, and saves them when accepted.
        /// </summary>
        private void ShowServicesEdit()
        {
            using (var export = ServicesEditFactory.CreateExport())
                ShowServicesEdit(export.Value);
            if (App.Principal == null)
                ShowLogin();
        }

        private void ShowServicesEdit(ServicesEditViewModel model)
        {
            var config = ConfigurationService.Current;
            var options = model.Options;
            model.SetItemSource(ServicesEditViewModel.CreateViewModels(config.Services));
            options.PreferUserSearch = config.PreferUserSearch;
            options.NewUserAction = (int)config.NewUserAction;
            options.IsUserInfoRequestedByDefault = config.IsUserInfoRequestedByDefault;
            options.UserSearchFieldsViewModel = new UserSearchFieldsViewModel(config.ExtendedUserSearchFields);
            options.Notifications.SetNotificationConfig(config.Notifications);
            options.Financial.SetFinancialConfig(config.Financial);
            foreach (var device in model.Devices.Items)
            {
                try
                {
                    device.Enumerate();
                    device.HasEnumerated = true;
                }
                catch (Exception ex)
                {
                    LogService.AddError(ex.Message, ex);
                }
            }
            model.AcceptCommand = new SimpleCommand<object, object>(x => model.IsValid, x => model.ViewCore.DialogResult = true);
            model.ViewCore.Owner = Application.Current.MainWindow;
            if (model.ViewCore.ShowDialog() != true)
                return;

            config.Services = model.GetConfigs().ToList();
            config.Devices = model.Devices.GetConfiguration();
            config.PreferUserSearch = options.PreferUserSearch;
            config.NewUserAction = (NewUserAction)options.NewUserAction;
            config.IsUserInfoRequestedByDefault = options.IsUserInfoRequestedByDefault;
            config.ExtendedUserSearchFields = options.UserSearchFieldsViewModel.ExtendedUserSearchFields;
            config.Notifications = options.Notifications.GetNotificationsConfig();
            config.Financial = options.Financial.GetFinancialConfig();
            ConfigurationService.Save(config);
        }

        private IEnumerable<IInitEnumerator> GetInitEnumerators()
        {
            return InitEnumerators.Select(x => x.Value)
                .Concat(PlugableModules.Select(x => x.Value).OfType<IInitEnumerator>())
                .Distinct()
                .ToList();
        }

        private void SetBusy(bool value)
        {
            isBusy = value;
            LoginViewModel.ResetCommands();
            foreach (var menu in MenuService.GetMenus(KnownMenuArea.MainModule).ToList())
                menu.BinderRaiseExecChanged();
        }

        #endregion

        #region Module switching

        /// <summary>
        /// Makes the module the current one: lets the current module go and shows the module; both keep their data.
        /// </summary>
        private void SwitchTo(IManagerPlugableModule module)
        {
            var previous = CurrentModule;
            if (module == previous)
                return;

            previous?.OnSwitchingOut(module);
            module?.OnSwitchingIn(previous);
            CurrentModule = module;
            ShellViewModel.CurrentView = module?.MainView;
        }

        #endregion
    }
}
