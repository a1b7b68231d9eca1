/*
 * Handles one user session change: the UserSessionChangedEventArgs in parameter slot 1 goes to the
 * service between started and completed notifications.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class UserSessionChangedEventOp : ManagerBaseOp
    {
        public UserSessionChangedEventOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            UserSessionChangedEventArgs e = GetParameterAt<UserSessionChangedEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
