/*
 * Edits one App entity and its executables in a tree-shaped editor, then writes the result back
 * through the current service. Initalize turns the App and the lists of enterprises, deployments,
 * personal files, licenses and tasks into proxies keyed by Id. Every executable that references
 * the same row therefore points at one shared proxy, and each tree branch is wired to shared menu
 * lists and commands. The command handlers add, duplicate, reorder, assign and remove items in
 * that tree, and record shared items that are deleted outright in RemovedSharedItems.
 * OnAcceptCommand converts the proxies back to entities, sends removals, updates and additions to
 * the service, saves the App, and then either copies generated Ids back into the proxies or ends
 * the edit.
 */
using CoreLib;
using IntegrationLib;
using Manager.Services;
using Manager.Views;
using Microsoft.VisualStudio.Threading;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace Manager.ViewModels
{    
    using App = Welvinex.DAL.Entities.App;
    using Welvinex.DAL.Entities;
    using License = Welvinex.DAL.Entities.License;

    /// <summary>
    /// Exported to MEF and built through the importing constructor. OnImportsSatisfied fills the
    /// menu lists once the imported services are set. Initalize must run before any command,
    /// because it creates the proxy collections that the commands read and change.
    /// </summary>
    [Export]
    public class AppEditViewModel : ItemsListViewModelBase<AppEditView>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public AppEditViewModel(AppEditView view)
            : base(view)
        {
            IsTrackingModifications = true;
            IsSelectingContained = false;
        }

        #region Imports
        [Import]
        public IHostViewModelLocator HostLocator { get; set; }

        [Import]
        public ServicesManagerService ServiceManager { get; set; }

        [Import]
        public ManagerMessageService MessageService { get; set; }

        [Import]
        public LocalizationService LocalizationService { get; set; }

        /// <summary>
        /// Lazily resolved license manager plugins. The same enumerable is handed to every
        /// LicenseProxy and every license branch, and OnAddCommand makes its first entry the
        /// manager of a new license.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        IEnumerable<Lazy<ILicenseManagerPlugin, IPluginMetadata>> LicenseManagers { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// These collections stay null until Initalize creates them. The personal file, deployment
        /// and license collections are each a single instance, set as the AssigmentList of the
        /// matching branch under every executable. Task bases are shared the same way as each
        /// executable's Tasks.Items, so a change here shows under all executables at once.
        /// </summary>
        public ObservableCollection<PersonalFileProxy> PersonalFileProxies { get { return personalFileProxyList; } }
        public ObservableCollection<DeploymentProxy> DeploymentProxies { get { return deploymentProxyList; } }
        public ObservableCollection<LicenseProxy> LicenseProxies { get { return licenseProxyList; } }
        public ObservableCollection<AppExeEditTreeItemViewModel> ExeProxies { get { return exeProxyList; } }
        public ObservableCollection<AppEnterpriseProxy> AppEnterpriseProxies { get { return appEnterpriseProxyList; } }
        public ObservableCollection<TaskBaseEditViewModelProxy> TaskBaseProxies { get { return taskBaseProxyList; } }
        /// <summary>
        /// Holds shared proxies deleted through ProxyRemoveCommand. OnAcceptCommand sends their
        /// removal to the service and then clears the list.
        /// </summary>
        public List<object> RemovedSharedItems { get { return removedSharedItems; } }

        /// <summary>
        /// Kept apart from the app view model so OnSetDefaultExecutableCommand can change it.
        /// OnAcceptCommand writes it to the entity, with null becoming 0.
        /// </summary>
        private int? DefaultExecutableId { get; set; }

        /// <summary>
        /// Outcome read by the caller after the BeginEdit task completes: true only when
        /// EndEdit(true) ran from an accept without apply.
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// Set only by an accept without apply, right before EndEdit(true), so the caller of
        /// BeginEdit can pick up the saved entity.
        /// </summary>
        public Welvinex.DAL.Entities.App EditedEntity { get; private set; }

        /// <summary>
        /// Set by an accept with apply, where the editor stays open and the entity just saved is
        /// kept here instead.
        /// </summary>
        public Welvinex.DAL.Entities.App LastAcceptedEntity { get; private set; }

        public bool IsEditing { get; set; }

        private ObservableCollection<AppExeEditTreeItemViewModel> exeProxyList;
        private ObservableCollection<DeploymentProxy> deploymentProxyList;
        private ObservableCollection<PersonalFileProxy> personalFileProxyList;
        private ObservableCollection<LicenseProxy> licenseProxyList;
        private ObservableCollection<AppEnterpriseProxy> appEnterpriseProxyList;
        private ObservableCollection<TaskBaseEditViewModelProxy> taskBaseProxyList;

        #endregion

        #region Commands
        /// <summary>
        /// Created lazily on first read and then reused, so every branch wired to this command
        /// holds the same instance that OnResetCommands refreshes.
        /// </summary>
        private SimpleCommand<object, object> ProxyAssignCommand
        {
            get { return proxyAssignCommand ?? (proxyAssignCommand = new SimpleCommand<object, object>(OnCanProxyAssignCommand, OnProxyAssignCommand)); }
        }
        private SimpleCommand<object, object> proxyAssignCommand;

        private SimpleCommand<object, object> ProxyRemoveCommand
        {
            get { return proxyRemoveCommand ?? (proxyRemoveCommand = new SimpleCommand<object, object>(OnCanProxyRemoveCommand, OnProxyRemoveCommand)); }
        }
        private SimpleCommand<object, object> proxyRemoveCommand;

        /// <summary>
        /// Used only by the executable context menu built in OnImportsSatisfied; enabled when an
        /// executable node is selected.
        /// </summary>
        private SimpleCommand<object, object> SetDefaultExecutableCommand
        {
            get { return setDefaultExecutableCommand ?? (setDefaultExecutableCommand = new SimpleCommand<object, object>(OnCanSetDefaultExecutableCommand, OnSetDefaultExecutableCommand)); }
        }
        private SimpleCommand<object, object> setDefaultExecutableCommand;

        private SimpleCommand<object, object> DuplicateExecutableCommand
        {
            get { return duplicateExecutableCommand ?? (duplicateExecutableCommand = new SimpleCommand<object, object>(OnCanDuplicateExecutableCommand, OnDuplicateExecutableCommand)); }
        }
        private SimpleCommand<object, object> duplicateExecutableCommand;

        #endregion

        /// <summary>
        /// Links BeginEdit and EndEdit: BeginEdit resets it and hands out its wait task, and
        /// EndEdit sets it so that task completes.
        /// </summary>
        AsyncManualResetEvent waitHandle = new AsyncManualResetEvent();

        #region Public Methods
        /// <summary>
        /// Starts an edit session and returns a task that finishes when EndEdit is called, whether
        /// from cancel or from an accept without apply.
        /// </summary>
        public Task BeginEdit()
        {
            try
            {
                Result = false;
                EditedEntity = null;
                IsEditing = true;

                // The reset must come before the wait, or a Set left over from the previous
                // session would complete the new task at once.
                waitHandle.Reset();
                return waitHandle.WaitAsync();
            }
            finally
            {
                IsEditing = false;
            }
        }

        /// <summary>
        /// Stores the outcome before setting the handle, so code awaiting BeginEdit already sees
        /// the final Result when it resumes.
        /// </summary>
        public void EndEdit(bool result)
        {
            Result = result;
            waitHandle.Set();
        }
        
        /// <summary>
        /// Context menu lists that tree items receive by reference through their Binders.
        /// OnImportsSatisfied fills them in place, so the same list objects must be kept for the
        /// life of the view model.
        /// </summary>
        List<MenuItemViewModel> appExeListMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> appExeMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> cdImageListMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> cdImageMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> personalFileListMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> personalFileMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> licenseListMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> licenseMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> deploymentListMenuBinders = new List<MenuItemViewModel>();
        List<MenuItemViewModel> deploymentMenuBinders = new List<MenuItemViewModel>();
        /// <summary>
        /// Backing list for RemovedSharedItems; it holds proxies of mixed types, which
        /// OnAcceptCommand splits again by type.
        /// </summary>
        List<object> removedSharedItems = new List<object>();

        /// <summary>
        /// Builds the editor tree for one App. Lookups are done by Id, so each association row
        /// (PersonalFileId, DeploymentId, LicenseId, TaskBaseId) resolves to the one shared proxy
        /// for that row. The passed lists must contain every row the App's executables refer to, or
        /// the dictionary lookups throw.
        /// </summary>
        public AppEditTreeItemViewModel Initalize(Welvinex.DAL.Entities.App source, 
            IEnumerable<Welvinex.DAL.Entities.AppEnterprise> enterpriseEntities,
            IEnumerable<Welvinex.DAL.Entities.Deployment> deploymentEntities,
            IEnumerable<Welvinex.DAL.Entities.PersonalFile> personalFileEntities,
            IEnumerable<Welvinex.DAL.Entities.License> licenseEntities,
            IEnumerable<Welvinex.DAL.Entities.TaskBase> taskBaseEntities)
        {
            var exeViewModelDictionary = new Dictionary<int, AppExeEditTreeItemViewModel>();
            var personalFileProxiesDictionary = new Dictionary<int, PersonalFileProxy>();
            var deploymentProxiesDictionary = new Dictionary<int, DeploymentProxy>();
            var licenseProxiesDictionary = new Dictionary<int, LicenseProxy>();
            var taskProxiesDictionary = new Dictionary<int, TaskBaseEditViewModelProxy>();

            // The root app node gets no context menu; only its executables list gets the add menu
            // and the add command.
            var viewModel = new AppEditTreeItemViewModel(source)
            {
                Binders = null
            };
            viewModel.AppExes.Binders = appExeListMenuBinders;
            viewModel.AppExes.AddCommand = AddCommand;

            var appExeEntities = source.AppExes.ToList();

            // ToDictionary throws if two entities share an Id, so each passed list must have
            // unique Ids.
            personalFileProxiesDictionary = personalFileEntities.Select(x => new PersonalFileProxy(x)).ToDictionary(x => x.Id, y => y);
            deploymentProxiesDictionary = deploymentEntities.Select(x => new DeploymentProxy(x)).ToDictionary(x => x.Id, y => y);
            // Each license proxy is given the plugin list and this view model as its owner.
            licenseProxiesDictionary = licenseEntities.Select(x => new LicenseProxy(x, LicenseManagers, this)).ToDictionary(x => x.Id, y => y);
            exeViewModelDictionary = appExeEntities.Select(x => new AppExeEditTreeItemViewModel(x) { LocalizationService = LocalizationService}).ToDictionary(x => x.Id, y => y);
            taskProxiesDictionary = taskBaseEntities.Select(x => new TaskBaseEditViewModelProxy(x)).ToDictionary(x => x.Id, y => y);

            var appLinkProxies = source.AppLinks.Select(x => new AppLinkProxy(x)).ToList();

            exeProxyList = new ObservableCollection<AppExeEditTreeItemViewModel>(exeViewModelDictionary.Values);
            deploymentProxyList = new ObservableCollection<DeploymentProxy>(deploymentProxiesDictionary.Values);
            // Sorting goes through the WPF default view, so the bound lists show by Name while the
            // underlying collection keeps insertion order.
            CollectionViewSource.GetDefaultView(deploymentProxyList).SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            personalFileProxyList = new ObservableCollection<PersonalFileProxy>(personalFileProxiesDictionary.Values);
            CollectionViewSource.GetDefaultView(personalFileProxyList).SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            licenseProxyList = new ObservableCollection<LicenseProxy>(licenseProxiesDictionary.Values);
            CollectionViewSource.GetDefaultView(licenseProxyList).SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            taskBaseProxyList = new ObservableCollection<TaskBaseEditViewModelProxy>(taskProxiesDictionary.Values);
            CollectionViewSource.GetDefaultView(taskBaseProxyList).SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            DefaultExecutableId = source.DefaultExecutableId;

            // Executables enter the tree in DisplayOrder order. For example, entities with
            // DisplayOrder 2, 0 and 1 are added as the 0, 1, 2 sequence.
            foreach (var appExeEntity in appExeEntities.OrderBy(x => x.DisplayOrder))
            {
                var appExeViewModel = exeViewModelDictionary[appExeEntity.Id];
                // At most one executable starts marked as default: the one whose Id equals the
                // App's DefaultExecutableId.
                appExeViewModel.IsDefault = appExeEntity.Id == source.DefaultExecutableId;

                viewModel.AppExes.Add(appExeViewModel);
                appExeViewModel.Binders = appExeMenuBinders;

                // Every executable's task branch shares the same TaskBaseProxies collection as its
                // pick list.
                appExeViewModel.Tasks.Items = TaskBaseProxies;

                appExeViewModel.CdImages.Binders = cdImageListMenuBinders;
                appExeViewModel.CdImages.AddCommand = AddCommand;
                // CD image items already inside the executable view model get the CD image item
                // menu, the same one OnAddCommand gives new images.
                appExeViewModel.CdImages.ItemsOfType<AppExeCdImageProxy>().ToList().ForEach(x => x.Binders = cdImageMenuBinders);

                foreach (var maxUseEntity in appExeEntity.MaxUsers)
                {
                    // Single throws unless exactly one max-users proxy exists for the entity's
                    // Mode, so the view model must hold one slot per mode.
                    var execMaxUseProxy = appExeViewModel.MaxUsers.Where(x => x.Mode == maxUseEntity.Mode).Single();
                    execMaxUseProxy.Id = maxUseEntity.Id;
                    // A null limit from the database shows as 0 in the editor.
                    execMaxUseProxy.MaxUsers = maxUseEntity.MaxUsers ?? 0;
                    execMaxUseProxy.AppExeId = maxUseEntity.AppExeId;
                }

                // Each shared-item branch gets the add menu, the shared pick list, and the assign
                // and remove proxy commands, so picking an item in any executable draws from and
                // changes the same list.
                appExeViewModel.PersonalFiles.Binders = personalFileListMenuBinders;
                appExeViewModel.PersonalFiles.AssigmentList = PersonalFileProxies;
                appExeViewModel.PersonalFiles.AddCommand = ProxyAssignCommand;
                appExeViewModel.PersonalFiles.RemoveCommand = ProxyRemoveCommand;

                appExeViewModel.Deployments.Binders = deploymentListMenuBinders;
                appExeViewModel.Deployments.AssigmentList = DeploymentProxies;
                appExeViewModel.Deployments.AddCommand = ProxyAssignCommand;
                appExeViewModel.Deployments.RemoveCommand = ProxyRemoveCommand;

                appExeViewModel.Licenses.Binders = licenseListMenuBinders;
                appExeViewModel.Licenses.LicenseManagers = LicenseManagers;
                appExeViewModel.Licenses.AssigmentList = LicenseProxies;
                appExeViewModel.Licenses.AddCommand = ProxyAssignCommand;
                appExeViewModel.Licenses.RemoveCommand = ProxyRemoveCommand;

                // The default deployment must be one of the passed deployments; an Id missing from
                // the dictionary throws KeyNotFoundException.
                appExeViewModel.DefaultDeployment = appExeEntity.DefaultDeploymentId != null ? deploymentProxiesDictionary[appExeEntity.DefaultDeploymentId.Value] : null;

                appExeEntity.PersonalFiles.ToList().ForEach(x=>
                { 
                    // A new adapter is made for each executable, but all adapters for one row wrap
                    // the same proxy, so editing the file under one executable changes it for all.
                    var adapter = new PersonalFileAdapter(personalFileProxiesDictionary[x.PersonalFileId]) { Binders = personalFileMenuBinders };

                    appExeViewModel.PersonalFiles.Add(adapter);
                });

                appExeEntity.Deployments.ToList().ForEach(x =>
                {
                    var adapter = new DeploymentAdapter(deploymentProxiesDictionary[x.DeploymentId]) { Binders = deploymentMenuBinders };
                    appExeViewModel.Deployments.Add(adapter);
                });

                appExeEntity.Licenses.ToList().ForEach(x =>
                {
                    var adapter = new LicenseAdapter(licenseProxiesDictionary[x.LicenseId]) { Binders = licenseMenuBinders };
                    appExeViewModel.Licenses.Add(adapter);
                });

                //build changeset
                appExeEntity.Tasks.ToList().ForEach(x =>
                {
                    // The task base must be among taskBaseEntities; the per-executable row wraps
                    // it as Proxy.
                    var task = taskProxiesDictionary[x.TaskBaseId];
                    var execTask = new AppExeTaskProxy(x) { Proxy = task };

                    // The activation type picks the task list. A value not among these four cases
                    // is not put in any list and so is not shown.
                    switch (execTask.Activation)
                    {
                        case ExecutableTaskActivationType.PostTermination:
                            appExeViewModel.Tasks.PostTermination.Add(execTask);
                            break;
                        case ExecutableTaskActivationType.PreDeploy:
                            appExeViewModel.Tasks.PreDeploy.Add(execTask);
                            break;
                        case ExecutableTaskActivationType.PreLaunch:
                            appExeViewModel.Tasks.PreLaunch.Add(execTask);
                            break;
                        case ExecutableTaskActivationType.LicenseManagement:
                            appExeViewModel.Tasks.PreLicenseManagment.Add(execTask);
                            break;
                    }
                });

                //clear changesets
                appExeViewModel.Tasks.PostTermination.ResetModifications();
                appExeViewModel.Tasks.PreDeploy.ResetModifications();
                appExeViewModel.Tasks.PostTermination.ResetModifications();
                appExeViewModel.Tasks.PostTermination.ResetModifications();
            }

            // enterprise
            var enterpriseProxiesDictionary = enterpriseEntities.Select(x => new AppEnterpriseProxy(x)).ToDictionary(x => x.Id, y => y);
            // Localized caption for the entry that stands for "no enterprise".
            var noneString = LocalizationService.Loc("NONE");

            // The surrogate is stored under key 0, an Id no enterprise row is expected to have; if
            // one did, Add would throw on the duplicate key.
            var nullSurrogateProxy = new AppEnterpriseProxy(new Welvinex.DAL.Entities.AppEnterprise { Name = noneString }) { IsNullSurrogate = true };
            enterpriseProxiesDictionary.Add(0, nullSurrogateProxy);            

            appEnterpriseProxyList = new ObservableCollection<AppEnterpriseProxy>(enterpriseProxiesDictionary.Values);
            viewModel.Enterprises.Items = appEnterpriseProxyList;
            // Descending on IsNullSurrogate puts the surrogate (true) above all real enterprises
            // (false), and the real ones then sort by Name.
            viewModel.Enterprises.ItemsView.SortDescriptions.Add(new SortDescription("IsNullSurrogate", ListSortDirection.Descending));
            viewModel.Enterprises.ItemsView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            // Makes the loaded list, including the surrogate, the baseline for the GetAdded,
            // GetRemoved and GetModifiedItems calls in OnAcceptCommand.
            viewModel.Enterprises.ResetModifications();

            // A null PublisherId or DeveloperId becomes 0 and so selects the surrogate; for
            // example, a null PublisherId shows the localized NONE entry.
            viewModel.Enterprises.Publisher = enterpriseProxiesDictionary[source.PublisherId ?? 0];
            viewModel.Enterprises.Developer = enterpriseProxiesDictionary[source.DeveloperId ?? 0];
            viewModel.AppLinks.InitFrom(appLinkProxies);

            return viewModel;
        }
        #endregion

        #region Command Implementation

        #region Overrides
        /// <summary>
        /// Set-default is offered only on a deployment adapter; for executables the separate
        /// SetDefaultExecutableCommand is used.
        /// </summary>
        protected override bool OnCanSetDefaultCommand(object param)
        {
            return SelectedItem is DeploymentAdapter;
        }

        protected override void OnSetDefaultCommand(object param)
        {
            var deployment = SelectedItem as DeploymentAdapter;
            if (deployment != null)
            {
                var deploymentProxy = deployment.Item as DeploymentProxy;

                if (deploymentProxy != null)
                {
                    // A deployment adapter sits in an executable's deployment list, whose parent
                    // is the executable view model, so two Parent steps reach the owning
                    // executable.
                    var appExe = (deployment.Parent as AppExeDeploymentEditListTreeViewItem).Parent as AppExeEditTreeItemViewModel;

                    // Both the Id and the proxy are set; OnAcceptCommand resolves the default
                    // deployment entity from the proxy.
                    appExe.DefaultDeploymentId = deploymentProxy.Id;
                    appExe.DefaultDeployment = deploymentProxy;
                }
            }
        }
        #endregion

        protected bool OnCanSetDefaultExecutableCommand(object param)
        {
            return SelectedItem is AppExeEditTreeItemViewModel;
        }

        /// <summary>
        /// Moves the default-executable mark to the selected executable and records its Id for
        /// OnAcceptCommand.
        /// </summary>
        protected void OnSetDefaultExecutableCommand(object param)
        {
            var exec = SelectedItem as AppExeEditTreeItemViewModel;
            if (exec != null)
            {
                // All flags are cleared first so exactly one executable shows as default
                // afterwards.
                ExeProxies.ToList().ForEach(x => x.IsDefault = false);

                DefaultExecutableId = exec.Id;
                exec.IsDefault = true;                
            }
        }

        protected bool OnCanDuplicateExecutableCommand(object param)
        {
            return SelectedItem is AppExeEditTreeItemViewModel;
        }

        /// <summary>
        /// Adds a copy of the selected executable next to it, selected and expanded, and wired like
        /// a loaded one.
        /// </summary>
        protected void OnDuplicateExecutableCommand(object param)
        {
            var exec = SelectedItem as AppExeEditTreeItemViewModel;
            if (exec != null)
            {
                var newExec = (AppExeEditTreeItemViewModel)exec.Clone();
                // The copy's caption is the source caption followed by the localized DUPLICATE
                // text in parentheses.
                newExec.Caption = $"{exec.Caption} ({LocalizationService.Loc("DUPLICATE")})";

               var parent = exec.Parent as TreeItemViewModelObservableItemList;
                var newItem = default(TreeItemViewModelObservableItemList);

                newExec.LocalizationService = LocalizationService;

                // Gives the copy the same menus, shared pick lists and commands that Initalize
                // gives a loaded executable, so assign and remove behave the same on it.
                newExec.PersonalFiles.Binders = personalFileListMenuBinders;
                newExec.PersonalFiles.AssigmentList = personalFileProxyList;
                newExec.PersonalFiles.AddCommand = ProxyAssignCommand;
                newExec.PersonalFiles.RemoveCommand = ProxyRemoveCommand;

                newExec.Deployments.Binders = deploymentListMenuBinders;
                newExec.Deployments.AssigmentList = deploymentProxyList;
                newExec.Deployments.AddCommand = ProxyAssignCommand;
                newExec.Deployments.RemoveCommand = ProxyRemoveCommand;

                newExec.Licenses.Binders = licenseListMenuBinders;
                newExec.Licenses.AssigmentList = licenseProxyList;
                newExec.Licenses.AddCommand = ProxyAssignCommand;
                newExec.Licenses.RemoveCommand = ProxyRemoveCommand;

                newExec.CdImages.Binders = cdImageListMenuBinders;
                newExec.CdImages.AddCommand = AddCommand;

                newExec.Tasks.Items = TaskBaseProxies;

                // Added to ExeProxies before renumbering, so the copy takes the last index.
                ExeProxies.Add(newExec);

                // DisplayOrder is rebuilt from the ExeProxies position. For example, with three
                // executables the copy gets DisplayOrder 3 and the others keep 0, 1 and 2.
                foreach (var exe in ExeProxies)
                {
                    if (exe is IDisplayOrder orderExe)
                        orderExe.DisplayOrder = ExeProxies.IndexOf(exe);
                }

                newItem = newExec;
                newItem.Binders = appExeMenuBinders;

                if (newItem != null)
                {
                    // The copy is attached to the same list as its source, which is then expanded,
                    // and the copy is selected so the editor moves to it.
                    newItem.Parent = parent;
                    parent.Add(newItem);
                    parent.IsExpanded = true;
                    newItem.IsExpanded = true;
                    newItem.IsSelected = true;
                    newItem.Initialize();
                    newItem.Validate();
                }
            }
        }

        /// <summary>
        /// Enabled only when the branch has an item chosen in its pick list and no adapter in the
        /// branch already wraps that item, which keeps one adapter per shared item under each
        /// executable.
        /// </summary>
        private bool OnCanProxyAssignCommand(object param)
        {
            var branch = SelectedItem as TreeItemViewModelObservableItemList;

            if (branch != null)
            {                
                if(branch.AssigmentItem != null)
                {
                    // Comparison uses the wrapped proxies, not the adapters, because every
                    // assignment creates a new adapter around the same proxy.
                    var viewModels = branch.ItemsOfType<IItemAdapter>().Select(x => (object)x.Item).ToList();

                    if (!viewModels.Contains(branch.AssigmentItem))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Wraps the branch's chosen shared item in a new adapter of the matching kind and adds it
        /// to that branch only.
        /// </summary>
        private void OnProxyAssignCommand(object param)
        {
            var branch = SelectedItem as TreeItemViewModelObservableItemList;

            if (branch != null)
            {
                var proxy = branch.AssigmentItem;

                if(proxy != null)
                {
                    AdapterBase item = null;

                    var personalItem = proxy as PersonalFileProxy;
                    var deploymentItem = proxy as DeploymentProxy;
                    var licenseItem = proxy as LicenseProxy;

                    // The adapter type follows the proxy type; a chosen item of any other type
                    // adds nothing.
                    if (personalItem != null)
                        item = new PersonalFileAdapter(personalItem) { Binders = personalFileMenuBinders };
                    else if (deploymentItem != null)
                        item = new DeploymentAdapter(deploymentItem) { Binders = deploymentMenuBinders };
                    else if (licenseItem != null)
                        item = new LicenseAdapter(licenseItem) { Binders = licenseMenuBinders };

                    if (item != null)
                    {
                        // Parent must be set so that later set-default, move and remove commands
                        // can walk up from the adapter.
                        item.Parent = branch;

                        branch.Add(item);

                        branch.IsExpanded = true;
                        item.IsSelected = true;
                    }
                }                
            }
        }

        /// <summary>
        /// Enabled whenever the selected branch has an item chosen in its pick list, whether or not
        /// that item is assigned here.
        /// </summary>
        private bool OnCanProxyRemoveCommand(object param)
        {
            var reference = SelectedItem as TreeItemViewModelObservableItemList;
            return reference != null && reference.AssigmentItem != null;
        }

        /// <summary>
        /// Deletes a shared item from the whole App, not just from one executable: it leaves the
        /// shared pick list, every executable's branch and any default-deployment link, and is
        /// queued for deletion on accept.
        /// </summary>
        private void OnProxyRemoveCommand(object param)
        {
            var branch = SelectedItem as TreeItemViewModelObservableItemList;
            
            var removeItem = branch.AssigmentItem;

            // The pick list is the shared collection, so the item disappears from the pick lists
            // of every executable at once.
            branch.AssigmentList.Remove(branch.AssigmentItem);
            branch.AssigmentItem = null;
            branch.DependentItems = null;            

            //to build changeset
            ExeProxies.ToList().ForEach(x =>
            {
                // The proxy type decides which branch of each executable is searched for adapters
                // that wrap it.
                if (removeItem is DeploymentProxy)
                {
                    // A removed deployment that was some executable's default leaves that
                    // executable with no default.
                    if (x.DefaultDeployment == removeItem)
                    {
                        x.DefaultDeployment = null;
                        x.DefaultDeploymentId = null;
                    }

                    // Adapters are collected into a list before removal so the branch is not
                    // changed while it is being enumerated.
                    x.Deployments.Items.Cast<IItemAdapter>().ToList().Where(y => y.Item == removeItem).ToList().ForEach(e =>
                    {
                        x.Deployments.Remove(e);
                    });
                }
                else if (removeItem is PersonalFileProxy)
                {
                    x.PersonalFiles.Items.Cast<IItemAdapter>().ToList().Where(y => y.Item == removeItem).ToList().ForEach(e =>
                    {
                        x.PersonalFiles.Remove(e);
                    });
                }
                else if (removeItem is LicenseProxy)
                {
                    x.Licenses.Items.Cast<IItemAdapter>().ToList().Where(y => y.Item == removeItem).ToList().ForEach(e =>
                    {
                        x.Licenses.Remove(e);
                    });
                }
            });

            // Recorded so OnAcceptCommand can call the service remove method for it.
            RemovedSharedItems.Add(removeItem);
        } 

        /// <summary>
        /// Add is allowed on any list node; OnAddCommand decides by the node's type what to create.
        /// </summary>
        protected override bool OnCanAddCommand(object parameter)
        {
            return SelectedItem is TreeItemViewModelObservableItemList;
        }

        /// <summary>
        /// Creates a new child for the selected list node. New personal files, deployments and
        /// licenses are also added to the shared pick list, so other executables can assign them
        /// too. New entities start with Id 0 until saved.
        /// </summary>
        protected override void OnAddCommand(object parameter)
        {
            var item = SelectedItem as TreeItemViewModelObservableItemList;
            if (item != null)
            {
                var newitem = default(TreeItemViewModelObservableItemList);

                if (item is AppExeEditListTreeItemViewModel)
                {
                    var caption = LocalizationService.Loc("ITEM_NEW_APP_EXE");
                    // A new executable starts visible, runnable and administrable, with a
                    // localized placeholder caption.
                    var execViewModel = new AppExeEditTreeItemViewModel(new Welvinex.DAL.Entities.AppExe()
                    {
                        Caption = caption,
                        Accessible = true,
                        Options = ExecutableOptionType.Runnable | ExecutableOptionType.Administrable
                    });

                    execViewModel.LocalizationService = LocalizationService;

                    // Same wiring as a loaded executable in Initalize, so its branches share the
                    // pick lists and commands.
                    execViewModel.PersonalFiles.Binders = personalFileListMenuBinders;
                    execViewModel.PersonalFiles.AssigmentList = personalFileProxyList;
                    execViewModel.PersonalFiles.AddCommand = ProxyAssignCommand;
                    execViewModel.PersonalFiles.RemoveCommand = ProxyRemoveCommand;

                    execViewModel.Deployments.Binders = deploymentListMenuBinders;
                    execViewModel.Deployments.AssigmentList = deploymentProxyList;
                    execViewModel.Deployments.AddCommand = ProxyAssignCommand;
                    execViewModel.Deployments.RemoveCommand = ProxyRemoveCommand;

                    execViewModel.Licenses.Binders = licenseListMenuBinders;
                    execViewModel.Licenses.AssigmentList = licenseProxyList;
                    execViewModel.Licenses.AddCommand = ProxyAssignCommand;
                    execViewModel.Licenses.RemoveCommand = ProxyRemoveCommand;

                    execViewModel.CdImages.Binders = cdImageListMenuBinders;
                    execViewModel.CdImages.AddCommand = AddCommand;

                    execViewModel.Tasks.Items = TaskBaseProxies;

                    ExeProxies.Add(execViewModel);

                    // Renumbers every executable by its ExeProxies position, so the new one is
                    // last.
                    foreach (var exe in ExeProxies)
                    {
                        if (exe is IDisplayOrder orderExe)
                            orderExe.DisplayOrder = ExeProxies.IndexOf(exe);
                    }

                    newitem = execViewModel;
                    newitem.Binders = appExeMenuBinders;
                }
                else if (item is AppExeCdImageEditListTreeItemViewModel)
                {
                    // A new CD image starts from an empty entity and only gets the CD image item
                    // menu.
                    newitem = new AppExeCdImageProxy(new Welvinex.DAL.Entities.AppExeCdImage())
                    {
                        Binders = cdImageMenuBinders
                    };
                }
                else if (item is AppExePersonalFileEditListTreeViewItem)
                {
                    var caption = LocalizationService.Loc("ITEM_NEW_PERSONAL_FILE");
                    var proxy = new PersonalFileProxy(new Welvinex.DAL.Entities.PersonalFile
                    {
                        Caption = caption,
                        Name = caption,
                        Accessible = true,
                        Options = PersonalUserFileOptionType.Custom,
                        Activation = PersonalFileActivationType.None,
                        Deactivation = PersonalFileDeactivationType.None
                    });

                    // Added to the shared list, so the new file appears in every executable's pick
                    // list, while the adapter below attaches it only to the selected executable.
                    PersonalFileProxies.Add(proxy);
                    newitem = new PersonalFileAdapter(proxy);
                    newitem.Binders = personalFileMenuBinders;
                }
                else if (item is AppExeDeploymentEditListTreeViewItem)
                {
                    var caption = LocalizationService.Loc("ITEM_NEW_DEPLOYMENT");
                    var proxy = new DeploymentProxy(new Welvinex.DAL.Entities.Deployment
                    {
                        Name = caption,
                        ComparisonLevel = CyClone.FileInfoLevel.Recommended,
                        Options = DeployOptionType.NoCreate | DeployOptionType.UpToRevision
                    });

                    // New deployments use the Recommended comparison level and the NoCreate and
                    // UpToRevision options.
                    DeploymentProxies.Add(proxy);
                    newitem = new DeploymentAdapter(proxy);
                    newitem.Binders = deploymentMenuBinders;
                }
                else if (item is AppExeLicenseEditListTreeViewItem)
                {
                    var caption = LocalizationService.Loc("ITEM_NEW_LICENSE");
                    var proxy = new LicenseProxy(new Welvinex.DAL.Entities.License(), LicenseManagers, this) { Name = caption };

                    LicenseProxies.Add(proxy);

                    // The first plugin becomes the license manager; with no plugins loaded the
                    // license has none.
                    proxy.SelectedLicenseManager = LicenseManagers.Count() > 0 ? LicenseManagers.First().Value : null;

                    newitem = new LicenseAdapter(proxy);
                    newitem.Binders = licenseMenuBinders;
                }

                // Parent is set before adding, and the item is then initialized and validated so
                // validation state is correct from the start.
                if (newitem != null)
                {
                    newitem.Parent = item;
                    item.Add(newitem);
                    item.IsExpanded = true;
                    newitem.IsExpanded = true;
                    newitem.IsSelected = true;
                    newitem.Initialize();
                    newitem.Validate();
                }
            }

            // Refreshes CanExecute, since the selection and contents changed.
            ResetCommands();
        }

        // Checks if a remove command can be executed
        protected override bool OnCanRemoveCommand(object parameter)
        {
            return SelectedItem is IRemoveableItem;
        }
        // Removes the selected item from its parent collection
        protected override void OnRemoveCommand(object parameter)
        {
            // Removing an adapter here only detaches it from this executable; the shared proxy
            // stays in the pick list, unlike ProxyRemoveCommand.
            var item = SelectedItem as TreeItemViewModelObservableItemList;
            if (item != null)
            {
                var parent = item.Parent as TreeItemViewModelObservableItemList;

                if (parent != null)
                {
                    parent.Remove(item);
                }
            }

            ResetCommands();
        }
        // Checks if a move down command can be executed
        protected override bool OnCanMoveDownCommand(object parameter)
        {
            var item = SelectedItem as TreeItemViewModelObservableItemList;
            var parent = item is not null ? item.Parent as TreeItemViewModelObservableItemList : default(TreeItemViewModelObservableItemList);

            // The last-child test compares against parent.SelectedItem, which
            // OnSelectedItemChangedCompleted keeps pointing at the selected child.
            return item is not null
                && item.CanRearrange
                && parent is not null
                && parent.Children.LastOrDefault() != parent.SelectedItem;
        }

        // Moves the selected item one position down in its list
        protected override void OnMoveDownCommand(object parameter)
        {
            var item = SelectedItem as TreeItemViewModelObservableItemList;


            if (item is not null)
            {
                var parent = item.Parent as TreeItemViewModelObservableItemList;

                if (parent is not null)
                {
                    // After the move, every child that has a display order is renumbered by
                    // position. For example, [A, B, C] with A moved down becomes [B, A, C] with
                    // orders 0, 1, 2.
                    parent.Children.MoveDown(item);

                    foreach (var childViewModel in parent.Children)
                    {
                        var child = childViewModel as IDisplayOrder;

                        if (child is not null)
                            child.DisplayOrder = parent.Children.IndexOf(childViewModel);
                    }

                    ResetCommands();
                }
            }
           
        }

        // Checks if a move up command can be executed
        protected override bool OnCanMoveUpCommand(object parameter)
        {
            var item = SelectedItem as TreeItemViewModelObservableItemList;
            var parent = item is not null ? item.Parent as TreeItemViewModelObservableItemList : default(TreeItemViewModelObservableItemList);

            // The mirror of the move-down check: disabled when the parent's selected child is
            // already first.
            return item is not null
                && item.CanRearrange
                && parent is not null
                && parent.Children.FirstOrDefault() != parent.SelectedItem;
        }
        // Moves the selected item one position up in its list
        protected override void OnMoveUpCommand(object parameter)
        {
            var item = SelectedItem as TreeItemViewModelObservableItemList;

            if (item is not null)
            {
                var parent = item.Parent as TreeItemViewModelObservableItemList;

                if (parent is not null)
                {
                    // Children are renumbered after the move so the saved DisplayOrder and
                    // UseOrder follow the visible order.
                    parent.Children.MoveUp(item);

                    foreach (var childViewModel in parent.Children)
                    {
                        var child = childViewModel as IDisplayOrder;

                        if (child is not null)
                            child.DisplayOrder = parent.Children.IndexOf(childViewModel);
                    }

                    ResetCommands();
                }
            }            
        }
        #region Methods

        // Checks if a cancel command can be executed
        protected override bool OnCanCancelCommand(object parameter)
        {
            return true;
        }
        // Executes the cancel command
        protected override void OnCancelCommand(object param)
        {
            EndEdit(false);
        }

        // Checks if a accept command can be executed
        protected override bool OnCanAcceptCommand(object param)
        {
            // Accept follows the editor's validation state; OnResetCommands raises
            // CanExecuteChanged so the button follows it.
            return IsValid;
        }
        // Executes the accept command
        protected override async void OnAcceptCommand(object param)
        {
            // async void, so any exception that escaped here could not be caught by a caller; the
            // catch below shows it to the user instead.
            try
            {
                // Set for the whole save and reset in the finally, even when the save throws.
                IsEnumerating = true;

                // The parameter chooses apply, which saves and keeps the editor open, or accept,
                // which saves and ends the edit. A null parameter means accept, and a string that
                // is not a bool throws into the catch below.
                var apply = param != null ? bool.Parse(param.ToString()) : false;
                var service = ServiceManager.Current;

                // Single expects exactly one app node at the tree root.
                var appViewModel = Items.OfType<AppEditTreeItemViewModel>().Single();                
                var appEntity = appViewModel.ToSource();

                // A null default executable is stored as 0.
                appEntity.DefaultExecutableId = DefaultExecutableId ?? 0;

                var appExeViewModels = appViewModel.AppExes.ItemsOfType<AppExeEditTreeItemViewModel>().ToList();

                //try to preset workingdirectory when empty from executablepath
                foreach (var exeViewModel in appExeViewModels)
                {
                    if (String.IsNullOrEmpty(exeViewModel.WorkingDirectory))
                    {
                        try
                        {
                            // Trims surrounding quotes and takes the folder, so an executable path
                            // of "C:\Apps\tool.exe" in quotes gives C:\Apps. Any exception, such
                            // as a null path, is swallowed and the working directory stays empty.
                            exeViewModel.WorkingDirectory = System.IO.Path.GetDirectoryName(exeViewModel.ExecutablePath.Trim(new char[] { '"' }));
                        }
                        catch { }
                    }
                }

                var appLinkViewModels = appViewModel.AppLinks.ItemsOfType<AppLinkProxy>().ToList();
                // The image row shares the App's Id and points back to the App entity.
                var appImageEntity = new Welvinex.DAL.Entities.AppImage
                {
                    Id = appEntity.Id,
                    App = appEntity,
                    Image = appViewModel.Image
                };
                appEntity.Image = appImageEntity;

                IEnumerable<PersonalFileProxy> changedPersonalFiles = new List<PersonalFileProxy>();
                IEnumerable<DeploymentProxy> changedDeployments = new List<DeploymentProxy>();
                IEnumerable<LicenseProxy> changedLicenses = new List<LicenseProxy>();
                
                // Gathers every shared item assigned to any executable. Union drops repeats, so a
                // proxy used by two executables becomes one entity. The chain is lazy and is only
                // run when the dictionaries below are built.
                appExeViewModels.ForEach(x => 
                {
                    changedPersonalFiles = x.PersonalFiles.ItemsOfType<PersonalFileAdapter>().Select(y => y.Item as PersonalFileProxy).Union(changedPersonalFiles);
                    changedDeployments = x.Deployments.ItemsOfType<DeploymentAdapter>().Select(y => y.Item as DeploymentProxy).Union(changedDeployments);
                    changedLicenses = x.Licenses.ItemsOfType<LicenseAdapter>().Select(y => y.Item as LicenseProxy).Union(changedLicenses);               
                });

                // Default deployments are added even when not in the executable's deployment list,
                // so the default-deployment lookup further on always finds them.
                changedDeployments = changedDeployments.Union(appExeViewModels.Where(x => x.DefaultDeployment is not null).Select(x => x.DefaultDeployment));
                

                // Each pair of maps links a proxy to the entity made from it and back. The forward
                // map wires the entity graph, and the reverse map copies saved Ids back to proxies
                // after an apply.
                var taskBaseProxyEntity = taskBaseProxyList.ToDictionary(x => x, y => y.ToSource());
                var taskBaseEntityProxy = taskBaseProxyEntity.ToDictionary(x => x.Value, y => y.Key);
                
                // Every task row from every activation list of every executable, converted once.
                var appExeTaskProxyEntity = appExeViewModels.SelectMany(x => x.Tasks.ChildModels).SelectMany(y => y.ItemsOfType<AppExeTaskProxy>()).ToDictionary(k => k, v => v.ToSource());
                var appExeTaskEntityProxy = appExeTaskProxyEntity.ToDictionary(x => x.Value, y => y.Key);

                var appLinkProxyEntity = appLinkViewModels.ToDictionary(x => x, y => y.ToSource());
                var appLinkEntityProxy = appLinkProxyEntity.ToDictionary(x => x.Value, y => y.Key);

                var appExeProxyEntity = appExeViewModels.ToDictionary(x => x, y => y.ToSource());
                var appExeEntityProxy = appExeProxyEntity.ToDictionary(x => x.Value, y => y.Key);

                var personalFileProxyEntity = changedPersonalFiles.ToDictionary(x => x, y => y.ToSource());
                var personalFileEntityProxy = personalFileProxyEntity.ToDictionary(x => x.Value, y => y.Key);

                var deploymentProxyEntity = changedDeployments.ToDictionary(x => x, y => y.ToSource());
                var deploymentEntityProxy = deploymentProxyEntity.ToDictionary(x => x.Value, y => y.Key);

                var licenseProxyEntity = changedLicenses.ToDictionary(x => x, y => y.ToSource());
                var licenseEntityProxy = licenseProxyEntity.ToDictionary(x => x.Value, y => y.Key);

                // License keys are taken only from licenses assigned somewhere, matching the
                // licenses that get entities.
                var licenseKeyProxyEntity = changedLicenses.SelectMany(x => x.ItemsOfType<LicenseKeyProxy>()).ToDictionary(k => k, v => v.ToSource());
                var licenseKeyEntityProxy = licenseKeyProxyEntity.ToDictionary(x => x.Value, y => y.Key);

                // - entity tree 

                // link
                appLinkViewModels.ForEach(appLinkViewModel => 
                {
                    // Link entities are attached both by Id and by navigation property.
                    var appLinkEntity = appLinkProxyEntity[appLinkViewModel];
                    appLinkEntity.AppId = appEntity.Id;
                    appLinkEntity.App = appEntity;
                    appEntity.AppLinks.Add(appLinkEntity);
                });

                // app exe               
                appExeViewModels.ForEach(exeViewModel =>
                {
                    // Each executable entity is attached to the App both by Id and by navigation
                    // property.
                    var exeEntity = appExeProxyEntity[exeViewModel];

                    exeEntity.App = appEntity;
                    exeEntity.AppId = appEntity.Id;
                    appEntity.AppExes.Add(exeEntity);

                    //image
                    exeEntity.Image = new Welvinex.DAL.Entities.AppExeImage();
                    // The image row shares the executable's Id and links back to it.
                    exeEntity.Image.Id = exeEntity.Id;
                    exeEntity.Image.Image = exeViewModel.Image;
                    exeEntity.Image.AppExe = exeEntity;

                    exeEntity.DisplayOrder = exeViewModel.DisplayOrder;

                    //default deployment
                    exeEntity.DefaultDeployment = exeViewModel.DefaultDeployment != null ? deploymentProxyEntity[ exeViewModel.DefaultDeployment ] : null;

                    //deployment association
                    exeViewModel.Deployments.ItemsOfType<DeploymentAdapter>().ToList().ForEach(x=> 
                    { 
                        // The association entity points at the single shared deployment entity, so
                        // two executables using one deployment reference the same object.
                        var proxy = x.Item as DeploymentProxy;                        
                        var entity = new Welvinex.DAL.Entities.AppExeDeployment();
                        var parentEntity = deploymentProxyEntity[proxy];

                        entity.AppExeId = exeViewModel.Id;
                        entity.AppExe = exeEntity;

                        entity.DeploymentId = parentEntity.Id;
                        entity.Deployment = parentEntity;

                        // The adapter's position in the branch becomes UseOrder, so the on-screen
                        // order is saved.
                        entity.UseOrder = exeViewModel.Deployments.Children.IndexOf(x);
                        exeEntity.Deployments.Add(entity);
                    });

                    //personal file association
                    exeViewModel.PersonalFiles.ItemsOfType<PersonalFileAdapter>().ToList().ForEach(x=> 
                    { 
                        var proxy = x.Item as PersonalFileProxy;
                        var entity = new Welvinex.DAL.Entities.AppExePersonalFile();
                        var parentEntity = personalFileProxyEntity[proxy];

                        entity.AppExeId = exeViewModel.Id;
                        entity.AppExe = exeEntity;

                        entity.PersonalFileId = parentEntity.Id;
                        entity.PersonalFile = parentEntity;

                        entity.UseOrder = exeViewModel.PersonalFiles.Children.IndexOf(x);
                        exeEntity.PersonalFiles.Add(entity);
                    });

                    //license file association
                    exeViewModel.Licenses.ItemsOfType<LicenseAdapter>().ToList().ForEach(x=> 
                    { 
                        var proxy = x.Item as LicenseProxy;
                        var entity = new Welvinex.DAL.Entities.AppExeLicense();
                        // Like deployments, each license is one shared entity across executables.
                        var parentEntity = licenseProxyEntity[proxy];
                        entity.AppExeId = exeViewModel.Id;
                        entity.AppExe = exeEntity;

                        entity.LicenseId = parentEntity.Id;
                        entity.License = parentEntity;

                        entity.UseOrder = exeViewModel.Licenses.Children.IndexOf(x);

                        exeEntity.Licenses.Add(entity);

                        // The license's keys are attached to the shared license entity. A license
                        // assigned to two executables runs this twice and adds the same key
                        // entities again.
                        proxy.ItemsOfType<LicenseKeyProxy>().ToList().ForEach(licenseKeyProxy =>
                        { 
                            var licenseKeyEntity = licenseKeyProxyEntity[licenseKeyProxy];
                            licenseKeyEntity.License = parentEntity;
                            licenseKeyEntity.LicenseId = parentEntity.Id;
                            parentEntity.LicenseKeys.Add(licenseKeyEntity);
                        });
                    });

                    //tasks
                    exeViewModel.Tasks.ChildModels.ForEach(childModel => 
                    {
                        childModel.ItemsOfType<AppExeTaskProxy>().ToList().ForEach(appExeAppViewModel => 
                        {
                            // Each task row is wired to its executable entity and to the entity of
                            // the shared task base it wraps.
                            var appExeAppEntity = appExeTaskProxyEntity[appExeAppViewModel];

                            appExeAppEntity.AppExe = exeEntity;
                            appExeAppEntity.AppExeId = exeEntity.Id;

                            // TaskBaseId comes from the proxy and is 0 for a task not yet saved,
                            // until the added-task loop below replaces it.
                            appExeAppEntity.TaskBase = taskBaseProxyEntity[appExeAppViewModel.Proxy];
                            appExeAppEntity.TaskBaseId = appExeAppViewModel.Proxy.Id;

                            // UseOrder is the position within its activation list.
                            appExeAppEntity.UseOrder = childModel.Items.IndexOf(appExeAppViewModel);

                            exeEntity.Tasks.Add(appExeAppEntity);
                        });
                    });
                });

                //enterprise
                var appEnterpriseProxyEntity = appViewModel.Enterprises.ItemsOfType<AppEnterpriseProxy>().ToDictionary(x => x, y => y.ToSource());

                // Removed enterprises are no longer among the items, so their entities are added
                // to the map here to make their Ids available for the remove calls.
                var removedEnterpriseProxyEntities = appViewModel.Enterprises.GetRemoved<AppEnterpriseProxy>();
                removedEnterpriseProxyEntities.ToList().ForEach(x => appEnterpriseProxyEntity.Add(x, x.ToSource()));

                var addedEnterprises = appViewModel.Enterprises.GetAdded<AppEnterpriseProxy>();
                var modifiedEnterprises = appViewModel.Enterprises.GetModifiedItems<AppEnterpriseProxy>();

                var enterpriseViewModel = appViewModel.Enterprises;
                
                // Enterprises are removed, updated and added before developer and publisher are
                // resolved, so an enterprise added in this session is read with the Id it has
                // after its add call.
                foreach (var entityProxy in removedEnterpriseProxyEntities)
                {
                    var entity = appEnterpriseProxyEntity[entityProxy];
                    await service.AppEnterpriseRemoveAsync(entity.Id);
                }

                foreach (var entityProxy in modifiedEnterprises)
                {                    
                    var entity = appEnterpriseProxyEntity[entityProxy];
                    await service.AppEnterpriseUpdateAsync(entity);
                }

                foreach (var proxy in addedEnterprises)
                {                    
                    var entity = appEnterpriseProxyEntity[proxy];
                    await service.AppEnterpriseAddAsync(entity);

                    // update Id in ViewModel
                    proxy.Id = entity.Id;
                }

                // Choosing the surrogate or nothing clears the relation; otherwise both the entity
                // and its Id are set from the map.
                if (enterpriseViewModel.Developer != null)
                {
                    appEntity.Developer = enterpriseViewModel.Developer.IsNullSurrogate == false ? appEnterpriseProxyEntity[enterpriseViewModel.Developer] : null;
                    appEntity.DeveloperId = enterpriseViewModel.Developer.IsNullSurrogate == false ? appEnterpriseProxyEntity[enterpriseViewModel.Developer].Id : null;
                }
                else
                {
                    appEntity.DeveloperId = null;
                    appEntity.Developer = null;
                }

                if (enterpriseViewModel.Publisher != null)
                {
                    appEntity.Publisher = enterpriseViewModel.Publisher.IsNullSurrogate == false ? appEnterpriseProxyEntity[enterpriseViewModel.Publisher] : null;
                    appEntity.PublisherId = enterpriseViewModel.Publisher.IsNullSurrogate == false ? appEnterpriseProxyEntity[enterpriseViewModel.Publisher].Id : null;
                }
                else
                {
                    appEntity.PublisherId = null;
                    appEntity.Publisher = null;
                }

                // Task changes are gathered from the change tracking of every executable's task
                // branch; Union keeps one entry per proxy.
                IEnumerable<TaskBaseEditViewModelProxy> modifiedTaskProxies = new List<TaskBaseEditViewModelProxy>();
                IEnumerable<TaskBaseEditViewModelProxy> addedTaskProxies = new List<TaskBaseEditViewModelProxy>();
                IEnumerable<TaskBaseEditViewModelProxy> removedTaskProxies = new List<TaskBaseEditViewModelProxy>();

                appExeViewModels.Select(x=>x.Tasks).ToList().ForEach(taskModel =>
                {
                    addedTaskProxies = addedTaskProxies.Union(taskModel.AddedItems.Cast<TaskBaseEditViewModelProxy>().ToList());
                    modifiedTaskProxies = modifiedTaskProxies.Union(taskModel.ModifiedItems.Keys.Cast<TaskBaseEditViewModelProxy>().ToList());
                    removedTaskProxies = removedTaskProxies.Union(taskModel.RemovedItems.Cast<TaskBaseEditViewModelProxy>().ToList());
                });


                // Added task bases are saved first. The new Id is then copied to every task row
                // that uses them and to the proxy, all before the App is saved.
                foreach (var taskBaseProxy in addedTaskProxies)
                {
                    var taskBaseEntity = taskBaseProxyEntity[taskBaseProxy];
                    await service.TaskAddAsync(taskBaseEntity);

                    appExeTaskProxyEntity.Keys.Where(x=>x.Proxy == taskBaseProxy).Select(y=> appExeTaskProxyEntity[y]).ToList().
                        ForEach(e => e.TaskBaseId = taskBaseEntity.Id);

                    taskBaseEntityProxy[taskBaseEntity].Id = taskBaseEntity.Id;                    
                }

                // Removed task bases are deleted by the proxy's Id.
                foreach (var taskBaseProxy in removedTaskProxies)
                {
                    await service.TaskRemoveAsync(taskBaseProxy.Id);
                }

                foreach (var taskBaseProxy in modifiedTaskProxies)
                {
                    var taskBaseEntity = taskBaseProxyEntity[taskBaseProxy];
                    await service.TaskUpdateAsync(taskBaseEntity);
                }

                // Proxies with Id 0 were never stored, such as ones added and removed in this
                // session, so they get no remove call.
                var removedProxies = RemovedSharedItems.Where(x => x is DeploymentProxy).Select(x => x as DeploymentProxy).Where(x=>x.Id != 0);
                var removedPersonalFiles = RemovedSharedItems.Where(x => x is PersonalFileProxy).Select(x => x as PersonalFileProxy).Where(x => x.Id != 0);
                var removedLicenses = RemovedSharedItems.Where(x => x is LicenseProxy).Select(x => x as LicenseProxy).Where(x => x.Id != 0);
                
                foreach (var removedProxy in removedProxies)
                {
                    await service.DeploymentRemoveAsync(removedProxy.Id);
                }

                foreach (var removedPersonalFile in removedPersonalFiles)
                {
                    await service.PersonalFileRemoveAsync(removedPersonalFile.Id);
                }

                foreach (var removedLicense in removedLicenses)
                {
                    await service.LicenseRemoveAsync(removedLicense.Id);
                }
                
                // The App save is synchronous, so it runs on a worker thread and the UI thread
                // stays free while it completes.
                await Task.Run(() =>
                {
                    service.AppUpdate(appEntity);
                });

                // Reached only when every call above succeeded; after a failure the list is kept
                // for the next accept.
                RemovedSharedItems.Clear();

                // On apply the editor stays open, so the Ids from the save are copied back into
                // the live proxies, and later applies update those rows instead of adding them
                // again.
                if (apply)
                {
                    LastAcceptedEntity = appEntity;

                    appViewModel.Enterprises.ResetModifications();
                    // The reverse maps find the proxy for each saved entity by the entity itself.
                    appEntity.AppLinks.ToList().ForEach(appLink => appLinkEntityProxy[appLink].Id = appLink.Id);

                    // write created db entities id's away in their adapter models
                    appEntity.AppExes.ToList().ForEach(appExe =>
                    {
                        // Sets the executable's Id so later saves address the stored row.
                        var exeViewModel = appExeEntityProxy[appExe];
                        exeViewModel.Id = appExe.Id;                        

                        // Clears the task change tracking so the next apply starts from the saved
                        // state.
                        exeViewModel.Tasks.ResetModifications();

                        appExe.MaxUsers.ToList().ForEach(maxUserEntity =>
                        {
                            // Max-users rows get their stored Id and owner Id; Single again
                            // expects one slot per mode.
                            var maxUserProxy = exeViewModel.MaxUsers.Where(x => x.Mode == maxUserEntity.Mode).Single();
                            maxUserProxy.Id = maxUserEntity.Id;
                            maxUserProxy.AppExeId = maxUserEntity.AppExeId;
                        });

                        //cannot set a collection here because that would break the whole associated binding mangement in the viewmodel
                        appExe.PersonalFiles.Select(x => x.PersonalFile).ToList().ForEach(personalFile => personalFileEntityProxy[personalFile].Id = personalFile.Id);
                        appExe.Deployments.Select(x => x.Deployment).ToList().ForEach(deployment => deploymentEntityProxy[deployment].Id = deployment.Id);
                        appExe.Licenses.Select(x => x.License).ToList().ForEach(license =>
                        {
                            licenseEntityProxy[license].Id = license.Id;
                            license.LicenseKeys.ToList().ForEach(licenseKey => licenseKeyEntityProxy[licenseKey].Id = licenseKey.Id);
                        });
                        appExe.Tasks.ToList().ForEach(appExeTask => appExeTaskEntityProxy[appExeTask].Id = appExeTask.Id);
                    });
                }
                else
                {
                    // Hands the saved entity to the BeginEdit caller and completes the wait with
                    // Result true.
                    EditedEntity = appEntity;
                    EndEdit(true);
                }
            }
            catch (Exception e)
            {
                // Shows any failure from conversion or from a service call; the edit stays open.
                await MessageService.ShowExceptionMessageAsync(e);
            }
            finally
            {
                IsEnumerating = false;
            }
        }    
        #endregion
        #endregion

        /// <summary>
        /// Keeps each list node's SelectedItem pointing at its selected child; the move up and move
        /// down checks compare against it.
        /// </summary>
        protected override void OnSelectedItemChangedCompleted(object newItem, object oldItem)
        {
            var newbranch = newItem as TreeItemViewModelObservableItemList;
            var newchildBranch = newbranch is not null ? newbranch.Parent as TreeItemViewModelObservableItemList : default(TreeItemViewModelObservableItemList);
            // When the new selection is a list node whose parent is also a list node, the parent
            // records it as its selected child.
            if (newbranch is not null && newchildBranch is not null)
                newchildBranch.SelectedItem = newItem;

            var oldbranch = oldItem as TreeItemViewModelObservableItemList;
            var parent = oldbranch is not null ? oldbranch.Parent as TreeItemViewModelObservableItemList : default(TreeItemViewModelObservableItemList);
            var childBranch = oldbranch is not null ? oldbranch.Parent as TreeItemViewModelObservableItemList : default(TreeItemViewModelObservableItemList);

            if (parent is not null && childBranch is not null && childBranch != parent)
                parent.SelectedItem = null;

            base.OnSelectedItemChangedCompleted(newItem, oldItem);
        }

        /// <summary>
        /// Raises CanExecuteChanged for the accept, cancel, set-default and shared-item commands,
        /// so buttons and menus follow the current selection and validity.
        /// </summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            ((SimpleCommand<object, object>)AcceptCommand).RaiseCanExecuteChanged();
            ((SimpleCommand<object, object>)CancelCommand).RaiseCanExecuteChanged();
            ((SimpleCommand<object, object>)SetDefaultCommand).RaiseCanExecuteChanged();
            ProxyAssignCommand.RaiseCanExecuteChanged();
            ProxyRemoveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clears the editor state between sessions. The null checks cover a reset that happens
        /// before Initalize has created the collections.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();

            EditedEntity = null;
            LastAcceptedEntity = null;

            // The collections are cleared in place rather than replaced, so views already bound to
            // them see the change.
            if (PersonalFileProxies != null)
                PersonalFileProxies.Clear();
            if (DeploymentProxies != null)
                DeploymentProxies.Clear();
            if (LicenseProxies != null)
                LicenseProxies.Clear();
            if (ExeProxies != null)
                ExeProxies.Clear();
            if (AppEnterpriseProxies != null)
                AppEnterpriseProxies.Clear();
            if (TaskBaseProxies != null)
                TaskBaseProxies.Clear();
            if (RemovedSharedItems != null)
                RemovedSharedItems.Clear();
        }

        /// <summary>
        /// Called by MEF once imports are set, so LocalizationService can be used for the headers.
        /// It builds one instance of each menu item and shares it across the lists below.
        /// </summary>
        public void OnImportsSatisfied()
        {
            var addMenuItem = new MenuItemViewModel("Add")
            {
                Header = LocalizationService.Loc("ADD"),
                IconResource = "appbar_add",
                IsVectorIcon = true,
                Command = (SimpleCommand<object, object>)AddCommand
            };
            var removeMenuItem = new MenuItemViewModel("Remove")
            {
                Header = LocalizationService.Loc("REMOVE"),
                Shortcut = "DEL",
                IconResource = "appbar_minus",
                IsVectorIcon = true,
                Command = (SimpleCommand<object, object>)RemoveCommand
            };
            // Delete and Remove run the same RemoveCommand. Delete appears on executables and CD
            // images, and Remove on shared-item adapters, where it only detaches the adapter.
            var deleteMenuItem = new MenuItemViewModel("Delete")
            {
                Header = LocalizationService.Loc("DELETE"),
                Shortcut = "DEL",
                IconResource = "appbar_close",
                IsVectorIcon = true,
                Command = (SimpleCommand<object, object>)RemoveCommand
            };
            var setDefaultExeMenuItem = new MenuItemViewModel("Set Default")
            {
                Header = LocalizationService.Loc("SET_DEFAULT"),
                IconResource = "appbar_page_check",
                IsVectorIcon = true,
                Command = SetDefaultExecutableCommand
            };
            var duplicateExeMenuItem = new MenuItemViewModel("Duplicate")
            {
                Header = LocalizationService.Loc("DUPLICATE"),
                IconResource = "appbar_page_copy",
                IsVectorIcon = true,
                Command = DuplicateExecutableCommand
            };
            var moveUpMenuItem = new MenuItemViewModel("Move Up")
            {
                Header = LocalizationService.Loc("MOVE_UP"),
                IconResource = "appbar_arrow_up",
                IsVectorIcon = true,
                Shortcut = "CTRL+UP",
                Command = (SimpleCommand<object, object>)MoveUpCommand
            };
            var moveDownMenuItem = new MenuItemViewModel("Move Down")
            {
                Header = LocalizationService.Loc("MOVE_DOWN"),
                Shortcut = "CTRL+DOWN",
                IconResource = "appbar_arrow_down",
                IsVectorIcon = true,
                Command = (SimpleCommand<object, object>)MoveDownCommand
            };
            var setDefaultMenuItem = new MenuItemViewModel("Set Default")
            {
                Header = LocalizationService.Loc("SET_DEFAULT"),
                IconResource = "appbar_page_check",
                IsVectorIcon = true,
                Command = (SimpleCommand<object, object>)SetDefaultCommand
            };


            // Each list is cleared before it is filled, so a repeated call leaves one copy of each
            // entry. The lists are filled in place because tree items hold them by reference.
            appExeListMenuBinders.Clear();
            appExeListMenuBinders.Add(addMenuItem);

            // Executables get set-default, duplicate, delete and reordering.
            appExeMenuBinders.Clear();
            appExeMenuBinders.Add(setDefaultExeMenuItem);
            appExeMenuBinders.Add(duplicateExeMenuItem);
            appExeMenuBinders.Add(deleteMenuItem);
            appExeMenuBinders.Add(moveUpMenuItem);
            appExeMenuBinders.Add(moveDownMenuItem);

            personalFileListMenuBinders.Clear();
            personalFileListMenuBinders.Add(addMenuItem);

            personalFileMenuBinders.Clear();
            personalFileMenuBinders.Add(removeMenuItem);
            personalFileMenuBinders.Add(moveUpMenuItem);
            personalFileMenuBinders.Add(moveDownMenuItem);

            licenseListMenuBinders.Clear();
            licenseListMenuBinders.Add(addMenuItem);

            licenseMenuBinders.Clear();
            licenseMenuBinders.Add(removeMenuItem);
            licenseMenuBinders.Add(moveUpMenuItem);
            licenseMenuBinders.Add(moveDownMenuItem);

            deploymentListMenuBinders.Clear();
            deploymentListMenuBinders.Add(addMenuItem);

            // Deployments also get set-default, which OnSetDefaultCommand applies to the owning
            // executable.
            deploymentMenuBinders.Clear();
            deploymentMenuBinders.Add(removeMenuItem);
            deploymentMenuBinders.Add(setDefaultMenuItem);
            deploymentMenuBinders.Add(moveUpMenuItem);
            deploymentMenuBinders.Add(moveDownMenuItem);

            cdImageListMenuBinders.Clear();
            cdImageListMenuBinders.Add(addMenuItem);

            cdImageMenuBinders.Clear();
            // CD images get only delete, so they cannot be reordered.
            cdImageMenuBinders.Add(deleteMenuItem);
        }
    }
}
