/*
 * Passes the UserStateChangeEventArgs from parameter slot 1 to the service, raising started
 * beforehand and completed once the service call returns.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class UserStateChangeEvOp : ManagerBaseOp
    {
        public UserStateChangeEvOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            UserStateChangeEventArgs e = GetParameterAt<UserStateChangeEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
