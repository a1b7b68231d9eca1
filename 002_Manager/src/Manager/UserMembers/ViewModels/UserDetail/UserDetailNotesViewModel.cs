/*
 * Shows a member's notes in a user detail section and lets an operator add, edit and delete them.
 * UserDetailNotesModule loads the notes through CurrentService, builds UserNoteViewModel rows with
 * operator names and the edit and delete commands, and hands them to UserDetailNotesViewModel for
 * display sorted by creation time. Adding and editing open a UserNoteEditViewModel inside a flyout
 * and wait until the editor signals that it is done. After an add or delete the header count is
 * fetched again from the service.
 */
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using Manager.Modules;
using Manager.Services;
using Manager.Views;
using MahApps.Metro.Controls;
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
using System.Windows;
using System.Windows.Data;

namespace Manager.ViewModels
{
    /// <summary>
    /// A new instance per resolution. The member must be set through InitializeAync before the
    /// commands or StartAsync use User.
    /// </summary>
    [Export(typeof(IUserDetailSectionModule))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UserDetailNotesModule : UserDetailSectionModuleBase
    {
        #region Locals

        /// <summary>
        /// The edit and delete commands are attached to each note row by UpdateModel. Only the add
        /// command is given to the list view model.
        /// </summary>
        private IExecutionChangedAwareCommand editCommand;
        private IExecutionChangedAwareCommand deleteCommand;
        private IExecutionChangedAwareCommand addCommand;

        #endregion

        #region Properties

        [Import]
        private UserDetailNotesViewModel ViewModel { get; set; }

        #endregion

        #region Event Handlers

        private bool OnCanDeleteCommand(object param)
        {
            if (User?.IsDeleted == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes only after confirmation. The row is removed locally and the count refreshed only
        /// after the service call succeeds. Errors are shown as the exception's message text.
        /// </summary>
        private async void OnDeleteCommand(object param)
        {
            try
            {
                var model = param as UserNoteViewModel;
                var result = await DetailMessageService.ShowDeleteMessageAsync();

                if (result == ManagerMessageDialogResult.Affirmative)
                {
                    await CurrentService.UserNoteRemoveAsync(model.Id);
                    ViewModel.Remove(model);
                    await EvaluateCount();
                }
            }
            catch (Exception exception)
            {
                await DetailMessageService.ShowErrorMessageAsync(exception.Message);
            }
        }

        private bool OnCanEditCommand(object param)
        {
            if (User?.IsDeleted == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens a fresh editor from the composition container in a flyout, filled from the
        /// selected row.
        /// </summary>
        private async void OnEditCommand(object param)
        {
            var noteEditModel = CompositionService.GetExportedValue<UserNoteEditViewModel>();
            var flyout = CreateFlyout();

            try
            {
                DetailFlyoutService.Flyouts.Add(flyout);
                noteEditModel.ViewCore.Margin = new Thickness(25, 25, 25, 25);
                flyout.Content = noteEditModel.View;

                // Binding the flyout's IsOpen to the editor's IsOpen lets the editor close the
                // flyout by changing its own property.
                Binding b = new Binding("IsOpen")
                {
                    Source = noteEditModel,
                };
                flyout.SetBinding(Flyout.IsOpenProperty, b);
                noteEditModel.IsOpen = true;

                var noteModel = param as UserNoteViewModel;
                noteEditModel.FromSource(noteModel);

                // Suspends until the editor signals completion. Nothing is saved unless the editor
                // reports IsAccepted.
                await noteEditModel.WaitEvent.WaitAsync();

                // The editor's result is turned into an entity and sent as an update. The original
                // row is then refreshed from that entity with UpdateModel, so the list shows the
                // saved values without a reload.
                if (noteEditModel.IsAccepted)
                {
                    var postModel = noteEditModel.ToSource();
                    var entity = postModel.ToSource();

                    await CurrentService.UserNoteUpdateAsync(entity);
                    UpdateModel(noteModel, entity);
                }
            }
            catch (Exception exception)
            {
                await DetailMessageService.ShowExceptionMessageAsync(exception);
            }
        }

        private bool OnCanAddCommand(object param)
        {
            if (User?.IsDeleted == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flyout flow as editing, but the editor starts empty except for the member id.
        /// </summary>
        private async void OnAddCommand(object param)
        {
            var noteEditModel = CompositionService.GetExportedValue<UserNoteEditViewModel>();
            var flyout = CreateFlyout();

            try
            {
                DetailFlyoutService.Flyouts.Add(flyout);
                noteEditModel.ViewCore.Margin = new Thickness(25, 25, 25, 25);
                flyout.Content = noteEditModel.View;

                Binding b = new Binding("IsOpen");
                b.Source = noteEditModel;
                flyout.SetBinding(Flyout.IsOpenProperty, b);
                noteEditModel.IsOpen = true;
                // UserId is set so the new note is created for the member shown in this section.
                noteEditModel.UserId = User.Id;

                await noteEditModel.WaitEvent.WaitAsync();

                if (noteEditModel.IsAccepted)
                {
                    var noteModel = noteEditModel.ToSource();
                    var entity = noteModel.ToSource();

                    // The row is completed with UpdateModel only after the add call succeeds,
                    // which gives it the operators and commands, and only then is it added to the
                    // list and the count refreshed.
                    await CurrentService.UserNoteAddAsync(entity);
                    UpdateModel(noteModel, entity);

                    ViewModel.Add(noteModel);
                    await EvaluateCount();
                }
            }
            catch (Exception exception)
            {
                await DetailMessageService.ShowExceptionMessageAsync(exception);
            }
        }

        #endregion

        #region UserDetailSectionModuleBase Implementation

        public override object View
        {
            get { return ViewModel.View; }
        }

        /// <summary>
        /// The commands are created here, so they exist before StartAsync's CreateModel copies
        /// editCommand and deleteCommand into each row. The header starts without a count.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            IconResource = "appbar_notification";
            Header = LocUpper("NOTES");

            editCommand = new SimpleCommand<object, object>(OnCanEditCommand, OnEditCommand);
            deleteCommand = new SimpleCommand<object, object>(OnCanDeleteCommand, OnDeleteCommand);
            addCommand = new SimpleCommand<object, object>(OnCanAddCommand, OnAddCommand);

            ViewModel.AddCommand = addCommand;
        }

        private UserNoteViewModel CreateModel(UserNote entity)
        {
            var model = new UserNoteViewModel();

            UpdateModel(model, entity);
            return model;
        }

        /// <summary>
        /// Fills a row from the entity, resolves creator and modifier only when their ids are set,
        /// and attaches the shared edit and delete commands. The same method serves new rows,
        /// edited rows and freshly added notes.
        /// </summary>
        private void UpdateModel(UserNoteViewModel model, UserNote entity)
        {
            model.FromSource(entity);

            if (entity.CreatedById.HasValue)
            {
                model.CreatedBy = UserOperatorLocator.TryGetViewModel(entity.CreatedById.Value);
            }

            if (entity.ModifiedById.HasValue)
            {
                model.ModifiedBy = UserOperatorLocator.TryGetViewModel(entity.ModifiedById.Value);
            }

            model.EditCommand = editCommand;
            model.DeleteCommand = deleteCommand;
        }

        /// <summary>
        /// Loads all notes of the member and passes them on as rows built by CreateModel.
        /// </summary>
        public override async Task StartAsync()
        {
            var userNotes = await CurrentService.UserNoteGetAsync(User.Id);
            var viewModels = userNotes.Select(x => CreateModel(x));

            ViewModel.InitFrom(viewModels);
        }

        /// <summary>
        /// The count goes into the header during initialization, before any notes are loaded. The
        /// base call comes first because it receives the member.
        /// </summary>
        public override async Task InitializeAync(IUserMemberViewModel user)
        {
            await base.InitializeAync(user);
            await EvaluateCount();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Counts all notes of the member; there is no further filter. For example, a title "NOTES"
        /// and 5 notes give the header "NOTES (5)".
        /// </summary>
        private async Task EvaluateCount()
        {
            var filter = Filter.CreateSingle("UserId", User.Id, Op.Equals);
            var count = await CurrentService.EntityCountAsync<UserNote>(filter);
            var title = LocUpper("NOTES");

            Header = string.Format("{0} ({1})", title, count);
        }

        #endregion
    }

    /// <summary>
    /// List view model for the notes view. It only sets the order; filtering is left to the base
    /// class.
    /// </summary>
    [Export]
    public class UserDetailNotesViewModel : ItemsListViewModelBaseOfType<UserNoteViewModel, UserDetalNotesView>, IPartImportsSatisfiedNotification
    {
        #region Constructors

        [ImportingConstructor]
        public UserDetailNotesViewModel(UserDetalNotesView view)
            : base(view)
        {

        }

        #endregion

        #region Implementation

        /// <summary>
        /// Newest notes first, by CreatedTime. Live sorting is switched on so the order can follow
        /// changes to the rows.
        /// </summary>
        public void OnImportsSatisfied()
        {
            ItemsView.SortDescriptions.Add(new SortDescription("CreatedTime", ListSortDirection.Descending));
            LiveShapingView.IsLiveSorting = true;
        }

        #endregion
    }
}
