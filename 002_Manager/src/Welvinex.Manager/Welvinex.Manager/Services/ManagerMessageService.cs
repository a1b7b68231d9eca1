/*
 * Shows the Manager's dialogs through MahApps.Metro. The base class builds message, error,
 * confirmation, progress and input dialogs on the window held in ShellView, using localized texts
 * and one shared MetroDialogSettings, and the exported subclass gets that window injected by MEF.
 * After imports are satisfied, OnImportsSatisfied sets the shared settings' defaults, so ShellView
 * and those defaults must be in place before any dialog opens. Progress dialogs are handed out
 * wrapped in ProgressDialogControllerWrapper. Exception dialogs carry an ErrorMessageViewModel
 * that can close its own dialog and copy its text.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using CoreLib.Diagnostics;
using IntegrationLib;
using Manager.Views;
using SharedLib;
using SharedLib.Services;
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SkinInterfaces;

namespace Manager.Services
{
    /// <summary>
    /// Shows its dialogs on ShellView. ShellView and the imported LocalizationService must both be
    /// set before any method here is called.
    /// </summary>
    public abstract class ManagerMetroMessageServiceBase : MessageService
    {
        #region Properties

        [Import]
        protected LocalizationService LocalizationService { get; set; }

        [Import]
        protected CompositionService CompositionService { get; set; }

        #endregion

        #region Public Properties

        public virtual MetroWindow ShellView { get; set; }

        /// <summary>
        /// Created on first read and then reused. Each overload here that takes no settings passes
        /// this same instance, so changing it affects every later dialog of that kind.
        /// </summary>
        public MetroDialogSettings DialogSettings
        {
            get
            {
                if (this.settings == null)
                {
                    this.settings = new MetroDialogSettings();
                }

                return this.settings;
            }
        }

        #region Private Fields

        private MetroDialogSettings settings;
        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Routes the plain message through the base class's window-taking overload, with ShellView
        /// as the owner.
        /// </summary>
        public override void ShowMessage(string message)
        {
            base.ShowMessage(this.ShellView, message);
        }

        public void ShowError(string message)
        {
            this.ShowError(this.ShellView, message);
        }

        public void ShowError(Exception ex)
        {
            // A null exception is rejected before ToString is called on it.
            if (ex == null)
            {
                throw new ArgumentException("ex");
            }

            this.ShowError(ex.ToString());
        }

        public Task ShowOverlayAsync()
        {
            return this.ShellView.ShowOverlayAsync();
        }

        public Task HideOverlayAsync()
        {
            return this.ShellView.HideOverlayAsync();
        }

        /// <summary>
        /// Ok shows nothing and returns an already completed Ok result. ReservedGuest has its own
        /// message text. Any other failure puts its localized result text into the {0} of the
        /// generic login-failed template.
        /// </summary>
        public Task<ManagerMessageDialogResult> ShowLoginResultAsync(LoginResult result)
        {
            if (result != LoginResult.Ok)
            {
                if (result == LoginResult.ReservedGuest)
                {
                    string message = this.LocalizationService.Loc("LOGIN_RESULT_RESERVED_GUEST");
                    return this.ShowErrorMessageAsync(message);
                }

                string text = this.LocalizationService.Loc(result);
                var message2 = string.Format(this.LocalizationService.Loc("MESSAGE_USER_LOGIN_FAILED_WITH_RESULT"), text);
                return this.ShowErrorMessageAsync(message2);
            }

            return Task.FromResult(ManagerMessageDialogResult.Ok);
        }

        /// <summary>
        /// Same pattern for logout: only a result other than Ok opens an error dialog.
        /// </summary>
        public Task<ManagerMessageDialogResult> ShowLoginResultAsync(LogoutResult result)
        {
            if (result != LogoutResult.Ok)
            {
                string text = this.LocalizationService.Loc(result);
                var message = string.Format(this.LocalizationService.Loc("MESSAGE_USER_LOGOUT_FAILED_WITH_RESULT"), text);

                return this.ShowErrorMessageAsync(message);
            }

            return Task.FromResult(ManagerMessageDialogResult.Ok);
        }

        public Task<ManagerMessageDialogResult> ShowReservationResultAsync(UserReserveResult result)
        {
            if (result != UserReserveResult.Success)
            {
                string text = this.LocalizationService.Loc(result);
                string text2 = this.LocalizationService.Loc("MESSAGE_GUEST_RSERVATION_FAILED_WITH_RESULT");

                // When the result has no localized text, the enum value itself is formatted into
                // the template, so the placeholder shows the enum name instead of blank text.
                string message = string.IsNullOrWhiteSpace(text) ?
                    string.Format(text2, result) : string.Format(text2, text);

                return this.ShowErrorMessageAsync(message);
            }

            return Task.FromResult(ManagerMessageDialogResult.Ok);
        }

        public Task<ManagerMessageDialogResult> ShowMessageAsync(string title, string message)
        {
            return this.ShowMessageAsync(title, message, ManagerMessageDialogStyle.Info);
        }

        public Task<ManagerMessageDialogResult> ShowMessageAsync(string title, string message, ManagerMessageDialogStyle style)
        {
            return this.ShowMessageAsync(title, message, style, this.DialogSettings);
        }

        public async Task<ManagerMessageDialogResult> ShowMessageAsync(string title, string message,
            ManagerMessageDialogStyle style, MetroDialogSettings settings)
        {
            // The dialog is started through the window's Dispatcher, so it runs on the UI thread
            // whichever thread calls this.
            var dispatcher = this.ShellView.Dispatcher;
            // InvokeAsync yields an operation whose Result is the dialog's inner Task; awaiting
            // that Task waits until the user closes the dialog.
            var invoker = dispatcher.InvokeAsync<Task<ManagerMessageDialogResult>>(async () =>
             {
                 // Both casts map by underlying number, so ManagerMessageDialogStyle and
                 // ManagerMessageDialogResult have to keep the same values as MahApps'
                 // MessageDialogStyle and MessageDialogResult.
                 MessageDialogResult res = await DialogManager.ShowMessageAsync(ShellView, title, message, (MessageDialogStyle)style, settings);

                 return (ManagerMessageDialogResult)res;
             });

            return await invoker.Result;
        }

        public Task<ManagerMessageDialogResult> ShowDeleteMultipleMessageAsync(int itemsCount)
        {
            string title = this.LocalizationService.Loc("WARNING");
            // The count fills {0} of the localized question; for example, 3 gives the question
            // about deleting three items.
            string message = string.Format(this.LocalizationService.Loc("QUESTION_DELETE_MULTIPLE"), itemsCount);
            return this.ShowMessageAsync(title, message, ManagerMessageDialogStyle.OkAndCancel);
        }

        public Task<ManagerMessageDialogResult> ShowDeleteSingleMessageAsync(string itemName)
        {
            // A blank name, including whitespace only, throws before any dialog opens.
            if (string.IsNullOrWhiteSpace(itemName))
            {
                throw new ArgumentNullException("itemName");
            }

            string title = this.LocalizationService.Loc("WARNING");
            string message = string.Format(this.LocalizationService.Loc("QUESTION_DELETE_SINGLE"), itemName);
            return this.ShowMessageAsync(title, message, ManagerMessageDialogStyle.OkAndCancel);
        }

        public Task<ManagerMessageDialogResult> ShowDeleteMessageAsync()
        {
            string title = this.LocalizationService.Loc("WARNING");
            string message = this.LocalizationService.Loc("QUESTION_DELETE_ITEM");
            return this.ShowMessageAsync(title, message, ManagerMessageDialogStyle.OkAndCancel);
        }

        public Task<ManagerMessageDialogResult> ShowWarningMessageAsync(string message, ManagerMessageDialogStyle style = ManagerMessageDialogStyle.Info)
        {
            string title = this.LocalizationService.Loc("WARNING");
            return this.ShowMessageAsync(title, message, style);
        }

        public Task ShowExceptionMessageAsync(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }
            string localizedTitle = this.LocalizationService.Loc("ERROR");

            // FindResource throws when a key is missing from the application resources, and each
            // as-cast gives null if the resource has another type.
            var dialog = new CustomDialog()
            {
                Title = localizedTitle,
                Style = Application.Current.FindResource("NewCustomDialogStyle") as Style,
                ContentTemplate = Application.Current.FindResource("_ERROR_DIALOG_TEMPLATE") as DataTemplate
            };

            // The view model gets the dialog so its CloseCommand can hide that exact dialog. The
            // heading is the exception's Message and the body is its full ToString text, stack
            // trace included.
            var content = new ErrorMessageViewModel(this.ShellView)
            {
                Dialog = dialog,
                Title = ex.Message,
                Message = ex.ToString(),
            };

            dialog.Content = content;

            // The returned task covers showing the dialog; closing happens later through the view
            // model's CloseCommand.
            return DialogManager.ShowMetroDialogAsync(this.ShellView, dialog, this.DialogSettings);
        }

        public async Task<ManagerMessageDialogResult> ShowErrorMessageAsync(string message)
        {
            string title = this.LocalizationService.Loc("ERROR");
            return await this.ShowMessageAsync(title, message);
        }

        public Task<ManagerMessageDialogResult> ShowModificationsDetectedAsync()
        {
            string title = this.LocalizationService.Loc("MESSAGE_MODIFICATIONS_DETECTED");
            string message = this.LocalizationService.Loc("MESSAGE_SAVE_MODIFICATIONS");
            // OkCancelAndAuxiliary offers three buttons, so the result can be any of the three
            // matching ManagerMessageDialogResult values.
            return this.ShowMessageAsync(title, message, ManagerMessageDialogStyle.OkCancelAndAuxiliary, this.DialogSettings);
        }

        public async Task<ManagerMessageDialogResult> ShowUserLoggedInWarningAsync(bool multiple = false)
        {
            // The multiple flag picks the plural text. Both texts go out as an OK/Cancel warning,
            // so the caller learns whether to go on.
            string message = multiple ? this.LocalizationService.Loc("MESSAGE_USERS_LOGGED_IN")
                : this.LocalizationService.Loc("MESSAGE_USER_LOGGED_IN");

            return await this.ShowWarningMessageAsync(message, ManagerMessageDialogStyle.OkAndCancel);
        }

        public Task<IProgressDialogController> ShowWorkingAsync()
        {
            return this.ShowWorkingAsync(this.ShellView);
        }

        public Task<IProgressDialogController> ShowWorkingAsync(MetroWindow window)
        {
            if (window == null)
            {
                throw new ArgumentNullException("window");
            }

            string title = this.LocalizationService.Loc("MESSAGE_WORKING");
            string message = this.LocalizationService.Loc("MESSAGE_PLEASE_WAIT");
            // isCancelable is false, so this dialog has no cancel button and ends only when its
            // controller is closed.
            return this.ShowProgressAsync(title, message, false, this.DialogSettings);
        }

        public Task<IProgressDialogController> ShowGettingConfigurationAsync()
        {
            string title = this.LocalizationService.Loc("MESSAGE_GETTING_CONFIGURATION");
            string message = this.LocalizationService.Loc("MESSAGE_PLEASE_WAIT");
            return this.ShowProgressAsync(title, message, false, this.DialogSettings);
        }

        public Task<IProgressDialogController> ShowSettingConfigurationAsync()
        {
            string title = this.LocalizationService.Loc("MESSAGE_SETTING_CONFIGURATION");
            string message = this.LocalizationService.Loc("MESSAGE_PLEASE_WAIT");
            return this.ShowProgressAsync(title, message, false, this.DialogSettings);
        }

        public Task<IProgressDialogController> ShowProgressAsync(string title, string message, bool isCancelable)
        {
            return this.ShowProgressAsync(title, message, isCancelable, this.DialogSettings);
        }

        public async Task<IProgressDialogController> ShowProgressAsync(string title, string message, bool isCancelable, MetroDialogSettings settings)
        {
            // MahApps' controller is wrapped so callers depend only on IProgressDialogController.
            // The caller must close the dialog with CloseAsync.
            var controller = await DialogManager.ShowProgressAsync(this.ShellView, title, message, isCancelable, settings);
            return new ProgressDialogControllerWrapper(controller);
        }

        public async Task<T> ShowUserInputAsync<T>(string title, string message)
        {
            // Blank or null input yields default(T), for example 0 for int or null for string.
            // Other text goes through Convert.ChangeType, so "42" becomes 42 for int, while "abc"
            // throws FormatException.
            string result = await DialogManager.ShowInputAsync(this.ShellView, title, message, this.DialogSettings);
            if (string.IsNullOrWhiteSpace(result))
            {
                return default(T);
            }

            return (T)Convert.ChangeType(result, typeof(T));
        }

        public async Task<T> ShowUserInputAsync<T>(string title, string message, MetroDialogSettings settings)
        {
            // Same conversion as the overload above, but with settings from the caller instead of
            // the shared DialogSettings.
            string result = await DialogManager.ShowInputAsync(this.ShellView, title, message, settings);
            if (string.IsNullOrWhiteSpace(result))
            {
                return default(T);
            }

            return (T)Convert.ChangeType(result, typeof(T));
        }

        public Task ShowMetroDialogAsync(BaseMetroDialog dialog)
        {
            // Uses the dialog's own settings, not the shared DialogSettings.
            return this.ShellView.ShowMetroDialogAsync(dialog, dialog.DialogSettings);
        }

        public async Task HideMetroDialogAsync(BaseMetroDialog dialog)
        {
            // An InvalidOperationException raised while hiding is swallowed, so the task completes
            // normally; other exceptions still reach the caller.
            try
            {
                await this.ShellView.HideMetroDialogAsync(dialog, dialog.DialogSettings);
            }
            catch (InvalidOperationException)
            {
                /* Do nothing */
            }
        }

        #endregion
        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// MEF calls this after imports through the IPartImportsSatisfiedNotification that
        /// ManagerMessageService declares. It sets the shared defaults: focus on the affirmative
        /// button, no show or hide animation, and the inverted color scheme.
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
            this.DialogSettings.DefaultButtonFocus = MessageDialogResult.Affirmative;
            this.DialogSettings.AnimateShow = false;
            this.DialogSettings.AnimateHide = false;
            this.DialogSettings.ColorScheme = MetroDialogColorScheme.Inverted;
        }

        #endregion
    }

    /// <summary>
    /// Concrete MEF part, exported as itself, as IManagerMessageService and as IMessageService. Its
    /// only addition to the base class is the ShellView import.
    /// </summary>
    [Export]
    [Export(typeof(IManagerMessageService))]
    [Export(typeof(IMessageService))]
    public class ManagerMessageService : ManagerMetroMessageServiceBase, IPartImportsSatisfiedNotification, IManagerMessageService
    {
        [ImportingConstructor]
        public ManagerMessageService()
        {
        }

        #region Properties

        /// <summary>
        /// MEF fills this with the exported ShellView type, so this service's dialogs open over
        /// that window.
        /// </summary>
        [Import(typeof(ShellView))]
        public override MetroWindow ShellView
        {
            get;
            set;
        }

        #endregion
    }

    /// <summary>
    /// Adapts MahApps' ProgressDialogController to IProgressDialogController by forwarding each
    /// member to the wrapped controller.
    /// </summary>
    public class ProgressDialogControllerWrapper : IProgressDialogController
    {
        #region Constructors

        public ProgressDialogControllerWrapper(ProgressDialogController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            // Re-raises the controller's Canceled with the wrapper as sender, so handlers see the
            // object they were given rather than the inner controller.
            controller.Canceled += (sender, e) =>
            {
                Canceled?.Invoke(this, e);
            };

            Controller = controller;
        }

        #endregion
        #region Public Properties

        public bool IsCanceled
        {
            get { return Controller.IsCanceled; }
        }

        #endregion

        #region Public Methods

        public Task CloseAsync()
        {
            return Controller.CloseAsync();
        }

        public void SetIndeterminate()
        {
            Controller.SetIndeterminate();
        }

        public void SetMessage(string message)
        {
            Controller.SetMessage(message);
        }

        public void SetTitle(string title)
        {
            Controller.SetTitle(title);
        }

        #endregion

        #region Public Events

        public event EventHandler Canceled;

        #endregion

        #region Protected Properties

        protected ProgressDialogController Controller { get; set; }

        #endregion
    }

    /// <summary>
    /// Holds what the exception dialog shows, plus commands to close it and to copy its text. Title
    /// and Message raise change notification through SetProperty.
    /// </summary>
    public class ErrorMessageViewModel : PropertyChangedBase
    {
        #region Construcors

        public ErrorMessageViewModel(MetroWindow shell)
        {
            if (shell == null)
            {
                throw new ArgumentNullException("shell");
            }
            this.Shell = shell;
        }

        #endregion

        #region Private Fields

        private string title;
        private string message;

        #endregion

        #region Properties

        private MetroWindow Shell { get; set; }

        public BaseMetroDialog Dialog { get; set; }

        public string Title
        {
            get { return this.title; }
            set
            {
                this.SetProperty(ref this.title, value, "Title");
            }
        }

        public string Message
        {
            get { return this.message; }
            set
            {
                this.SetProperty(ref this.message, value, "Message");
            }
        }

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                return new SimpleCommand<object, object>(this.OnClose);
            }
        }

        public ICommand CopyCommand
        {
            get
            {
                return new SimpleCommand<object, object>(this.OnCopy);
            }
        }

        #endregion

        #region Private Methods

        private void OnClose(object param)
        {
            // Hides the dialog held in Dialog, which must be set beforehand. The returned task is
            // not awaited, so the command returns at once.
            DialogManager.HideMetroDialogAsync(this.Shell, this.Dialog);
        }

        private void OnCopy(object param)
        {
            // Any clipboard failure is traced and not rethrown, so pressing copy never throws out
            // of the command.
            try
            {
                Clipboard.SetText(this.Message);
            }
            catch (Exception ex)
            {
                TraceWriter.TraceException(ex);
            }
        }

        #endregion
    }
}
