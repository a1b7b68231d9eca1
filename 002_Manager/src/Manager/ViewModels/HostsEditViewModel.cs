/*
 * Manages the editable list of hosts (computers and endpoints) shown in HostsEditView, with add,
 * edit, delete and move commands built on the shared items-list base. Add and edit both open a
 * HostEditViewModel dialog from the composition service, turn its result into a DAL entity and
 * copy that into a HostComputerEditViewModelProxy or HostEndpointEditViewModelProxy. Delete only
 * flags saved hosts as deleted, and the filter plus live filtering on IsDeleted hide them unless
 * IsShowingDeleted is set. Once MEF imports are satisfied, the items view is sorted by Number.
 */
namespace Manager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Manager.Services;
    using Manager.Views;
    using SharedLib;
    using SharedLib.ViewModels;
    using Welvinex.DAL.Entities;

    /// <summary>Hosts edit view model.</summary>
    /// <seealso
    ///     cref="SharedLib.ViewModels.ItemsListViewModelBaseOfType{Manager.ViewModels.IHostViewModel, Manager.Views.HostsEditView}" />
    /// <seealso cref="System.ComponentModel.Composition.IPartImportsSatisfiedNotification" />
    [Export]
    public class HostsEditViewModel : ItemsListViewModelBaseOfType<IHostViewModel, HostsEditView>,
        IPartImportsSatisfiedNotification
    {
        #region Fields

        /// <summary>
        /// Backing field for MoveCommand, created on first read; its parameter's Value becomes the
        /// HostGroupId of every selected host.
        /// </summary>
        private SkinInterfaces.SimpleCommand<object, SharedLib.ViewModels.SelectDisplayViewModel<int>> moveCommand;

        /// <summary>
        /// Both sets are created empty on first read through AddedIcons and RemovedIcons; nothing
        /// in this class fills them.
        /// </summary>
        private HashSet<IconViewModel> addedIcons;
        private HashSet<IconViewModel> removedIcons;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="HostsEditViewModel"/> class.</summary>
        /// <param name="view">The view.</param>
        [ImportingConstructor]
        public HostsEditViewModel(HostsEditView view)
            : base(view)
        {
            this.IsTrackingModifications = true;
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the localization service.</summary>
        /// <value>The localization service.</value>
        [Import]
        public LocalizationService LocalizationService { get; set; }

        /// <summary>Gets or sets the composition service.</summary>
        /// <value>The composition service.</value>
        [Import]
        private CompositionService CompositionService { get; set; }

        /// <summary>Gets or sets the entity locator.</summary>
        /// <value>The entity locator.</value>
        [Import]
        public IEntityDependencyLocator EntityLocator { get; protected set; }

        /// <summary>Gets or sets the message service.</summary>
        /// <value>The message service.</value>
        [Import]
        private ManagerMessageService MessageService { get; set; }

        /// <summary>Gets the move command.</summary>
        /// <value>The move command.</value>
        [IgnorePropertyModification]
        public SkinInterfaces.IExecutionChangedAwareCommand MoveCommand
        {
            get
            {
                // Lazy creation, so the command exists from the first binding and is reused
                // afterwards, with OnCanMoveCommand and OnMoveCommand as its handlers.
                if (this.moveCommand == null)
                {
                    this.moveCommand = new SkinInterfaces.SimpleCommand<object, SelectDisplayViewModel<int>>(this.OnCanMoveCommand, this.OnMoveCommand);
                }

                return this.moveCommand;
            }
        }

        /// <summary>Gets the added icons.</summary>
        /// <value>The added icons.</value>
        [IgnorePropertyModification]
        public HashSet<IconViewModel> AddedIcons
        {
            get
            {
                if (this.addedIcons == null)
                {
                    this.addedIcons = new HashSet<IconViewModel>();
                }

                return this.addedIcons;
            }
        }

        /// <summary>Gets the removed icons.</summary>
        /// <value>The removed icons.</value>
        [IgnorePropertyModification]
        public HashSet<IconViewModel> RemovedIcons
        {
            get
            {
                if (this.removedIcons == null)
                {
                    this.removedIcons = new HashSet<IconViewModel>();
                }

                return this.removedIcons;
            }
        }

        #endregion

        #region Move Command

        /// <summary>Called when [can move command].</summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance can execute command move.</returns>
        private bool OnCanMoveCommand(object param)
        {
            // Moving needs at least one selected host.
            return this.IsItemsSelected;
        }

        /// <summary>Called when [move command].</summary>
        /// <param name="param">The parameter.</param>
        private void OnMoveCommand(SelectDisplayViewModel<int> param)
        {
            // A null parameter means no target group was given, so no host is changed.
            if (param == null)
            {
                return;
            }

            // Every selected host gets the chosen group; for example, selecting hosts 3 and 5 and
            // picking a group whose Value is 2 sets HostGroupId to 2 on both.
            this.SelectedItems.ToList().ForEach(x => x.HostGroupId = param.Value);
        }

        #endregion

        #region Delete Command

        /// <summary>Called when [can delete command].</summary>
        /// <param name="param">The parameter.</param>
        /// <returns><c>true</c> if this instance can execute command delete; otherwise, <c>false</c>.</returns>
        protected override bool OnCanDeleteCommand(object param)
        {
            // Delete is available only while something is selected.
            return this.IsItemsSelected;
        }

        /// <summary>Called when [delete command].</summary>
        /// <param name="param">The parameter.</param>
        protected override void OnDeleteCommand(object param)
        {
            // Only selected items deriving from HostViewModelBase are considered; any other
            // selected item is left alone.
            var list = this.SelectedItems.OfType<HostViewModelBase>().ToList();

            // Hosts with a positive Id stay in Items with IsDeleted set, and OnFilter then hides
            // them.
            list.Where(item => item.Id > 0).ToList().ForEach(item => item.IsDeleted = true);
            // Hosts with Id 0 are removed outright; items with a negative Id match neither branch
            // and are left unchanged.
            list.Where(item => item.Id == 0).ToList().ForEach(item => this.Remove(item));
        }

        #endregion

        /// <summary>Called when [add command].</summary>
        /// <param name="parameter">The parameter.</param>
        protected override async void OnAddCommand(object parameter)
        {
            // A non-null parameter must be a HostType, or the cast throws; null falls back to
            // HostComputer.
            var type = parameter != null ? (HostType)parameter : HostType.HostComputer;

            var viewModel = CompositionService.GetExportedValue<HostEditViewModel>();
            // The new number is one above the highest existing number, e.g. numbers 1, 4, 2 give
            // 5; with no items, FirstOrDefault yields 0, so the first host gets 1.
            viewModel.Number = this.Items.Select(x => x.Number).OrderByDescending(number => number).FirstOrDefault() + 1;
            viewModel.Type = type;
            viewModel.MaximumUsers = 1;
            viewModel.IsAddingNew = true;
            // Validates before showing the dialog, so the empty required fields are flagged as
            // soon as it opens.
            viewModel.Validate();

            // ShowDialog returns a nullable bool; only an explicit true applies the result, and
            // cancelling leaves the list unchanged.
            if (viewModel.ShowDialog() == true)
            {
                var host = viewModel.ToSource();

                if (viewModel.Type == HostType.HostComputer)
                {
                    // MAC addresses are compared case-insensitively; SingleOrDefault throws if
                    // more than one existing computer has the entered MAC.
                    var existing = this.ItemsOfType<HostComputerViewModel>().Where(item => string.Compare(item.MacAddress, viewModel.MacAddress, true) == 0).SingleOrDefault();

                    if (existing != null)
                    {
                        // A MAC still used by a live host is rejected with a localized error, and
                        // nothing is added.
                        if (!existing.IsDeleted)
                        {
                            var key = "VE_MAC_IN_USE";
                            var message = LocalizationService.Loc(key);
                            await MessageService.ShowErrorMessageAsync(message);
                            return;
                        }

                        // A host that was deleted but has the same MAC gets the entered data
                        // copied onto it under its old Id instead of a new item being added; the
                        // dialog's icon is not applied on this path.
                        host.Id = existing.Id;

                        existing.FromSource(host as Welvinex.DAL.Entities.HostComputer);
                        return;
                    }

                    // New computers get a fresh proxy filled from the entity plus the chosen icon,
                    // since the icon is not carried by ToSource here.
                    var vm = new HostComputerEditViewModelProxy();
                    vm.FromSource(host as Welvinex.DAL.Entities.HostComputer);
                    vm.Icon = viewModel.Icon;

                    this.Add(vm);
                    return;
                }

                if (viewModel.Type == HostType.HostEndpoint)
                {
                    // Endpoints have no MAC duplicate check and are always added as new items.
                    var vm = new HostEndpointEditViewModelProxy();
                    vm.FromSource(host as Welvinex.DAL.Entities.HostEndpoint);
                    vm.Icon = viewModel.Icon;

                    this.Add(vm);
                    return;
                }

                // Any other host type is dropped without adding anything.
                return;
            }
        }

        /// <summary>Called when [edit command].</summary>
        /// <param name="parameter">The parameter.</param>
        protected override void OnEditCommand(object parameter)
        {
            // The dialog is filled only if the selection is one of the two proxy types; otherwise
            // it opens with its defaults.
            var host = this.SelectedItem;

            var viewModel = CompositionService.GetExportedValue<HostEditViewModel>();

            var hostComputer = host as HostComputerEditViewModelProxy;
            if (hostComputer != null)
            {
                // The proxy is converted to its entity and loaded into the dialog, with the icon
                // copied separately.
                viewModel.FromSource(hostComputer.ToSource());
                viewModel.Icon = hostComputer.Icon;
            }

            var endpoint = host as HostEndpointEditViewModelProxy;
            if (endpoint != null)
            {
                viewModel.FromSource(endpoint.ToSource());
                viewModel.Icon = endpoint.Icon;
            }

            viewModel.Validate();

            if (viewModel.ShowDialog() == true)
            {
                // The entity type returned by the dialog decides which proxy receives the edited
                // values.
                var source = viewModel.ToSource();

                if (source is Welvinex.DAL.Entities.HostComputer)
                {
                    hostComputer.FromSource(source as Welvinex.DAL.Entities.HostComputer);
                    hostComputer.Icon = viewModel.Icon;

                    return;
                }

                if (source is Welvinex.DAL.Entities.HostEndpoint)
                {
                    endpoint.FromSource(source as Welvinex.DAL.Entities.HostEndpoint);
                    endpoint.Icon = viewModel.Icon;
                    return;
                }
            }
        }

        /// <summary>Reset Commands</summary>
        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // Adds the move command to the commands the base re-queries, so its enabled state
            // follows the current selection.
            this.MoveCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>Filter items predicate.</summary>
        /// <param name="obj">The object to apply filter.</param>
        /// <returns><c>true</c> if item should be visible; otherwise, <c>false</c>.</returns>
        protected override bool OnFilter(object obj)
        {
            // Only HostViewModelBase items can be hidden for being deleted; anything else goes
            // straight to the base filter.
            var hostVm = obj as HostViewModelBase;

            if (hostVm != null)
            {
                if (!this.IsShowingDeleted && hostVm.IsDeleted)
                {
                    return false;
                }
            }

            // Hosts that are not hidden as deleted still have to pass the base class filter.
            return base.OnFilter(obj);
        }

        /// <summary>Executed when view object is changed.</summary>
        /// <param name="previousView">Previous view object.</param>
        /// <param name="newView">New view object.</param>
        protected override void OnItemsCollectionViewChanged(ICollectionView previousView, ICollectionView newView)
        {
            base.OnItemsCollectionViewChanged(previousView, newView);
            if (newView != null)
            {
                // Live filtering on IsDeleted makes the view re-run OnFilter when a host's
                // IsDeleted changes, so a deleted host disappears at once without a manual
                // refresh.
                if (newView is ICollectionViewLiveShaping)
                {
                    var shapingView = newView as ICollectionViewLiveShaping;
                    shapingView.IsLiveFiltering = true;
                    shapingView.LiveFilteringProperties.Add(nameof(IHostViewModel.IsDeleted));
                }
            }
        }

        /// <summary>Called when [imports satisfied].</summary>
        public void OnImportsSatisfied()
        {
            // Hosts are listed in ascending Number order.
            this.ItemsView.SortDescriptions.Add(new SortDescription(nameof(IHostViewModel.Number), ListSortDirection.Ascending));
        }
    }
}
