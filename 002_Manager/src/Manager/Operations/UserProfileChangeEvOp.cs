/*
 * Forwards one UserProfileChangeEventArgs from parameter slot 1 to the service; started precedes
 * the call and completed follows only if no exception escapes.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class UserProfileChangeEvOp : ManagerBaseOp
    {
        public UserProfileChangeEvOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            UserProfileChangeEventArgs e = GetParameterAt<UserProfileChangeEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
