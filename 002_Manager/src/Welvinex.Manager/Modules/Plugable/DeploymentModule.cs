/*
 * Compares a source folder with the destination on each checked, connected host and copies what
 * differs, reaching each host through a dispatcher. OnModelPropertyChanged fills paths and options
 * as an app, executable and deployment are chosen. OnStartCommand then sends the source structure,
 * checks drives, collects per-host differences, optionally pauses, imports registry data, creates
 * directories and streams each file by unicast or UDP multicast. The fields cancelSource,
 * continueHandle and resetHandle mark the run, pause and reset phases and decide what Start and
 * Stop do. A host failing any step is marked Failed and dropped while the others continue.
 */
using CoreLib;
using CoreLib.Counters;
using CyClone;
using CyClone.Core;
using CyClone.Streams;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using IntegrationLib;
using Manager.ViewModels;
using Manager.Views;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using SharedLib.Plugins;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Manager.Modules
{
    using App = Welvinex.DAL.Entities.App;

    /// <summary>
    /// Exported to the MEF container under both the host-view-model exposer and the
    /// pluggable-module contracts, with a display order of 5. It asserts claims-principal
    /// permission for any operation on the Manager and Deployment resources.
    /// </summary>
    [PluginMetadata("MODULE_DEPLOYMENT", "1", "MODULE_DEPLOYMENT_DESCRIPTION", IconResource = "hdd")]
    [ExportMetadata("DisplayOrder", 5)]
    [Export(typeof(IHostViewModelExposer))]
    [Export(typeof(IManagerPlugableModule))]
    [ClaimsPrincipalPermission(SecurityAction.Assert, Operation = "*", Resource = "Manager")]
    [ClaimsPrincipalPermission(SecurityAction.Assert, Operation = "*", Resource = "Deployment")]
    public class DeploymentModule : PlugableMultiHostModuleBase<HostDeploymentViewModel>
    {
        /// <summary>
        /// Non-null only while a run is in progress, from the start of OnStartCommand until the
        /// first line of its finally block. OnCanStartCommand and OnCanStopCommand read it through
        /// CancelTokenSource. Stop cancels it to abort the run, including a run paused after
        /// comparison.
        /// </summary>
        private CancellationTokenSource cancelSource;
        /// <summary>
        /// Debounces Deployment selection changes. Each change cancels the previous source and
        /// creates a new one, so only the latest change within the 100 ms delay goes on to load
        /// settings.
        /// </summary>
        private CancellationTokenSource propertyChangeToken;
        /// <summary>
        /// Non-null only while a run is paused after comparison without AutoDeploy. Pressing Start
        /// then sets it instead of starting a new run, and the run sets it back to null once the
        /// wait ends either way.
        /// </summary>
        private ManualResetEventSlim continueHandle;
        /// <summary>
        /// Non-null only while a finished run waits for the user to press Reset. While it is set,
        /// Start is disabled and Stop, labelled RESET, releases it.
        /// </summary>
        private ManualResetEventSlim resetHandle;
        private CancellationTokenSource CancelTokenSource
        {
            get { return cancelSource; }
            set { cancelSource = value; }
        }
        [Import]
        public DeploymentViewModel ViewModel { get; set; }

        [Import(typeof(DeploySideView))]
        public override FrameworkElement SideView { get => base.SideView; protected set => base.SideView = value; }

        [Import(typeof(DeployMainView))]
        public override FrameworkElement MainView { get => base.MainView; protected set => base.MainView = value; }
        /// <summary>
        /// Builds every command, the option dictionaries and the live-shaping filters, then hooks
        /// OnModelPropertyChanged and makes the view model the DataContext of both views. The views
        /// therefore need this call before their bindings have anything to show.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            ViewModel.BrowseSourceCommand = new SimpleCommand<object, object>(
                p => OnCanBrowseSourceCommand(p),
                p => OnBrowseSourceCommand(p));
            ViewModel.RegistryCommand = new SimpleCommand<object, object>(
                p => OnCanRegistryCommand(p),
                p => OnRegistryCommand(p));
            ViewModel.InclusionsCommand = new SimpleCommand<object, object>(
                p => OnCanInclusionsCommand(p),
                p => OnInclusionsCommand(p));
            ViewModel.StartCommand = new SimpleCommand<object, object>(
                p => OnCanStartCommand(p),
                p => OnStartCommand(p));
            ViewModel.StopCommand = new SimpleCommand<object, object>(
                p => OnCanStopCommand(p),
                p => OnStopCommand(p));
            #region binders
            // The check menu shares one command whose integer parameter is a
            // PropertyLiveShapeBinderOption value, cast back to the enum by OnCanCheckItemsCommand
            // and OnCheckItemsCommand. The separator item carries no command.
            List<MenuItemViewModel> menu = new List<MenuItemViewModel>();
            var items_command = new SimpleCommand<int, int>(
                param => OnCanCheckItemsCommand(param),
                param => OnCheckItemsCommand(param));
            MenuItemViewModel m1 = new MenuItemViewModel(Loc("CHECK_ALL")) { Command = items_command, CommandParameter = (int)PropertyLiveShapeBinderOption.CheckAll };
            menu.Add(m1);
            m1 = new MenuItemViewModel(Loc("UNCHECK_ALL")) { Command = items_command, CommandParameter = (int)PropertyLiveShapeBinderOption.UncheckAll };
            menu.Add(m1);
            m1 = new MenuItemViewModel(string.Empty) { IsSeperator = true };
            menu.Add(m1);
            m1 = new MenuItemViewModel(Loc("CHECK_INVERSE")) { Command = items_command, CommandParameter = (int)PropertyLiveShapeBinderOption.InvertCheckAll };
            menu.Add(m1);
            ViewModel.Binders = menu;
            #endregion
            ViewModel.StartCommandHeader = Loc("COMPARE");
            ViewModel.StopCommandHeader = Loc("CANCEL");
            #region comparison levels
            // Display names for the comparison level the user picks. In OnStartCommand the picked
            // level is OR-combined with Id for mirroring, and the MD5 option adds or removes
            // DirectoryHash, before the source structure uses it.
            ViewModel.ComparisonLevels = new System.Collections.Generic.Dictionary<FileInfoLevel, string>
            {
                { FileInfoLevel.Select, "Fast" },
                { FileInfoLevel.Standard, "Standard" },
                { FileInfoLevel.StandardNoAttributes, "Standard [No Attributes]" },
                { FileInfoLevel.Thorough, "Thorough" }
            };
            #endregion
            #region hash sizes
            // Keys are byte counts handed to sourceStructure.HashSize, for example 65536 bytes
            // shown as 64 Kilobyte. The largest entry reuses BUFFER_MANAGER_MAX_SIZE, which is
            // 1048576 bytes.
            ViewModel.HashSizes = new System.Collections.Generic.Dictionary<int, string>
            {
                { 16384, "16 Kilobyte" },
                { 32768, "32 Kilobyte" },
                { 65536, "64 Kilobyte" },
                { 131072, "128 Kilobyte" },
                { 262144, "256 Kilobyte" },
                { 524288, "512 Kilobyte" },
                { BUFFER_MANAGER_MAX_SIZE, "1 Megabyte" }
            };
            #endregion
            #region transport modes
            // The chosen transport decides how OnStartCommand sends file data. Unicast writes each
            // read block directly to every host stream; Multicast sends it once over a UDP group
            // socket in blocks of at most 65500 bytes.
            ViewModel.TransportModes = new System.Collections.Generic.Dictionary<TransportMode, string>
            {
                { TransportMode.Unicast, "Unicast" },
                { TransportMode.Multicast, "Multicast" }
            };
            #endregion
            // Items are sorted by Number. The live-shaping view re-evaluates its filter whenever a
            // host's DeployState, IsConnected or IsDeleted changes, so hosts move in and out of
            // the filtered list as a run changes their state, without a manual refresh.
            ViewModel.Items = Items;
            ViewModel.ItemsView.SortDescriptions.Add(new SortDescription("Number", ListSortDirection.Ascending));
            ViewModel.LiveShapingView.IsLiveFiltering = true;
            ViewModel.LiveShapingView.LiveFilteringProperties.Add("DeployState");
            ViewModel.LiveShapingView.LiveFilteringProperties.Add("IsConnected");
            ViewModel.LiveShapingView.LiveFilteringProperties.Add("IsDeleted");
            // This subscription drives the App, then AppExe, then Deployment sequence that loads a
            // deployment's settings into the view model.
            ViewModel.PropertyChanged += OnModelPropertyChanged;
            MainView.DataContext = ViewModel;
            SideView.DataContext = ViewModel;
        }
        /// <summary>
        /// Only HostComputer hosts get a deployment view model. It is taken from the MEF container,
        /// filled from the host and given its ViewDifferenceCommand; any other host type yields
        /// null.
        /// </summary>
        protected override HostDeploymentViewModel CreateHostViewModel(Host hostInfo)
        {
            if (hostInfo is HostComputer)
            {
                var deploy_host = ImportComposer.Container.GetExportedValue<HostDeploymentViewModel>();
                deploy_host.FromSource(hostInfo as HostComputer);
                deploy_host.ViewDifferenceCommand = new SimpleCommand<object, object>(
                    p => OnCanViewDifferenceCommand(p),
                    p => OnViewDifferenceCommand(p));
                return deploy_host;
            }
            return null;
        }
        protected override HostDeploymentViewModel SelectedItem => ViewModel.SelectedItem;
        protected override IEnumerable<HostDeploymentViewModel> SelectedItems => ViewModel.SelectedItems;
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);
        }
        /// <summary>
        /// Runs as an async void event handler, so every failure is caught and traced rather than
        /// escaping, and command states are refreshed after each handled change. Selecting an App
        /// loads its executables and picks the first one with deployments. Selecting an AppExe
        /// picks its default deployment, or else the first one. Selecting a Deployment loads its
        /// paths and options. When the view model raises PropertyChanged for these setters, each
        /// assignment re-enters this handler for the next level.
        /// </summary>
        private async void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case nameof(DeploymentViewModel.App):
                        if (ViewModel.App != null)
                        {
                            // Executables arrive with their deployments attached. When none of
                            // them has a deployment, AppExe becomes null, and the AppExe case then
                            // clears Deployments and Deployment.
                            var apps = await CurrentService.AppExeGetWithDeploymentAsync(ViewModel.App.Id);
                            ViewModel.AppExes = apps.ToList();
                            ViewModel.AppExe = apps.Where(x => x.Deployments.Count > 0).FirstOrDefault();
                        }
                        else
                        {
                            ViewModel.AppExe = null;
                            ViewModel.AppExes = null;
                        }
                        break;
                    case nameof(DeploymentViewModel.AppExe):
                        var current_app_exe = ViewModel.AppExe;
                        if (current_app_exe != null)
                        {
                            var deployments = current_app_exe.Deployments.Select(x => x.Deployment).ToList();
                            Deployment selected_dp = null;
                            // DefaultDeploymentId chooses the deployment only when it matches one
                            // linked to the executable. An unset or unmatched id falls back to the
                            // first linked deployment, and an executable with no deployments
                            // leaves Deployment null.
                            if (current_app_exe.DefaultDeploymentId.HasValue)
                                selected_dp = deployments.Where(dp => dp.Id == current_app_exe.DefaultDeploymentId).FirstOrDefault();
                            if (selected_dp == null)
                                selected_dp = deployments.FirstOrDefault();
                            ViewModel.Deployments = deployments.ToList();
                            ViewModel.Deployment = selected_dp;
                        }
                        else
                        {
                            ViewModel.Deployments = null;
                            ViewModel.Deployment = null;
                        }
                        break;
                    case nameof(DeploymentViewModel.Deployment):
                        Deployment current_deployment = ViewModel.Deployment;
                        var current_app = ViewModel.App;
                        if (current_deployment != null && current_app != null)
                        {
                            // Rapid Deployment changes are debounced here. The previous pending
                            // delay is cancelled, and the superseded call returns at its
                            // OperationCanceledException, skipping the rest of the handler
                            // including ResetCommands. Only the last change within 100 ms applies
                            // its settings.
                            if (propertyChangeToken == null)
                                propertyChangeToken = new CancellationTokenSource();
                            else
                            {
                                propertyChangeToken.Cancel();
                                propertyChangeToken = new CancellationTokenSource();
                            }
                            try
                            {
                                await Task.Delay(100, propertyChangeToken.Token);
                            }
                            catch (OperationCanceledException)
                            {
                                return;
                            }
                            ViewModel.FileList.ExcludeDirectories = current_deployment.ExcludeDirectories;
                            ViewModel.FileList.ExcludeFiles = current_deployment.ExcludeFiles;
                            ViewModel.FileList.IncludeDirectories = current_deployment.IncludeDirectories;
                            ViewModel.FileList.IncludeFiles = current_deployment.IncludeFiles;
                            ViewModel.Registry = current_deployment.RegistryString;
                            // The ENTRY variables exist only while the paths are expanded, so
                            // %ENTRYPUBLISHER%, %ENTRYDEVELOPER% and %ENTRYTITLE% in a deployment
                            // path resolve to the selected app's publisher, developer and title.
                            // They are process-wide and are cleared again right after expansion. A
                            // missing publisher or developer, or a blank title, leaves that
                            // variable unset.
                            if (current_app.Publisher != null)
                                Environment.SetEnvironmentVariable("ENTRYPUBLISHER", current_app.Publisher.Name);
                            if (current_app.Developer != null)
                                Environment.SetEnvironmentVariable("ENTRYDEVELOPER", current_app.Developer.Name);
                            if (!string.IsNullOrWhiteSpace(current_app.Title))
                                Environment.SetEnvironmentVariable("ENTRYTITLE", current_app.Title);
                            var processed_source = current_deployment.Source;
                            var processed_destination = current_deployment.Destination;
                            // Paths are expanded in two stages: first the module's own variables
                            // for the Source or Destination scope through GetVariableString, then
                            // any remaining %NAME% tokens through the process environment.
                            // GetVariableString throws ArgumentNullException on a blank source or
                            // destination, and the outer catch traces it.
                            var source_var_list = await CurrentService.VariableGetAsync(ModuleScopes.Source);
                            processed_source = GetVariableString(processed_source, source_var_list);
                            var destination_var_list = await CurrentService.VariableGetAsync(ModuleScopes.Destination);
                            processed_destination = GetVariableString(processed_destination, destination_var_list);
                            ViewModel.SourcePath = Environment.ExpandEnvironmentVariables(processed_source);
                            ViewModel.DestinationPath = Environment.ExpandEnvironmentVariables(processed_destination);
                            ViewModel.ComparisonLevel = current_deployment.ComparisonLevel;
                            // Options is a flag set, so both checkboxes are read independently
                            // from the same value.
                            ViewModel.IncludeSubDirectories = current_deployment.Options.HasFlag(DeployOptionType.IncludeSubdirectories);
                            ViewModel.MirrorDestination = current_deployment.Options.HasFlag(DeployOptionType.MirrorDestination);
                            Environment.SetEnvironmentVariable("ENTRYPUBLISHER", null);
                            Environment.SetEnvironmentVariable("ENTRYDEVELOPER", null);
                            Environment.SetEnvironmentVariable("ENTRYTITLE", null);
                        }
                        else
                        {
                            // With no deployment or no app the form returns to defaults: Standard
                            // comparison, subdirectories included, no mirroring, no registry text
                            // and a null FileList.
                            ViewModel.SourcePath = null;
                            ViewModel.DestinationPath = null;
                            ViewModel.ComparisonLevel = FileInfoLevel.Standard;
                            ViewModel.IncludeSubDirectories = true;
                            ViewModel.MirrorDestination = false;
                            ViewModel.Registry = null;
                            ViewModel.FileList = null;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
            ViewModel.ResetCommands();
        }
        /// <summary>
        /// UncheckAll and CheckOnly are enabled only when some item is selected. Every other
        /// option, including CheckAll and InvertCheckAll, is always enabled.
        /// </summary>
        private bool OnCanCheckItemsCommand(int param)
        {
            if (param != (int)PropertyLiveShapeBinderOption.UncheckAll &&
                param != (int)PropertyLiveShapeBinderOption.CheckOnly)
                return true;
            return ViewModel.IsItemsSelected;
        }
        /// <summary>
        /// CheckAll touches only connected hosts, while UncheckAll clears every item.
        /// InvertCheckAll takes both lists before changing anything, then unchecks every checked
        /// item and checks only the connected unchecked ones. For example, checked A, unchecked
        /// connected B and unchecked disconnected C end as A unchecked, B checked and C still
        /// unchecked.
        /// </summary>
        private void OnCheckItemsCommand(int param)
        {
            switch ((PropertyLiveShapeBinderOption)param)
            {
                case PropertyLiveShapeBinderOption.CheckAll:
                    GetConnected().ToList().ForEach(x => x.IsChecked = true);
                    break;
                case PropertyLiveShapeBinderOption.UncheckAll:
                    Items.ToList().ForEach(x => x.IsChecked = false);
                    break;
                case PropertyLiveShapeBinderOption.InvertCheckAll:
                    var checked_items = Items.Where(x => x.IsChecked).ToList();
                    var unchecked_items = GetConnected().Where(x => !x.IsChecked).ToList();
                    checked_items.ForEach(x => x.IsChecked = false);
                    unchecked_items.ForEach(x => x.IsChecked = true);
                    break;
            }
        }
        private bool OnCanViewDifferenceCommand(object param)
        {
            return true;
        }
        private void OnViewDifferenceCommand(object param)
        {

        }
        private bool OnCanBrowseSourceCommand(object param)
        {
            return true;
        }
        /// <summary>
        /// Opens a folder picker starting on the Desktop and sets SourcePath only when the user
        /// confirms. As an async void handler, it shows any failure as an error message instead of
        /// letting it propagate.
        /// </summary>
        private async void OnBrowseSourceCommand(object param)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderDialog =
                    new System.Windows.Forms.FolderBrowserDialog()
                    {
                        ShowNewFolderButton = true,
                        SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    };
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    ViewModel.SourcePath = folderDialog.SelectedPath;
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }
        /// <summary>
        /// Editing registry data is allowed only while ImportRegistry is on, matching Step 4 of a
        /// run, which imports only under that flag.
        /// </summary>
        private bool OnCanRegistryCommand(object param)
        {
            return ViewModel.ImportRegistry;
        }
        /// <summary>
        /// The dialog starts from the current Registry string and writes the result back only when
        /// it returns true, so cancelling leaves the view model unchanged.
        /// </summary>
        private async void OnRegistryCommand(object param)
        {
            try
            {
                var registry_dialog = ImportComposer.Container.GetExportedValue<DeploymentRegistryViewModel>();
                registry_dialog.Title = Loc("REGISTRY");
                registry_dialog.Registry = ViewModel.Registry;
                if (registry_dialog.ShowDialog() == true)
                {
                    ViewModel.Registry = registry_dialog.Registry;
                }
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }
        private bool OnCanInclusionsCommand(object param)
        {
            return true;
        }
        /// <summary>
        /// The dialog edits a copy made by ObjectCopier.Clone, so a cancelled dialog leaves the
        /// current FileList untouched. On confirmation the edited list is converted back through
        /// FileList.FromFileList.
        /// </summary>
        private void OnInclusionsCommand(object param)
        {
            var dialog = ImportComposer.Container.GetExportedValue<DeploymentFileFilterViewModel>();
            dialog.Title = Loc("DEPLOYMENT_INCLUSIONS_EXCLUSIONS");
            dialog.FileList = ObjectCopier.Clone(ViewModel.FileList);
            if (dialog.ShowDialog() == true)
            {
                ViewModel.FileList = SharedLib.Deployment.FileList.FromFileList(dialog.FileList);
            }
        }
        /// <summary>
        /// Start is enabled only when all of these hold: at least one checked host is visible in
        /// the filtered ItemsView, source and destination paths are non-blank, and no reset is
        /// pending. In addition, either no run is active or a run is paused after comparison, in
        /// which case Start acts as the Deploy button.
        /// </summary>
        private bool OnCanStartCommand(object param)
        {
            if (!ViewModel.ItemsView.Cast<HostDeploymentViewModel>().Where(x => x.IsChecked).Any()) return false;
            return
                !string.IsNullOrWhiteSpace(ViewModel.SourcePath) &&
                !string.IsNullOrWhiteSpace(ViewModel.DestinationPath) &&
                resetHandle == null &&
                (CancelTokenSource == null || continueHandle != null);
        }
        /// <summary>
        /// Runs one compare-and-deploy pass as an async void handler. Every step creates one task
        /// per host, maps Task.Id to host Id in taskHostMap and awaits the tasks together. Unless
        /// the failure is a cancellation, faulted tasks go to ProcessFailed, so failed hosts leave
        /// allHosts and the run continues with the rest. A cancellation anywhere ends the run
        /// silently, and the finally block always restores the hosts and the view.
        /// </summary>
        private async void OnStartCommand(object param)
        {
            // A second press while the run is paused after comparison only releases the pause. The
            // waiting run resumes with deployment, and no new run starts.
            if (continueHandle != null && !continueHandle.IsSet)
            {
                continueHandle.Set();
                return;
            }
            bool waitCanceled = false;
            // Creating the token source marks the run as active for OnCanStopCommand and
            // OnCanStartCommand. The finally block sets it back to null as its first step.
            CancelTokenSource = new CancellationTokenSource();
            CancellationToken cancelToken = cancelSource.Token;
            // Participant Ids are captured as a list now, so the finally block can re-check the
            // same hosts after the reset clears their states.
            var checkedParticipants = Items.Where(x => x.IsChecked);
            var participantsIds = checkedParticipants.Select(x => x.Id).ToList();
            var uncheckedParticipants = Items.Where(x => !x.IsChecked);
            SetHostState(uncheckedParticipants, HostDeployState.Ommited);
            ViewModel.IsActive = true;
            ViewModel.ResetCommands();

            var auto_deploy = ViewModel.AutoDeploy;

            // These settings are copied into locals at the start of the run. TransportMode and
            // Registry are read only after the optional pause, so they can still be changed while
            // a run waits for confirmation. DESTINATION_PATH_HAS_ENDSLASH is used later to join
            // each file's relative path with exactly one separator.
            string SOURCE_PATH = ViewModel.SourcePath;
            string DESTINATION_PATH = ViewModel.DestinationPath;
            bool DESTINATION_PATH_HAS_ENDSLASH = DESTINATION_PATH.EndsWith(Path.DirectorySeparatorChar.ToString());
            int _hash_bufferSize = ViewModel.HashSize;
            var comparisonLevel = ViewModel.ComparisonLevel;
            bool MD5_HASH = ViewModel.MD5Hash;
            var includeSubDirectories = ViewModel.IncludeSubDirectories;
            var MIRROR = ViewModel.MirrorDestination;
            var extDir = ViewModel.FileList.DirectoryFilter;
            var extFile = ViewModel.FileList.FileFilter;
            // Mirroring ORs in the Id level, and MD5Hash forces DirectoryHash on or off regardless
            // of the chosen comparison level. For example, Standard with mirroring and MD5 on
            // becomes Standard, Id and DirectoryHash, while Thorough with MD5 off loses
            // DirectoryHash if it had it.
            if (MIRROR)
                comparisonLevel = comparisonLevel | FileInfoLevel.Id;
            if (MD5_HASH)
            {
                if (!comparisonLevel.HasFlag(FileInfoLevel.DirectoryHash))
                    comparisonLevel = comparisonLevel.Add(FileInfoLevel.DirectoryHash);
            }
            else if (comparisonLevel.HasFlag(FileInfoLevel.DirectoryHash))
                comparisonLevel = comparisonLevel.Remove(FileInfoLevel.DirectoryHash);
            #region counters
            // Both counters get the same 1000 ms frequency. The list order matters because the
            // counters are taken back by index, TimeCounter at 0 and BandWidthCounter at 1, and
            // the as casts would yield null if the order changed.
            double msFreq =
                1000;
            var counters = new List<CounterBase>
            {
                new TimeCounter(msFreq),
                new BandWidthCounter(msFreq)
            };
            var timeCounter = counters[0] as TimeCounter;
            var bandWidthCounter = counters[1] as BandWidthCounter;
            ViewModel.TimeCounter = timeCounter;
            ViewModel.BandwidthCounter = bandWidthCounter;
            counters.ForEach(x => x.Start());
            #endregion
            #region multicast prep
            // Declared outside the try so the finally block can close the socket and release each
            // host's multicast operation. If the run ends before multicast is set up, they simply
            // stay null and empty.
            Socket msock = null;
            IPEndPoint mep = null;
            var hostMcasOp = new Dictionary<int, ISyncOperation>();
            #endregion
            try
            {
                try
                {
                    /*
                     * Step 1.
                     * Create a source structure.
                     */
                    var sourceStructure = await Task.Run(() => new cyStructure(SOURCE_PATH));
                    // The structure is built on the thread pool, then configured before
                    // collection. The info level, hash size, MD5 hash type and the directory and
                    // file filters all shape what GetAsync gathers and what the hosts compare
                    // against.
                    sourceStructure.InfoLevel = comparisonLevel;
                    sourceStructure.Destination = DESTINATION_PATH;
                    sourceStructure.HashSize = _hash_bufferSize;
                    sourceStructure.HashType = HashType.MD5;
                    sourceStructure.DirectoryFilter = extDir;
                    sourceStructure.FileFilter = extFile;
                    ViewModel.SourceStructure = sourceStructure;
                    // allHosts is a mutable snapshot, keyed by host Id, of the connected and
                    // checked hosts. Every later step iterates it and removes hosts as they fail,
                    // so it holds only the hosts still taking part.
                    var connectedHosts = GetConnected().Where(h => h.IsChecked);
                    var allHosts = connectedHosts.ToDictionary(x => x.Id, y => y);
                    /*
                     * Step 2.
                     * Build update packet.
                     */
                    var disconnectedHosts = GetConnected().Where(h => !h.IsChecked);
                    SetHostState(disconnectedHosts, HostDeployState.Ommited);
                    var taskHostMap = new Dictionary<int, int>();
                    ViewModel.CurrentActivity = DeploymentState.CollectingSource;
                    // GetAsync walks the source tree, honouring the cancel token and the
                    // subdirectory option. The collected structure is then serialised to bytes
                    // once, and the same array goes to every host in StructureOperationAsync.
                    await sourceStructure.GetAsync(cancelToken, includeSubDirectories);
                    byte[] data = await sourceStructure.ToByteArrayAsync();
                    /*
                     * Step 3.
                     * Create host structures.
                     */
                    ViewModel.CurrentActivity = DeploymentState.Comparing;
                    SetHostState(allHosts.Values, HostDeployState.Active);
                    taskHostMap = new Dictionary<int, int>();
                    // Step 3a checks each host's destination drive. taskHostMap is keyed by
                    // Task.Id because ProcessFailed receives only the tasks. The map is rebuilt
                    // for every step because each step creates new tasks.
                    var driveTasks = allHosts.Values
                        .Select(host =>
                        {
                            var dispatcher = CurrentService.ProxyDispatcherGet(host.DispatcherId.GetValueOrDefault());
                            var task = cyDrive.GetDriveInfoAsync(DESTINATION_PATH, dispatcher, cancelToken);
                            taskHostMap.Add(task.Id, host.Id);
                            return task;
                        })
                        .ToArray();
                    // Awaiting Task.WhenAll throws the first failure only after all tasks have
                    // finished. A cancellation is rethrown to end the run; any other failure only
                    // removes the faulted hosts through ProcessFailed. The same pattern repeats
                    // for every later per-host step.
                    try
                    {
                        await Task.WhenAll(driveTasks);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch
                    {
                        ProcessFailed(allHosts, driveTasks, taskHostMap, HostDeployState.Failed);
                    }
                    // A host survives this check only when its drive is ready, is a fixed drive
                    // and has at least TotalSize bytes free. For example, 8 GB free against a 10
                    // GB source marks it FailedNoSpace. The two conditions exclude each other, so
                    // a host is removed at most once here.
                    foreach (var task in driveTasks.Where(x => !x.IsFaulted))
                    {
                        var hostId = taskHostMap[task.Id];
                        var hostViewModel = allHosts[hostId];
                        var driveInfo = await task;
                        if (!driveInfo.IsReady || driveInfo.DriveType != DriveType.Fixed)
                        {
                            hostViewModel.DeployState = HostDeployState.Failed;
                            hostViewModel.FailState = HostDeployFailState.FailedNoDestination;
                            allHosts.Remove(hostId);
                        }
                        if (
                            (driveInfo.IsReady && driveInfo.DriveType == DriveType.Fixed) &&
                            ((long)driveInfo.AvailableFreeSpace < sourceStructure.TotalSize)
                            )
                        {
                            hostViewModel.DeployState = HostDeployState.Failed;
                            hostViewModel.FailState = HostDeployFailState.FailedNoSpace;
                            allHosts.Remove(hostId);
                        }
                    }
                    taskHostMap = new Dictionary<int, int>();
                    // Step 3b sends the serialised source structure to each remaining host. Each
                    // host returns its still-open operation, the structure of entries it needs and
                    // the per-entry difference levels.
                    var operationTasks = allHosts.Values
                        .Select(host =>
                        {
                            var task = StructureOperationAsync(host.DispatcherId.GetValueOrDefault(), sourceStructure, data, cancelToken);
                            taskHostMap.Add(task.Id, host.Id);
                            return task;
                        })
                        .ToArray();
                    try
                    {
                        await Task.WhenAll(operationTasks);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch
                    {
                        ProcessFailed(allHosts, operationTasks, taskHostMap, HostDeployState.Failed);
                    }
                    // These maps are built only from successful tasks. Since ProcessFailed removed
                    // every faulted host from allHosts, each host left in allHosts has an entry in
                    // all three maps.
                    var successfulOperationTasks = operationTasks.Where(x => !x.IsFaulted);
                    var hostOperationMap = successfulOperationTasks.ToDictionary(x => taskHostMap[x.Id], y => y.Result.Item1);
                    var hostStructureMap = successfulOperationTasks.ToDictionary(x => taskHostMap[x.Id], y => y.Result.Item2);
                    var hostDiffMap = successfulOperationTasks.ToDictionary(x => taskHostMap[x.Id], y => y.Result.Item3);
                    foreach (var host in allHosts.Values)
                    {
                        // Difference exposes to each host's view model the entries that host still
                        // needs.
                        host.Difference = hostStructureMap[host.Id];
                    }
                    // With no host left the method returns here, and the finally block still runs,
                    // including the wait for Reset.
                    if (allHosts.Count == 0)
                        return;
                    ViewModel.StartCommandHeader = Loc("DEPLOY");
                    // Without AutoDeploy the run pauses after comparison: counters stop, hosts
                    // turn Inactive and continueHandle is created. That handle lets
                    // OnCanStartCommand enable Start, now labelled DEPLOY, while Stop reads RESET.
                    // The wait runs on the thread pool and ends when Start sets the handle or Stop
                    // cancels the token. In the second case, waitCanceled makes the finally block
                    // skip the reset wait.
                    if (!auto_deploy)
                    {
                        ViewModel.CurrentActivity = DeploymentState.None;
                        ViewModel.StopCommandHeader = Loc("RESET");
                        counters.ForEach(x => x.Stop());
                        SetHostState(allHosts.Values, HostDeployState.Inactive);
                        continueHandle = new ManualResetEventSlim();
                        ViewModel.ResetCommands();
                        try
                        {
                            await Task.Run(() => continueHandle.Wait(cancelToken));
                        }
                        catch (OperationCanceledException)
                        {
                            waitCanceled = true;
                            throw;
                        }
                        finally
                        {
                            continueHandle = null;
                        }
                        ViewModel.ResetCommands();
                        counters.ForEach(x => x.Resume());
                        // The check boxes may have changed during the pause. Hosts now unchecked
                        // are marked Ommited and dropped along with any failed ones, and only
                        // checked, non-failed hosts go on as Active.
                        var omittedHosts = Items.Where(x => !x.IsChecked).ToList();
                        allHosts = allHosts
                            .Where(x => x.Value.DeployState != HostDeployState.Failed && x.Value.IsChecked)
                            .ToDictionary(x => x.Key, y => y.Value);
                        SetHostState(omittedHosts, HostDeployState.Ommited);
                        SetHostState(allHosts.Values, HostDeployState.Active);
                        ViewModel.StopCommandHeader = Loc("CANCEL");
                    }
                    // Transport mode and registry text are read after the pause, so changes made
                    // while waiting for confirmation take effect.
                    var transportMode = ViewModel.TransportMode;
                    var registryString = ViewModel.Registry;
                    /*
                     * Step 4.
                     * Import registry.
                     */
                    if (ViewModel.ImportRegistry && !string.IsNullOrWhiteSpace(registryString))
                    {
                        // Step 4 runs only when ImportRegistry is on and the registry text is
                        // non-blank, which also keeps ImportRegistryAsync from throwing
                        // ArgumentNullException. Each host's import is awaited to completion, and
                        // hosts whose import faults are dropped.
                        ViewModel.CurrentActivity = DeploymentState.ImportingRegistry;
                        taskHostMap = new Dictionary<int, int>();
                        var registryTaskList = allHosts.Values.Select(hostViewModel =>
                        {
                            var task = ImportRegistryAsync(hostViewModel.DispatcherId.GetValueOrDefault(), registryString, cancelToken);
                            taskHostMap.Add(task.Id, hostViewModel.Id);
                            return task;
                        }).ToList();
                        try
                        {
                            await Task.WhenAll(registryTaskList);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch
                        {
                            ProcessFailed(allHosts, registryTaskList, taskHostMap, HostDeployState.Failed);
                        }
                    }
                    /*
                     * Step 5.
                     * Deploy structure. Micromanage each host failure.
                     */
                    ViewModel.CurrentActivity = DeploymentState.CreatingStructure;
                    taskHostMap = new Dictionary<int, int>();
                    // Step 5 reuses each host's operation from Step 3b to create the directory
                    // structure, passing MIRROR through. StructureCreateAsync releases that
                    // operation afterwards, so it is not used again.
                    var structureTaskList = allHosts.Values.Select(host =>
                    {
                        var op = hostOperationMap[host.Id];
                        var task = StructureCreateAsync(op, cancelToken, MIRROR);
                        taskHostMap.Add(task.Id, host.Id);
                        return task;
                    }).ToArray();
                    try
                    {
                        await Task.WhenAll(structureTaskList);
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch
                    {
                        ProcessFailed(allHosts, structureTaskList, taskHostMap, HostDeployState.Failed);
                    }
                    // Once directories exist on the hosts, directory entries are removed from the
                    // source and from every host structure. Only file entries remain for Step 6 to
                    // send and remove one by one.
                    sourceStructure.GetDirectories().ForEach(dir => sourceStructure.Remove(dir));
                    hostStructureMap.Values.ToList().ForEach(structure =>
                    {
                        structure.GetDirectories().ForEach(dir => structure.Remove(dir));
                    });
                    #region multicast
                    // Multicast setup reads the group address, port and TTL from the service
                    // configuration, and a TTL of zero or less becomes 1. IPAddress.Parse throws
                    // on a malformed address, which ends the run through the general error
                    // handler.
                    if (transportMode == TransportMode.Multicast)
                    {
                        var configuration = await CurrentService.ConfigurationGetAsync();
                        var networkConfig = configuration.Service.Network;
                        var multicastIp = networkConfig.MulticastIpAddress;
                        var _multicast_ttl = networkConfig.MulticastTtl <= 0 ? 1 : networkConfig.MulticastTtl;
                        var multicastPort = networkConfig.MulticastPort;
                        System.Net.IPAddress ipMulticast = IPAddress.Parse(multicastIp);
                        mep = new IPEndPoint(ipMulticast, multicastPort);
                        /*
                         *  Create server socket
                         */
                        msock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
                        {
                            MulticastLoopback = false,
                            EnableBroadcast = false,
                            DontFragment = false
                        };
                        // The UDP socket is connected to the group endpoint, so later Send calls
                        // need no address. MulticastLoopback is off, so this machine does not
                        // receive its own datagrams.
                        msock.Connect(mep);
                        // Picks the first Ethernet interface that is up, supports multicast, has
                        // multicast addresses and has IPv4 properties; if none qualifies, nicIndex
                        // stays 0. The index is converted to network byte order before being set
                        // as the multicast interface, and the TTL is applied right after.
                        int nicIndex = 0;
                        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                        {
                            if (ni.NetworkInterfaceType != NetworkInterfaceType.Ethernet) continue;
                            IPInterfaceProperties ipProp = ni.GetIPProperties();
                            if (!ipProp.MulticastAddresses.Any()) continue;
                            if (!ni.SupportsMulticast) continue;
                            if (OperationalStatus.Up != ni.OperationalStatus) continue;
                            IPv4InterfaceProperties ip4prop = ni.GetIPProperties().GetIPv4Properties();
                            if (ip4prop == null) continue;
                            nicIndex = ip4prop.Index;
                            break;
                        }
                        msock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.HostToNetworkOrder(nicIndex));
                        msock.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, _multicast_ttl);
                        /*
                         * Create each host multicast destination.
                         */
                        taskHostMap = new Dictionary<int, int>();
                        // Each host gets a DestinationAdd operation carrying the group address,
                        // the port and its own IP address. The operation is kept in hostMcasOp for
                        // the per-file select, write and receive calls and is released in the
                        // finally block. Task.WaitAll blocks until every host has answered.
                        hostMcasOp = new Dictionary<int, ISyncOperation>();
                        var destinationAddTasks = allHosts.Values.Select(host =>
                        {
                            var op = CurrentService.ProxyDispatcherGet(host.DispatcherId.GetValueOrDefault())
                                .CreateSyncOperation(CommandType.DeviceOperation, FileOperations.DestinationAdd, multicastIp, multicastPort, host.IPAddress);
                            var task = op.StartAsync();
                            taskHostMap.Add(task.Id, host.Id);
                            hostMcasOp.Add(host.Id, op);
                            return task;
                        }).ToArray();
                        try
                        {
                            Task.WaitAll(destinationAddTasks);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch
                        {
                            ProcessFailed(allHosts, destinationAddTasks, taskHostMap, HostDeployState.Failed);
                        }
                    }
                    #endregion
                    /*
                     * Step 6.
                     * Deploy file. Micromanage each host failure.
                     */
                    ViewModel.IsDeploying = true;
                    ViewModel.CurrentActivity = DeploymentState.Deploying;
                    // Files are sent smallest first. fileNumber starts at 1 and counts every file
                    // passed, whether or not any host needed it.
                    var sortedList = await Task.FromResult(sourceStructure.GetFiles()
                        .OrderBy(x => x.Length)
                        .ToList());
                    var totalFileNumber = sortedList.Count;
                    var totalSize = sourceStructure.TotalSize;
                    var totalSizeReported = 0L;
                    var fileNumber = 1;
                    ViewModel.TotalFileNumber = totalFileNumber;
                    ViewModel.TotalSize = totalSize;
                    ViewModel.CurrentFileNumber = fileNumber;
                    ViewModel.CurrentTotalSize = totalSizeReported;
                    foreach (IcyFileSystemInfo file in sortedList)
                    {
                        // The loop stops early once every host has failed, and it checks for
                        // cancellation before each file.
                        if (allHosts.Count == 0) break;
                        cancelToken.ThrowIfCancellationRequested();
                        var currentFileSize = file.Length;
                        ViewModel.CurrentFileName = file.FullName;
                        ViewModel.CurrentFileSize = currentFileSize;
                        ViewModel.CurrentFileProgress = 0;
                        #region find all destination host for file
                        // A host needs this file only if its difference structure still holds the
                        // file's Id. Hosts that are already up to date skip the file; with no such
                        // host at all, the file is only removed from the structures and counted.
                        var destinationHosts = allHosts.Values.Where(host => hostStructureMap[host.Id].IsEntryPresent(file.Id));
                        var flatDestinationHosts = destinationHosts.ToDictionary(x => x.Id, y => y);
                        #endregion
                        #region check if file has any destination
                        if (flatDestinationHosts.Count() > 0)
                        #endregion
                        {
                            #region file path creation
                            // Joins the destination and relative path with exactly one separator.
                            // D:\Apps\ with \bin\a.dll drops the leading slash, and D:\Apps with
                            // bin\a.dll gains one; both give D:\Apps\bin\a.dll. The other two
                            // combinations already have one separator and are left as they are.
                            string fileRelativePath = file.RelativePath;
                            bool relativePathHasStartSlash = fileRelativePath.StartsWith(Path.DirectorySeparatorChar.ToString());
                            if (relativePathHasStartSlash && DESTINATION_PATH_HAS_ENDSLASH)
                                fileRelativePath = fileRelativePath.Remove(0, 1);
                            else if (!relativePathHasStartSlash && !DESTINATION_PATH_HAS_ENDSLASH)
                                fileRelativePath = fileRelativePath.Insert(0, Path.DirectorySeparatorChar.ToString());
                            var destinationPath = DESTINATION_PATH + fileRelativePath;
                            #endregion
                            // The joined path goes through cyPath.ToUNCPath and is the same for
                            // every destination host, since each host writes under the same
                            // DESTINATION_PATH.
                            string DESTINATION_FILE_PATH = cyPath.ToUNCPath(destinationPath);
                            /*
                             * Define read buffer size.
                             * Max buffer = 2097152 (2^21) 
                             */
                            int MAX_FILE_BUFFER = 2097152;
                            // The read buffer is the file length capped at MAX_FILE_BUFFER. A
                            // 500000-byte file is read in one 500000-byte block, a 10 MB file in
                            // 2097152-byte blocks, and an empty file gets a zero-length buffer, so
                            // the read loop does nothing. Unicast writes each read as one block,
                            // while multicast splits it into blocks of at most 65500 bytes.
                            int _stream_bufferSize = 4096;
                            long read_block_size = MAX_FILE_BUFFER > file.Length ? file.Length : MAX_FILE_BUFFER;
                            var read_block_int = (int)read_block_size;
                            int _read_block_max = MAX_FILE_BUFFER;
                            var _mcas_block_size = transportMode == TransportMode.Unicast ? _read_block_max : 65500;
                            #region file open
                            // The source file is opened read-only for sequential reading while
                            // still letting others read and write it. A failure here ends the
                            // whole run through the outer error handlers, not just this file.
                            FileStream sourceStream;
                            try
                            {
                                sourceStream = await cyFile.OpenAsync(
                                    file.FullName,
                                    FileMode.Open,
                                    FileAccess.Read,
                                    FileShare.ReadWrite,
                                    FileOptions.SequentialScan,
                                    _stream_bufferSize,
                                    cancelToken);
                            }
                            catch
                            {
                                throw;
                            }
                            #endregion
                            #region destination host file streams
                            // Each host opens its destination file exclusively through
                            // OpenStreamWithRetryAsync. A faulted host is removed twice:
                            // ProcessFailed takes it out of the run, and ProcessFailedForFile
                            // takes it out of this file's recipients, because the loops below
                            // iterate flatDestinationHosts.
                            taskHostMap = new Dictionary<int, int>();
                            var destStreamTasks = flatDestinationHosts.Values.Select(host =>
                            {
                                var task = OpenStreamWithRetryAsync(
                                    host.DispatcherId.GetValueOrDefault(),
                                    DESTINATION_FILE_PATH,
                                    _stream_bufferSize,
                                    FileOptions.Asynchronous | FileOptions.SequentialScan,
                                    cancelToken);
                                taskHostMap.Add(task.Id, host.Id);
                                return task;
                            }).ToArray();
                            try
                            {
                                await Task.WhenAll(destStreamTasks);
                            }
                            catch (OperationCanceledException)
                            {
                                throw;
                            }
                            catch
                            {
                                ProcessFailed(allHosts, destStreamTasks, taskHostMap, HostDeployState.Failed);
                                ProcessFailedForFile(flatDestinationHosts, destStreamTasks, taskHostMap);
                            }
                            // Both directions are kept: hostToStreamMap feeds the writes, and
                            // streamToHostMap lets the finally block map each close task back to
                            // its host.
                            var successfulDestStreamTasks = destStreamTasks.Where(x => !x.IsFaulted);
                            var hostToStreamMap = successfulDestStreamTasks.ToDictionary(x => taskHostMap[x.Id], y => y.Result);
                            var streamToHostMap = successfulDestStreamTasks.ToDictionary(x => x.Result, y => taskHostMap[y.Id]);
                            #endregion
                            // The try makes sure every opened destination stream and the source
                            // stream are closed even when a cancellation or an error leaves the
                            // transfer half done.
                            try
                            {
                                #region length adjustment
                                taskHostMap = new Dictionary<int, int>();
                                // A host's stream is set to the source length before writing when
                                // the host's difference for this file has the Create or Length
                                // flag. Other destination files keep their length and are written
                                // over from the start.
                                var destLentghTasks = flatDestinationHosts.Values.Select(host =>
                                {
                                    var task = Task.Run(() =>
                                    {
                                        var hostInfoLevel = hostDiffMap[host.Id][file.Id];
                                        if (hostInfoLevel.HasFlag(FileInfoLevel.Create) || hostInfoLevel.HasFlag(FileInfoLevel.Length))
                                        {
                                            hostToStreamMap[host.Id].SetLength(currentFileSize);
                                        }
                                    }, cancelToken);
                                    taskHostMap.Add(task.Id, host.Id);
                                    return task;
                                }).ToArray();
                                try
                                {
                                    await Task.WhenAll(destLentghTasks);
                                }
                                catch (OperationCanceledException)
                                {
                                    throw;
                                }
                                catch
                                {
                                    ProcessFailed(allHosts, destLentghTasks, taskHostMap, HostDeployState.Failed);
                                    ProcessFailedForFile(flatDestinationHosts, destLentghTasks, taskHostMap);
                                }
                                #endregion
                                #region mcas select stream
                                // In multicast mode, each host's multicast operation is told which
                                // remote stream handle receives the data that follows. A host
                                // whose select fails is dropped.
                                if (transportMode == TransportMode.Multicast)
                                {
                                    taskHostMap = new Dictionary<int, int>();
                                    var selectStreamTasks = flatDestinationHosts.Values.Select(host =>
                                    {
                                        var op = hostMcasOp[host.Id];
                                        var hostStream = hostToStreamMap[host.Id];
                                        var task = MulticastSelectStreamAsync(op, hostStream.StreamHandle, cancelToken);
                                        taskHostMap.Add(task.Id, host.Id);
                                        return task;
                                    }).ToArray();
                                    try
                                    {
                                        await Task.WhenAll(selectStreamTasks);
                                    }
                                    catch (OperationCanceledException)
                                    {
                                        throw;
                                    }
                                    catch
                                    {
                                        ProcessFailed(allHosts, selectStreamTasks, taskHostMap, HostDeployState.Failed);
                                        ProcessFailedForFile(flatDestinationHosts, selectStreamTasks, taskHostMap);
                                    }
                                }
                                #endregion
                                /*
                                 * Stat transport operation
                                 */
                                long currentFileTotalSize = 0;
                                // currentFileTotalSize counts the bytes of this file read so far
                                // and drives the per-file progress.
                                byte[] read_buffer = new byte[read_block_int];
                                #region file content read
                                var current_read = await sourceStream.ReadAsync(read_buffer, 0, read_block_int);
                                #endregion
                                // Each pass sends the current read while the next one is read. The
                                // next ReadAsync into read_buffer starts only after
                                // GetBuffersAsync has copied the data into new block arrays, so
                                // the refill cannot change bytes still being sent.
                                while (current_read > 0)
                                {
                                    cancelToken.ThrowIfCancellationRequested();
                                    if (flatDestinationHosts.Count == 0) break;
                                    #region counter update
                                    bandWidthCounter.UpdateRead(current_read);
                                    currentFileTotalSize += current_read;
                                    #endregion
                                    var buffers = await GetBuffersAsync(read_buffer, current_read, _mcas_block_size);
                                    var nextReadTask = sourceStream.ReadAsync(read_buffer, 0, read_block_int);
                                    // Unicast writes every block to every recipient's stream at
                                    // once. The unicast block size of 2097152 bytes is never
                                    // smaller than the read buffer, so each read forms exactly one
                                    // block.
                                    if (transportMode == TransportMode.Unicast)
                                    {
                                        #region write passthrough
                                        taskHostMap = new Dictionary<int, int>();
                                        var writeTasks = flatDestinationHosts.Values.SelectMany(host =>
                                        {
                                            var hostStream = hostToStreamMap[host.Id];
                                            return buffers.Select(blockBuffer =>
                                            {
                                                var task = hostStream.WriteAsync(blockBuffer, 0, blockBuffer.Length, cancelToken);
                                                taskHostMap.Add(task.Id, host.Id);
                                                return task;
                                            }).ToArray();
                                        }).ToArray();
                                        try
                                        {
                                            await Task.WhenAll(writeTasks);
                                        }
                                        catch (OperationCanceledException)
                                        {
                                            throw;
                                        }
                                        catch
                                        {
                                            ProcessFailed(allHosts, writeTasks, taskHostMap, HostDeployState.Failed);
                                            ProcessFailedForFile(flatDestinationHosts, writeTasks, taskHostMap);
                                        }
                                        bandWidthCounter.UpdateWritten(current_read);
                                        #endregion
                                    }
                                    else
                                    {
                                        #region mcas tx
                                        // For each multicast block, every host is first told to
                                        // expect blockBuffer.Length bytes, with a timeOut argument
                                        // of 10000, and must acknowledge before the datagram goes
                                        // out.
                                        foreach (var blockBuffer in buffers)
                                        {
                                            taskHostMap = new Dictionary<int, int>();
                                            var multicastWriteTasks = flatDestinationHosts.Values.Select(host =>
                                            {
                                                var op = hostMcasOp[host.Id];
                                                var task = MulticastWriteAsync(op, blockBuffer.Length, 10000, cancelToken);
                                                taskHostMap.Add(task.Id, host.Id);
                                                return task;
                                            }).ToArray();
                                            try
                                            {
                                                await Task.WhenAll(multicastWriteTasks);
                                            }
                                            catch (OperationCanceledException)
                                            {
                                                throw;
                                            }
                                            catch
                                            {
                                                ProcessFailed(allHosts, multicastWriteTasks, taskHostMap, HostDeployState.Failed);
                                                ProcessFailedForFile(flatDestinationHosts, multicastWriteTasks, taskHostMap);
                                            }
                                            #region server send to each host
                                            taskHostMap = new Dictionary<int, int>();
                                            // Receive waits start before the datagram is sent, so
                                            // each host's acknowledgement of this block is awaited
                                            // from the moment the data can arrive. The single Send
                                            // over the group socket reaches all hosts together,
                                            // and hosts that do not confirm are dropped.
                                            var receiveTasks = flatDestinationHosts.Values.Select(host =>
                                            {
                                                var op = hostMcasOp[host.Id];
                                                var task = MulticastWaitReceiveAsync(op, cancelToken);
                                                taskHostMap.Add(task.Id, host.Id);
                                                return task;
                                            }).ToArray();
                                            await Task.Run(() =>
                                            {
                                                return msock.Send(blockBuffer, blockBuffer.Length, SocketFlags.None);
                                            });
                                            try
                                            {
                                                await Task.WhenAll(receiveTasks);
                                            }
                                            catch (OperationCanceledException)
                                            {
                                                throw;
                                            }
                                            catch
                                            {
                                                ProcessFailed(allHosts, receiveTasks, taskHostMap, HostDeployState.Failed);
                                                ProcessFailedForFile(flatDestinationHosts, receiveTasks, taskHostMap);
                                            }
                                            #endregion
                                            bandWidthCounter.UpdateWritten(blockBuffer.Length);
                                        }
                                        #endregion
                                    }
                                    // The next read is awaited only after all hosts have taken the
                                    // current data. A result of 0 marks the end of the file and
                                    // ends the loop.
                                    current_read = await nextReadTask;
                                    #region counter update
                                    bandWidthCounter.UpdateRead(current_read);
                                    // Per-file progress is a whole percentage: 1048576 of 4194304
                                    // bytes gives 25, and an empty file shows 100.
                                    ViewModel.CurrentFileProgress = currentFileSize > 0 ? currentFileTotalSize * 100 / currentFileSize : 100;
                                    ViewModel.CurrentFileTotalSize = currentFileTotalSize;
                                    #endregion
                                }
                            }
                            finally
                            {
                                // Destination streams are closed in parallel on the thread pool,
                                // and the call blocks until all of them are done. A host whose
                                // close fails is marked Failed and dropped, and the source stream
                                // is closed last.
                                taskHostMap = new Dictionary<int, int>();
                                var closeTasks = hostToStreamMap.Values.Select(stream =>
                                {
                                    var hostId = streamToHostMap[stream];
                                    var task = Task.Run(() =>
                                    {
                                        stream.Close();
                                    });
                                    taskHostMap.Add(task.Id, hostId);
                                    return task;
                                }).ToArray();
                                try
                                {
                                    Task.WaitAll(closeTasks);
                                }
                                catch
                                {
                                    ProcessFailed(allHosts, closeTasks, taskHostMap, HostDeployState.Failed);
                                    ProcessFailedForFile(flatDestinationHosts, closeTasks, taskHostMap);
                                }
                                sourceStream.Close();
                            }
                            /*
                             * Finalize file deployment, transmit FileInfo update.
                             */
                            #region sending info
                            taskHostMap = new Dictionary<int, int>();
                            // After the content is written, each recipient gets the source's
                            // attributes and times applied remotely through its dispatcher, but
                            // only for the differences recorded for this file. A newly created
                            // file always gets both.
                            var infoTasks = flatDestinationHosts.Values.Select(host =>
                            {
                                var task = Task.Run(() =>
                                {
                                    var hostInfoLevel = hostDiffMap[host.Id][file.Id];
                                    var dispatcher = CurrentService.ProxyDispatcherGet(host.DispatcherId.GetValueOrDefault());
                                    // opening a read-only destination for writing clears its read-only attribute: it is set again here
                                    if (hostInfoLevel.HasFlag(FileInfoLevel.Create) || hostInfoLevel.HasFlag(FileInfoLevel.Attributes) || file.Attributes.HasFlag(FileAttributes.ReadOnly))
                                    {
                                        cyFile.SetFileAttributes(DESTINATION_FILE_PATH, file.Attributes, dispatcher);
                                    }
                                    if (hostInfoLevel.HasFlag(FileInfoLevel.Create) ||
                                        hostInfoLevel.HasFlag(FileInfoLevel.CreationTime) ||
                                        hostInfoLevel.HasFlag(FileInfoLevel.LastAccessTime) ||
                                        hostInfoLevel.HasFlag(FileInfoLevel.LastWriteTime) ||
                                        hostInfoLevel.HasFlag(FileInfoLevel.DirectoryHash) ||
                                        hostInfoLevel.HasFlag(FileInfoLevel.Content))
                                    {
                                        cyFile.SetFileTime(DESTINATION_FILE_PATH, file.CreationTime, file.LastAccessTime, file.LastWriteTime, dispatcher);
                                    }
                                });
                                taskHostMap.Add(task.Id, host.Id);
                                return task;
                            }).ToArray();
                            try
                            {
                                await Task.WhenAll(infoTasks);
                            }
                            catch
                            {
                                ProcessFailed(allHosts, infoTasks, taskHostMap, HostDeployState.Failed);
                                ProcessFailedForFile(flatDestinationHosts, infoTasks, taskHostMap);
                            }
                            #endregion
                        }
                        #region cleanup file
                        #region remove from source
                        // Each file, whether sent or skipped, is removed from the source structure
                        // and from every host structure that still holds it.
                        sourceStructure.Remove(file);
                        await Task.Run(() =>
                        {
                            foreach (var structure in hostStructureMap.Values)
                            {
                                if (structure.IsEntryPresent(file.Id))
                                    structure.Remove(file);
                            }
                        });
                        #endregion
                        #endregion
                        #region counter update
                        fileNumber++;
                        totalSizeReported += currentFileSize;
                        ViewModel.CurrentFileNumber = fileNumber;
                        ViewModel.CurrentTotalSize = totalSizeReported;
                        // TotalProgress counts skipped files too, since every file's size is
                        // added. For example, 300 of 1200 bytes gives 25, and an empty source
                        // shows 100.
                        ViewModel.TotalProgress = totalSize > 0 ? totalSizeReported * 100 / totalSize : 100;
                        #endregion
                    }
                }
                catch (System.IO.DirectoryNotFoundException ex)
                {
                    // A missing directory shows a localised message followed by the exception
                    // text. A cancellation from Stop ends the run without a message, and any other
                    // error is shown through ShowErrorMessageAsync. In each case the finally block
                    // still restores the state.
                    var message = LocalizationService.Loc("DIRECTORY_NOT_FOUND");
                    await MessageService.ShowErrorMessageAsync(message + " " + ex.Message);
                }
                catch (OperationCanceledException)
                {

                }
                catch (Exception ex)
                {
                    await ShowErrorMessageAsync(ex);
                }
            }
            finally
            {
                // Cleared first, so Stop no longer cancels and OnCanStartCommand no longer treats
                // the run as active.
                CancelTokenSource = null;

                #region finish work
                // Hosts still Active become Inactive, while Failed and Ommited states stay visible
                // until the reset below clears them.
                var activeHosts = Items.Where(x => x.DeployState == HostDeployState.Active);
                SetHostState(activeHosts, HostDeployState.Inactive);
                #region release objects
                Task[] releaseTasks;
                // The socket is shut down and closed only if multicast was set up; errors are
                // traced and do not stop the cleanup. Operations not yet released are then
                // released together, and any failure while waiting for them is ignored.
                if (msock != null)
                {
                    try
                    {
                        msock.Shutdown(SocketShutdown.Both);
                        msock.Close();
                    }
                    catch (Exception ex)
                    {
                        TraceException(ex);
                    }
                }
                releaseTasks = hostMcasOp.Values.Where(x => !x.IsReleased).Select(x => x.ReleaseAsync()).ToArray();
                try
                {
                    Task.WaitAll(releaseTasks);
                }
                catch
                {
                }
                #endregion
                #region counter cleanup
                ViewModel.TimeCounter = null;
                ViewModel.BandwidthCounter = null;
                counters.ForEach(x => x.Stop());
                #endregion
                #region clean up view
                ViewModel.IsDeploying = false;
                ViewModel.CurrentActivity = DeploymentState.None;
                ViewModel.CurrentFileName = null;
                ViewModel.CurrentFileNumber = 0;
                ViewModel.CurrentFileProgress = 0;
                ViewModel.CurrentFileSize = 0;
                ViewModel.CurrentFileTotalSize = 0;
                ViewModel.CurrentTotalSize = 0;
                ViewModel.SourceStructure = null;
                // The run waits here for the user to press Stop, now labelled RESET, after a
                // normal end, an error, or a cancellation during deployment. A cancellation during
                // the confirmation pause skips this wait. While resetHandle is set, Start stays
                // disabled.
                if (!waitCanceled)
                {
                    ViewModel.StopCommandHeader = Loc("RESET");
                    resetHandle = new ManualResetEventSlim(false);
                    ViewModel.ResetCommands();
                    await Task.Run(() => resetHandle.Wait());
                    resetHandle = null;
                }
                // Reset returns every host to Inactive with no failure state or difference, then
                // re-checks the original participants by Id. Hosts for which TryGet returns null
                // are skipped.
                Items.ToList().ForEach(host =>
                {
                    host.DeployState = HostDeployState.Inactive;
                    host.FailState = HostDeployFailState.None;
                    host.Difference = null;
                });
                participantsIds.ForEach(x =>
                {
                    var host = TryGet(x);
                    if (host != null) host.IsChecked = true;
                });
                ViewModel.StartCommandHeader = Loc("COMPARE");
                ViewModel.StopCommandHeader = Loc("CANCEL");
                ViewModel.IsActive = false;
                ViewModel.ResetCommands();
                #endregion

                #endregion
            }
        }
        /// <summary>
        /// Stop is enabled while a run is active and not yet cancelled, or while a finished run
        /// waits for Reset.
        /// </summary>
        private bool OnCanStopCommand(object param)
        {
            return
                (CancelTokenSource != null && !CancelTokenSource.IsCancellationRequested) ||
                resetHandle != null;
        }
        /// <summary>
        /// The first press cancels the running or paused run and returns before ResetCommands. Once
        /// no uncancelled run exists, a press releases the pending reset wait and refreshes command
        /// states.
        /// </summary>
        private void OnStopCommand(object param)
        {
            var source = CancelTokenSource;
            if (source != null && !source.IsCancellationRequested)
            {
                source.Cancel();
                return;
            }
            if (resetHandle != null && !resetHandle.IsSet) { resetHandle.Set(); }
            ViewModel.ResetCommands();
        }
        private void SetHostState(IEnumerable<HostDeploymentViewModel> participants, HostDeployState state)
        {
            foreach (var host in participants)
            {
                host.DeployState = state;
            }
        }
        /// <summary>
        /// Marks the module's host for each faulted task with the given state and removes it from
        /// participants. Cancelled tasks are not counted as failures. Several faulted tasks may map
        /// to the same host, as with the unicast writes; Dictionary.Remove then simply returns
        /// false for the repeats.
        /// </summary>
        private void ProcessFailed(
            Dictionary<int, HostDeploymentViewModel> participants,
            IEnumerable<Task> tasks,
            Dictionary<int, int> map,
            HostDeployState state = HostDeployState.Failed)
        {
            var faulted = tasks.Where(x => x.IsFaulted)
                .ToList();
            faulted.ForEach(failedTask =>
                {
                    var hostId = map[failedTask.Id];
                    TryGet(hostId).DeployState = state;
                    participants.Remove(hostId);
                });
        }
        /// <summary>
        /// Removes the hosts of faulted tasks from the current file's recipients only, without
        /// changing their state. Callers pair it with ProcessFailed, so a failed host leaves both
        /// the run and the file.
        /// </summary>
        private void ProcessFailedForFile(
            Dictionary<int, HostDeploymentViewModel> participants,
            IEnumerable<Task> tasks,
            Dictionary<int, int> map)
        {
            var faulted = tasks.Where(x => x.Status == TaskStatus.Faulted);
            foreach (var failedTask in faulted)
            {
                var hostId = map[failedTask.Id];
                participants.Remove(hostId);
            }
        }
        /// <summary>
        /// Once hosts are enumerated, the view model starts forwarding property changes and the app
        /// list is loaded. As an async void override, any failure here is only traced.
        /// </summary>
        protected override async void OnEnumerationCompleted()
        {
            try
            {
                ViewModel.AttachINotifyPropertyChange();
                var apps = await CurrentService.AppGetWithoutExeAsync();
                ViewModel.Apps = apps;
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }
        /// <summary>
        /// Clearing the enumeration also clears the app list, after the base handling.
        /// </summary>
        protected override void OnEnumerationClear()
        {
            base.OnEnumerationClear();
            ViewModel.Apps = null;
        }
        private const FileOptions FileFlagNoBuffering = (FileOptions)0x20000000;
        private const int BUFFER_MANAGER_POOL_SIZE = 10485760;
        /// <summary>
        /// 1048576 bytes, also used as the key of the 1 Megabyte hash-size option.
        /// </summary>
        private const int BUFFER_MANAGER_MAX_SIZE = 1048576;
        /// <summary>
        /// Starts a structure operation on the host's dispatcher with the serialised source, waits
        /// for its first update and reads a cyDiffList from the first element of its data.
        /// FromDiffList turns that list into the structure of entries the host needs. The operation
        /// is returned unreleased because Step 5 sends CreateStructure on it.
        /// </summary>
        private async Task<Tuple<ISyncOperation, cyStructure, cyDiffList<int, FileInfoLevel>>> StructureOperationAsync(int dispatcherId, cyStructure source, byte[] data, CancellationToken token)
        {
            var dispatcher = CurrentService.ProxyDispatcherGet(dispatcherId);
            var op = dispatcher.CreateSyncOperation(CommandType.DeviceOperation, -1, FileOperations.Structure, data);
            await op.StartAsync(token);
            await op.WaitUpdateAsync(token);
            var diff = ((object[])op.Data)[0] as cyDiffList<int, FileInfoLevel>;
            var update_structure = source.FromDiffList(diff);
            return new Tuple<ISyncOperation, cyStructure, cyDiffList<int, FileInfoLevel>>(op, update_structure, diff);
        }
        /// <summary>
        /// Opens the remote file for exclusive read-write access, creating it if needed. If opening
        /// fails with native error code 5 and the file exists and is read-only, the read-only
        /// attribute is cleared remotely and the open is retried once. Any other Win32 failure, or
        /// a failure of the retry, propagates to the caller, where the host is dropped.
        /// </summary>
        private async Task<cyRemoteFileStream> OpenStreamWithRetryAsync(int dispatcherId, string destinationFile, int bufferSize, FileOptions options, CancellationToken token)
        {
            var dispatcher = CurrentService.ProxyDispatcherGet(dispatcherId);
            var openFailed = false;
            Win32Exception open_ex = null;
            try
            {
                return new cyRemoteFileStream(
                    await cyFile.OpenAsync(
                    destinationFile,
                    FileMode.OpenOrCreate,
                    FileAccess.ReadWrite,
                    FileShare.None,
                    bufferSize,
                    options,
                    dispatcher,
                    token
                    ),
                    FileAccess.ReadWrite,
                    options,
                    dispatcher);
            }
            catch (Win32Exception ex)
            {
                openFailed = true;
                open_ex = ex;
            }
            if (openFailed)
            {
                if (open_ex.NativeErrorCode == 5)
                {
                    var fileInfo = await Task.Run(() =>
                                            {
                                                return new cyRemoteFileInfo(destinationFile, dispatcher, true);
                                            }, token);
                    if (fileInfo.Exists && fileInfo.IsReadOnly)
                    {
                        fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                        await Task.Run(() => fileInfo.SetAtributes(), token);
                        return new cyRemoteFileStream(
                            await cyFile.OpenAsync(
                                destinationFile,
                                FileMode.OpenOrCreate,
                                FileAccess.ReadWrite,
                                FileShare.None,
                                bufferSize,
                                options,
                                dispatcher,
                                token
                            ),
                                FileAccess.ReadWrite,
                                options,
                                dispatcher
                            );
                    }
                    throw open_ex;
                }
                throw open_ex;
            }
            throw new ArgumentException();
        }
        /// <summary>
        /// Each multicast helper sends one update on the host's operation and waits for one update
        /// in reply. Select passes the remote stream handle, and Write passes the byte count and
        /// the timeout.
        /// </summary>
        private async Task MulticastSelectStreamAsync(ISyncOperation op, int handle, CancellationToken token)
        {
            await op.SendUpdateAsync(MulticastOperations.Select, handle);
            await op.WaitUpdateAsync(token);
        }
        private async Task MulticastWriteAsync(ISyncOperation op, int amount, int timeOut, CancellationToken token)
        {
            await op.SendUpdateAsync(MulticastOperations.Write, amount, timeOut);
            await op.WaitUpdateAsync(token);
        }
        /// <summary>
        /// Only waits for the host's next update; the caller starts it before sending the datagram.
        /// </summary>
        private async Task MulticastWaitReceiveAsync(ISyncOperation op, CancellationToken token)
        {
            await op.WaitUpdateAsync(token);
        }
        /// <summary>
        /// Sends CreateStructure with the mirror flag and waits for one update. The operation is
        /// released whatever the outcome, and errors from Release are swallowed so they do not
        /// replace the result of the create step.
        /// </summary>
        private async Task StructureCreateAsync(ISyncOperation operation, CancellationToken token, bool mirrorDestination)
        {
            try
            {
                await operation.SendUpdateAsync(FileOperations.CreateStructure, mirrorDestination);
                await operation.WaitUpdateAsync(token);
            }
            catch
            {
                throw;
            }
            finally
            {
                try
                {
                    operation.Release();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Splits the first current_read bytes of read_buffer into copies of at most
        /// _write_block_size bytes. For 150000 bytes and blocks of 65500, ceil(150000 / 65500)
        /// gives 3 blocks starting at 0, 65500 and 131000, the last shortened to 150000 - 131000 =
        /// 19000 bytes. The copies are independent of read_buffer, so it can be refilled while they
        /// are sent.
        /// </summary>
        private Task<List<byte[]>> GetBuffersAsync(byte[] read_buffer, int current_read, int _write_block_size)
        {
            var write_block_max = _write_block_size;
            var totalBlockPerFile = (int)Math.Ceiling(current_read / (double)write_block_max);
            var buffers = Enumerable.Range(0, totalBlockPerFile)
                .Select(block_offset =>
                {
                    var start = block_offset * write_block_max;
                    var block_size = write_block_max;
                    var end = start + write_block_max;
                    if (start > current_read)
                    {
                        return null;
                    }
                    if (end > current_read)
                    {
                        block_size = Math.Abs(start - current_read);
                    }
                    var blockBuffer = new byte[block_size];
                    Buffer.BlockCopy(read_buffer, start, blockBuffer, 0, block_size);
                    return blockBuffer;
                })
                .Where(buffer => buffer != null)
                .ToList();
            return Task.FromResult(buffers);
        }
        /// <summary>
        /// Throws on blank text before contacting the host. Otherwise it runs a RegistryImport
        /// system operation on the host's dispatcher and waits for it to complete, so a host fails
        /// this step only when that operation fails.
        /// </summary>
        private async Task ImportRegistryAsync(int dispatcherId, string registryString, CancellationToken ct = default)
        {
            if (string.IsNullOrWhiteSpace(registryString))
                throw new ArgumentNullException("registryString");
            var dispatcher = CurrentService.ProxyDispatcherGet(dispatcherId);
            var operation = dispatcher.CreateSyncOperation(CommandType.SystemOperation, SystemManagement.RegistryImport, registryString);
            await operation.StartAsync(ct);
            await operation.WaitCompleteAsync(ct);
        }
        /// <summary>
        /// True when the value holds two '%' characters. For %ROOT%\Game the first is at 0 and the
        /// second at 5, giving true; a single '%' or none gives false. A null value throws
        /// NullReferenceException from IndexOf.
        /// </summary>
        public bool HasVariable(string value)
        {
            int start = value.IndexOf('%');
            int end = value.IndexOf('%', start + 1);
            if ((start != -1) & (end != -1))
                return true;
            return false;
        }
        /// <summary>
        /// Returns the text from the first '%' through the next one, delimiters included. For
        /// %ROOT%\Game, start 0 and end 5 give Substring(0, 6), which is %ROOT%. Without a pair it
        /// returns an empty string.
        /// </summary>
        public string GetVariableName(string value)
        {
            int start = value.IndexOf('%');
            int end = value.IndexOf('%', start + 1);
            if ((start != -1) & (end != -1))
            {
                return value.Substring(start, (end - start) + 1);
            }
            return string.Empty;
        }
        /// <summary>
        /// Throws ArgumentNullException on null or blank input, and returns the input unchanged
        /// when there are no variables or no %...% pair. Otherwise it replaces %Name% with Value
        /// case-insensitively, highest UseOrder first, so a value may contain names replaced later.
        /// With ROOT (UseOrder 2, value %BASE%\apps) and BASE (UseOrder 1, value D:), %root%\Game
        /// becomes %BASE%\apps\Game and then D:\apps\Game. Unmatched names stay for environment
        /// expansion.
        /// </summary>
        public string GetVariableString(string variableString, IEnumerable<Variable> variablesList)
        {
            if (string.IsNullOrWhiteSpace(variableString))
                throw new ArgumentNullException("variableString");
            if (variablesList == null || variablesList.Count() == 0)
                return variableString;
            if (!HasVariable(variableString))
                return variableString;
            foreach (var item in variablesList.OrderByDescending(x => x.UseOrder))
            {
                var finder = string.Format("%{0}%", item.Name);
                variableString = variableString.Replace(finder, item.Value, StringComparison.InvariantCultureIgnoreCase);
            }
            return variableString;
        }
    }
}
