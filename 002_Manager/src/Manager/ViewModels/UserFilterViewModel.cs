/*
 * Keeps the user list and the selected user for the manager screens. After imports it shows the
 * user locator's list. Selecting a user updates CurrentUserId, and a change to a different id
 * counts that user's high-severity notes on the connected service to set HasRedNotes, cancelling
 * any earlier count still in progress. It also offers editing the selected user and adding a new
 * one, after which the configured NewUserAction may start a deposit or an edit. Errors from edit
 * and add are shown through the message service rather than thrown.
 */
using Welvinex.DAL.Entities;
using Manager.Services;
using Manager.Views;
using Manager.Modules;
using ServerService;
using SharedLib;
using SharedLib.ViewModels;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IdentityModel.Services;
using System.Linq.Expressions;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using SharedLib.Configuration;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class UserFilterViewModel : ItemsListViewModelBase<UserMemberViewModel, NullView>, IPartImportsSatisfiedNotification
    {
        #region Fields

        private int? currentUserId;
        private bool hasRedNotes;
        private IExecutionChangedAwareCommand addUserCommand;
        /// <summary>
        /// Token source of the latest note count; it is replaced on each selection change, so a
        /// stale result for an earlier user cannot overwrite HasRedNotes.
        /// </summary>
        private CancellationTokenSource RED_NOTE_CTS;

        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool singleUserSelected = true;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public UserFilterViewModel()
        {

        }

        #endregion

        #region Properties

        [Import]
        private IViewModelLocatorList<UserMemberViewModel> UserLocator
        {
            get;
            set;
        }

        [Import]
        private ManagerMessageService MessageService
        {
            get;
            set;
        }

        [Import]
        private SharedFunctionsModule UserHelper
        {
            get;
            set;
        }

        [Import]
        public UserSearchProvider SearchProvider
        {
            get;
            set;
        }

        [Import]
        private ServicesManagerService ServiceManager
        {
            get;
            set;
        }

        [Import]
        protected ConfigurationService ConfigurationService { get; private set; }

        public IExecutionChangedAwareCommand AddUserCommand
        {
            get
            {
                if (this.addUserCommand == null)
                    this.addUserCommand = new ClaimAwareCommand<object, object>(OnCanAddUserCommand, OnAddUserCommand);

                return this.addUserCommand;
            }
        }

        public int? CurrentUserId
        {
            get { return this.currentUserId; }
            set { SetProperty(ref this.currentUserId, value); }
        }

        public int? UserGroupId
        {
            get
            {
                // Null when no user is selected.
                return this.SelectedItem?.GroupId;
            }
        }

        public int? PointsBalance
        {
            get
            {
                // Returns 0 rather than null when no user is selected, even though the type allows
                // null.
                return this.SelectedItem != null ? this.SelectedItem.Points : 0;
            }
        }

        public bool HasRedNotes
        {
            get { return this.hasRedNotes; }
            private set { SetProperty(ref this.hasRedNotes, value); }
        }

        public bool SingleUserSelected
        {
            get { return this.singleUserSelected; }
            set { SetProperty(ref this.singleUserSelected, value); }
        }

        #endregion

        #region Commands

        protected override bool OnCanEditCommand(object parameter)
        {
            return base.OnCanEditCommand(parameter);
        }

        /// <summary>
        /// async void, so nothing awaits it; any exception, including one from reading the selected
        /// user's UserId, is caught and shown through the message service.
        /// </summary>
        protected override async void OnEditCommand(object parameter)
        {
            try
            {
                int userId = this.SelectedItem.UserId;

                await this.UserHelper.UserEditAsync(userId, true);
            }
            catch (Exception ex)
            {
                await this.MessageService.ShowExceptionMessageAsync(ex);
            }
        }

        protected virtual bool OnCanAddUserCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// ClaimsPrincipalPermission demands that the current principal hold the Add operation on
        /// the User resource.
        /// </summary>
        [ClaimsPrincipalPermission(SecurityAction.Demand, Resource = "User", Operation = "Add")]
        protected virtual async void OnAddUserCommand(object param)
        {
            // A null result means no user was created, and nothing further happens.
            var newUser = await this.UserHelper.UserCreateAsync();

            if (newUser != null)
            {
                // Selecting the new user first also starts the red-note check for it.
                SelectedItem = newUser;

                var managerConfig = this.ConfigurationService.GetConfiguration();
                if (managerConfig != null)
                {
                    try
                    {
                        // With no configuration, or a NewUserAction other than these two cases,
                        // the new user is only selected.
                        switch (managerConfig.NewUserAction)
                        {
                            case NewUserAction.DepositMoney:
                                // Start user deposit.
                                await this.UserHelper.UserDepositAsync(newUser.Id);
                                break;
                            case NewUserAction.EditUser:
                                // Start user edit.
                                await this.UserHelper.UserEditAsync(newUser.Id, false);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        await this.MessageService.ShowExceptionMessageAsync(ex);
                    }
                }
            }
        }

        /// <summary>
        /// A null id clears the selection; otherwise the user is looked up in the locator by id.
        /// </summary>
        public void SelectUser(int? userId)
        {
            if (userId != null)
                this.SelectedItem = this.UserLocator.TryGetViewModel(userId.Value);
            else
                this.SelectedItem = null;
        }

        /// <summary>
        /// async void override: runs the base handling first, then publishes the new id and
        /// refreshes HasRedNotes.
        /// </summary>
        protected override async void OnSelectedItemChangedCompleted(UserMemberViewModel newItem, UserMemberViewModel oldItem)
        {
            base.OnSelectedItemChangedCompleted(newItem, oldItem);

            int? newItemId = newItem?.Id;
            int? oldItemId = oldItem?.Id;

            this.CurrentUserId = newItemId;

            // Cancellation and every other exception are swallowed below, so a failed count leaves
            // HasRedNotes at false.
            try
            {
                // Re-selecting the same id leaves HasRedNotes and any running count alone.
                if (newItemId != oldItemId)
                {
                    // Cleared at once so the previous user's flag never shows for the new user
                    // while the count runs.
                    this.HasRedNotes = false;

                    // Cancels the previous count's token; that count then throws at its
                    // ThrowIfCancellationRequested after its await and drops its result.
                    this.RED_NOTE_CTS?.Cancel();
                    this.RED_NOTE_CTS = new CancellationTokenSource();

                    var TOKEN = this.RED_NOTE_CTS.Token;

                    // The count is requested only when a user is selected and the current service
                    // is of the expected type and connected; otherwise HasRedNotes stays false.
                    if (this.CurrentUserId != null &&
                        this.ServiceManager.Current is WelvinexService service &&
                        service.IsConnected)
                    {
                        // Both conditions must hold, severity High and the selected user's id; two
                        // such notes give a count of 2 and HasRedNotes true.
                        var filters = new List<Filter>()
                        {
                            new Filter(nameof(UserNote.Sevirity),  NoteSeverity.High, Op.EqualTo),
                            new Filter(nameof(UserNote.UserId),  CurrentUserId, Op.EqualTo),
                        };

                        var redNoteCount = await service.EntityCountAsync<UserNote>(filters);

                        // If another selection happened during the await, this throws and the
                        // result is discarded.
                        TOKEN.ThrowIfCancellationRequested();

                        this.HasRedNotes = redNoteCount > 0;
                    }
                }
            }
            catch (OperationCanceledException) { }
            catch { }
        }

        #endregion

        #region Methods

        protected override void OnResetCommands()
        {
            base.OnResetCommands();

            // The getter creates AddUserCommand if needed, so it is never null here.
            this.AddUserCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region IPartImportsSatisfiedNotification Members

        public void OnImportsSatisfied()
        {
            // MEF calls this after imports are set; the user locator's list becomes the item
            // source.
            SetItemSource(this.UserLocator.ListSource);
        }

        #endregion
    }
}
