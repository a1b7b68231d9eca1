namespace Manager.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using Manager.Views;
    using SharedLib;
    using SharedLib.ViewModels;
    using SkinInterfaces;

    /// <summary>
    /// The users who logged out, for the operator to follow up on.
    /// </summary>
    [Export]
    public class UserLogoutsViewModel : SelectViewModelBase<UserLogoutViewModel, UserLogoutView>
    {
        [ImportingConstructor]
        public UserLogoutsViewModel(UserLogoutView view) : base(view)
        {
        }

        public IExecutionChangedAwareCommand EditCommand { get; set; }

        protected override void OnResetCommands()
        {
            base.OnResetCommands();
            EditCommand?.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// A user who logged out of a host, with the commands to follow up.
    /// </summary>
    public class UserLogoutViewModel : PropertyChangedBase
    {
        public int UserId { get; set; }

        public UserMemberViewModel User { get; set; }

        public IHostViewModel Host { get; set; }

        public int Slot { get; set; }

        public DateTime Time { get; set; }

        public IExecutionChangedAwareCommand PayCommand { get; set; }

        public IExecutionChangedAwareCommand EditCommand { get; set; }

        public IExecutionChangedAwareCommand DismissCommand { get; set; }

        public IExecutionChangedAwareCommand CheckInCommand { get; set; }
    }
}
