/*
 * Single user-balance event: raises started, passes the UserBalanceEventArgs in parameter slot 1
 * to the service, then raises completed.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class UserBalanceEventOp : ManagerBaseOp
    {
        public UserBalanceEventOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            var e = GetParameterAt<UserBalanceEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
