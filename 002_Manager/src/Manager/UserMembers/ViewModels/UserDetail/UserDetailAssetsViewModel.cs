/*
 * Shows a member's asset transactions in a user detail section and lets an operator check assets
 * in and out. UserAssetsSectionModule loads the transactions through CurrentService, turns them
 * into AssetTransactionViewModel rows and hands them to UserDetailAssetsSectionViewModel, which
 * filters and sorts them for UserDetailAssetsView. Entity events for AssetTransaction keep the
 * rows and the header count current after the first load. The module creates the three commands in
 * OnImportsSatisfied, so they are in place before InitializeAync and StartAsync run. The header
 * holds a count of active transactions that EvaluateCount recomputes.
 */
using Welvinex;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Welvinex.Server.Exceptions;
using Welvinex.Web.Api.Models;
using Manager.Modules;
using Manager.Services;
using Manager.Views;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Manager.ViewModels
{
    /// <summary>
    /// Each resolution yields a new instance (NonShared), so every opened user detail gets its own
    /// list and header. The module reads User in almost every method, so it must be initialized
    /// with a member before StartAsync or any command runs.
    /// </summary>
    [Export(typeof(IUserDetailSectionModule))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserAssetsSectionModule : UserDetailSectionModuleBase
    {

        #region Properties

        [Import]
        private UserDetailAssetsSectionViewModel ViewModel { get; set; }

        [Import]
        private SharedFunctionsModule UserHelper { get; set; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Disabled for a deleted member. A null User is allowed, because the null-conditional
        /// check yields null and not true. The parameter must also be a transaction row, since the
        /// handler needs its AssetId.
        /// </summary>
        private bool OnCanAssetCheckInCommand(object param)
        {
            if (User?.IsDeleted == true)
            {
                return false;
            }

            return param is AssetTransactionViewModel;
        }

        /// <summary>
        /// Asks for confirmation, naming the asset type and number, and calls the check-in service
        /// only on an affirmative answer. This method does not change the list itself.
        /// </summary>
        private async void OnAssetCheckInCommand(object param)
        {
            if (param is AssetTransactionViewModel model)
            {
                try
                {
                    var assetTypeName = model.AssetTypeName;
                    var assetNumber = model.AssetNumber.ToString();
                    var message = string.Format(Loc("WARNING_CHECK_IN_ASSET"), assetTypeName, assetNumber);
                    var result = await DetailMessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.AffirmativeAndNegative);

                    if (result == ManagerMessageDialogResult.Affirmative)
                    {
                        await CurrentService.AssetCheckInAsync(model.AssetId);
                    }
                }
                catch (AssetException exception)
                {
                    // Asset errors carry an ErrorCode that is localized and set into a generic
                    // failure text. Any other exception goes to the generic exception dialog.
                    var errorString = LocalizationService.Loc(exception.ErrorCode);
                    var detailMessage = string.Format(LocalizationService.Loc("ERROR_ASSET_HANDLING_FAILED"), errorString);

                    await DetailMessageService.ShowErrorMessageAsync(detailMessage);
                }
                catch (Exception exception)
                {
                    await DetailMessageService.ShowExceptionMessageAsync(exception);
                }
            }
        }

        /// <summary>
        /// Only a deleted member blocks this; the parameter is ignored.
        /// </summary>
        private bool OnCanCheckInAllCommand(object param)
        {
            if (User?.IsDeleted == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks in every asset held by the member in one service call, after a single
        /// confirmation.
        /// </summary>
        private async void OnCheckInAllCommand(object param)
        {
            try
            {
                var message = Loc("WARNING_CHECK_IN_ALL_ASSETS");
                var result = await DetailMessageService.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.AffirmativeAndNegative);

                if (result == ManagerMessageDialogResult.Affirmative)
                {
                    // The working indicator is closed in the finally block, so a failing service
                    // call never leaves it open. The exception then reaches the outer catch and is
                    // shown.
                    var workingController = await DetailMessageService.ShowWorkingAsync();

                    try
                    {
                        await CurrentService.AssetCheckInByUserAsync(User.Id);
                    }
                    finally
                    {
                        await workingController.CloseAsync();
                    }
                }
            }
            catch (Exception exception)
            {
                await DetailMessageService.ShowExceptionMessageAsync(exception);
            }
        }

        /// <summary>
        /// Same rule as the other commands: unavailable only for a deleted member.
        /// </summary>
        private bool OnCanCheckOutCommand(object param)
        {
            if (User?.IsDeleted == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The whole check-out dialog and service call are delegated to the shared helper, which is
        /// given this module's message service.
        /// </summary>
        private async void OnCheckOutCommand(object param)
        {
            try
            {
                await UserHelper.AssetCheckOutDialogAsync(User.Id, DetailMessageService);
            }
            catch (Exception exception)
            {
                await ShowErrorMessageAsync(exception);
            }
        }

        #endregion

        #region UserDetailSectionModuleBase Implementation

        public override object View
        {
            get { return ViewModel.View; }
        }

        /// <summary>
        /// The header count is computed here, before StartAsync loads any rows. The base call comes
        /// first because it receives the member that EvaluateCount reads.
        /// </summary>
        public override async Task InitializeAync(IUserMemberViewModel user)
        {
            await base.InitializeAync(user);
            await EvaluateCount();
        }

        /// <summary>
        /// Loads every transaction of the member, active and checked in alike. OnFilter decides
        /// later which ones are visible.
        /// </summary>
        public override async Task StartAsync()
        {
            var filters = Filter.CreateSingle("UserId", User.Id, Op.Equals);

            (filters as FilterSet).Includes.Add("Asset");
            // The "Asset" include asks for the related asset with each transaction, because
            // AssetNumber is read from transaction.Asset.
            var transactions = await CurrentService.AssetTransactionGetAsync(filters);
            var viewModels = transactions.Select(transaction =>
            {
                // When no asset came back, AssetNumber falls back to 0 instead of throwing.
                // CheckOutTime is taken from the transaction's CreatedTime, and operators are
                // looked up only for ids that are set.
                var viewModel = new AssetTransactionViewModel()
                {
                    AssetId = transaction.AssetId,
                    AssetTypeId = transaction.AssetTypeId,
                    AssetTypeName = transaction.AssetTypeName,
                    AssetNumber = transaction.Asset?.Number ?? 0,
                    CheckInTime = transaction.CheckInTime,
                    CheckOutTime = transaction.CreatedTime,
                    IsActive = transaction.IsActive,
                    Id = transaction.Id
                };

                if (transaction.CheckedInById.HasValue)
                {
                    viewModel.CheckedInBy = UserOperatorLocator.TryGetViewModel(transaction.CheckedInById.Value);
                }

                if (transaction.CreatedById.HasValue)
                {
                    viewModel.CheckedOutBy = UserOperatorLocator.TryGetViewModel(transaction.CreatedById.Value);
                }

                return viewModel;
            });

            ViewModel.InitFrom(viewModels);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Reacts to AssetTransaction events only. Transactions of other members are dropped first,
        /// so an event about another user changes neither the rows nor the header.
        /// </summary>
        protected override void OnEntityEvent(object sender, IEntityEventArgs e)
        {
            base.OnEntityEvent(sender, e);

            if (e is EntityEventArgs<AssetTransaction> eventArgs)
            {
                var userId = User.Id;
                var transactions = eventArgs.AddedItems.Where(item => item.UserId == userId).ToList();

                // New transactions become new rows, with only the check-out operator resolved,
                // since a freshly added transaction has no check-in data copied here.
                if (e.Type == EntityEventType.Added)
                {
                    foreach (var transaction in transactions)
                    {
                        var viewModel = new AssetTransactionViewModel(transaction);

                        if (transaction.CreatedById.HasValue)
                        {
                            viewModel.CheckedOutBy = UserOperatorLocator.TryGetViewModel(transaction.CreatedById.Value);
                        }

                        ViewModel.Add(viewModel);
                    }
                }
                else if (e.Type == EntityEventType.Updated)
                {
                    // Updated transactions are matched to existing rows by Id. The fields a
                    // check-in changes are then copied: IsActive, CheckInTime and the check-in
                    // operator.
                    foreach (var added in transactions)
                    {
                        var model = ViewModel.Items.Where(x => x.Id == added.Id).FirstOrDefault();

                        if (model == null)
                        {
                            model = new AssetTransactionViewModel(added);

                            if (added.CreatedById.HasValue)
                            {
                                model.CheckedOutBy = UserOperatorLocator.TryGetViewModel(added.CreatedById.Value);
                            }
                        }

                        // Setting IsActive raises a change notification, and live filtering on
                        // that property lets a checked-in row drop out of the default view without
                        // a Refresh.
                        model.IsActive = added.IsActive;
                        model.CheckInTime = added.CheckInTime;

                        if (added.CheckedInById.HasValue)
                        {
                            model.CheckedInBy = UserOperatorLocator.TryGetViewModel(added.CheckedInById.Value);
                        }
                    }
                }

                if (transactions.Count > 0)
                {
                    // The handler is synchronous, so the recount is started without being awaited.
                    // The empty continuation discards its outcome. It runs only when at least one
                    // transaction belonged to this member.
                    EvaluateCount().ContinueWith(x => { });
                }
            }
        }

        /// <summary>
        /// Sets the icon and a header without a count, then wires the three commands into the list
        /// view model, pairing each can-execute check with its handler.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            IconResource = "appbar_controller_xbox";
            Header = LocalizationService.LocUpper("ASSET_PLURAL");
            ViewModel.AssetCheckInCommand = new SimpleCommand<object, object>(OnCanAssetCheckInCommand, OnAssetCheckInCommand);
            ViewModel.CheckInAllCommand = new SimpleCommand<object, object>(OnCanCheckInAllCommand, OnCheckInAllCommand);
            ViewModel.CheckOutCommand = new SimpleCommand<object, object>(OnCanCheckOutCommand, OnCheckOutCommand);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Counts only the member's active transactions (IsActive true), i.e. assets still checked
        /// out. For example, a title "ASSETS" and a count of 3 give the header "ASSETS (3)".
        /// </summary>
        private async Task EvaluateCount()
        {
            var filters = new List<Filter>
            {
                new Filter("UserId", User.Id, Op.Equals),
                new Filter("IsActive", true, Op.Equals)
            };

            var count = await CurrentService.EntityCountAsync<AssetTransaction>(filters);
            var title = LocUpper("ASSET_PLURAL");

            Header = string.Format("{0} ({1})", title, count);
        }

        #endregion
    }

    /// <summary>
    /// Holds the rows shown by UserDetailAssetsView. It decides which rows are visible from two
    /// flags and orders them by descending Id.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserDetailAssetsSectionViewModel : ItemsListViewModelBaseOfType<AssetTransactionViewModel, UserDetailAssetsView>, IPartImportsSatisfiedNotification
    {

        #region Fields

        /// <summary>
        /// Backing fields for the visibility flags that OnFilter reads.
        /// </summary>
        private bool showCheckedIn;
        private bool showCheckedOut;
        private IExecutionChangedAwareCommand assetCheckInCommand;
        private IExecutionChangedAwareCommand checkInAllCommand;
        private IExecutionChangedAwareCommand checkOutCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// By default only checked-out (active) transactions are shown, and checked-in history is
        /// hidden.
        /// </summary>
        [ImportingConstructor]
        public UserDetailAssetsSectionViewModel(UserDetailAssetsView view)
            : base(view)
        {
            ShowCheckedIn = false;
            ShowCheckedOut = true;
        }

        #endregion

        #region Properties

        public bool ShowCheckedIn
        {
            get { return showCheckedIn; }
            set { SetProperty(ref showCheckedIn, value); }
        }

        public bool ShowCheckedOut
        {
            get { return showCheckedOut; }
            set { SetProperty(ref showCheckedOut, value); }
        }

        [IgnorePropertyModification]
        public virtual IExecutionChangedAwareCommand AssetCheckInCommand
        {
            get { return assetCheckInCommand; }
            set { SetProperty(ref assetCheckInCommand, value); }
        }

        [IgnorePropertyModification]
        public virtual IExecutionChangedAwareCommand CheckInAllCommand
        {
            get { return checkInAllCommand; }
            set { SetProperty(ref checkInAllCommand, value); }
        }

        [IgnorePropertyModification]
        public virtual IExecutionChangedAwareCommand CheckOutCommand
        {
            get { return checkOutCommand; }
            set { SetProperty(ref checkOutCommand, value); }
        }

        #endregion

        #region Overrides


        /// <summary>
        /// OnFilter reads both flags, so the view is refreshed whenever either of them changes.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            if (args.PropertyName == "ShowCheckedIn" || args.PropertyName == "ShowCheckedOut")
            {
                Refresh();
            }
        }

        /// <summary>
        /// The two flags combine as a union. Active rows pass when ShowCheckedOut is set, inactive
        /// rows pass when ShowCheckedIn is set, so both set shows everything and neither shows
        /// nothing. Objects that are not transaction rows are left to the base filter.
        /// </summary>
        protected override bool OnFilter(object obj)
        {
            if (obj is AssetTransactionViewModel transactionModel)
            {
                if (ShowCheckedOut && transactionModel.IsActive)
                    return true;

                if (ShowCheckedIn && !transactionModel.IsActive)
                    return true;

                return false;
            }

            return base.OnFilter(obj);
        }

        /// <summary>
        /// Rows with a higher Id are listed first. IsActive is registered for live filtering so a
        /// row is re-filtered when only that property changes.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ItemsView.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Descending));
            LiveShapingView.IsLiveFiltering = true;
            LiveShapingView.LiveFilteringProperties.Add("IsActive");
        }

        #endregion
    }

    /// <summary>
    /// One row per asset transaction. Only IsActive raises change notifications; the other
    /// properties are plain auto-properties set before or outside display.
    /// </summary>
    public class AssetTransactionViewModel : ViewModel
    {
        #region Fields

        private bool isActive;

        #endregion

        #region Constructors

        public AssetTransactionViewModel()
        {
        }

        /// <summary>
        /// Copies the entity's scalar fields and leaves AssetNumber and both operator references at
        /// their defaults, which callers fill in where they need them.
        /// </summary>
        public AssetTransactionViewModel(AssetTransaction entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }

            Id = entity.Id;
            AssetTypeId = entity.AssetTypeId;
            AssetId = entity.AssetId;
            AssetTypeName = entity.AssetTypeName;
            CheckInTime = entity.CheckInTime;
            CheckOutTime = entity.CreatedTime;
            IsActive = entity.IsActive;
        }

        #endregion

        #region Properties

        public int Id { get; set; }
        public int AssetTypeId { get; set; }
        public int AssetId { get; set; }
        public string AssetTypeName { get; set; }
        public int AssetNumber { get; set; }
        public DateTime? CheckInTime { get; set; }
        public DateTime CheckOutTime { get; set; }
        public IUserOperatorViewModel CheckedInBy { get; set; }
        public IUserOperatorViewModel CheckedOutBy { get; set; }
        /// <summary>
        /// Goes through SetProperty because the list's live filtering watches this property.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set { SetProperty(ref isActive, value); }
        }

        #endregion
    }
}
