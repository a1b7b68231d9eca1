/*
 * Holds the login form state: user name, password, status text and server connection state. User
 * name and password are checked against their annotations through SetPropertyAndValidate. The
 * three commands have public setters and are not created here; OnResetCommands asks whichever are
 * assigned to re-query whether they can run.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using SharedLib;
using SharedLib.ViewModels;
using Manager.Services;
using Manager.Views;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model for the login view.
    /// </summary>
    [Export(typeof(LoginViewModel))]
    public class LoginViewModel : SelectViewModelBaseOfType<IRemoteWelvinexService, LoginView>, ILoginViewModel
    {
        private string status;
        private string userName;
        private string stringPassword;
        private ServerConnectionStates connectionStatus;

        [ImportingConstructor]
        public LoginViewModel(LoginView view) : base(view)
        {
        }

        [Import]
        public ConfigurationService ConfigurationService { get; private set; }

        public SkinInterfaces.IExecutionChangedAwareCommand ConfigureCommand { get; set; }

        public SkinInterfaces.IExecutionChangedAwareCommand LoginCommand { get; set; }

        public SkinInterfaces.IExecutionChangedAwareCommand CancelCommand { get; set; }

        /// <summary>
        /// Both credentials are required and limited to 25 characters.
        /// </summary>
        [Required]
        [StringLength(25)]
        public string Username
        {
            get { return this.userName; }
            set
            {
                SetPropertyAndValidate(ref this.userName, value);
            }
        }

        [Required]
        [StringLength(25)]
        public string Password
        {
            get { return this.stringPassword; }
            set
            {
                SetPropertyAndValidate(ref this.stringPassword, value);
            }
        }

        public string Status
        {
            get { return this.status; }
            set
            {
                SetProperty(ref this.status, value);
            }
        }

        /// <summary>
        /// Also false while either credential is null, empty or whitespace, whatever the base
        /// validation reports.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return base.IsValid && !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password);
            }
        }

        public ServerConnectionStates ConnectionStatus
        {
            get { return this.connectionStatus; }
            // Assigns the value and raises the notification directly on every set, without going
            // through SetProperty or validation.
            set
            {
                this.connectionStatus = value;
                this.RaisePropertyChanged("ConnectionStatus");
            }
        }

        /// <summary>
        /// The null-conditional calls skip any command that has not been assigned.
        /// </summary>
        protected override void OnResetCommands()
        {
            LoginCommand?.RaiseCanExecuteChanged();
            ConfigureCommand?.RaiseCanExecuteChanged();
            CancelCommand?.RaiseCanExecuteChanged();
        }
    }
}
