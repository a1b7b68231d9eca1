/*
 * Handles a single host event: raises started, hands the HostIdEventArgs in parameter slot 1 to
 * the service, then raises completed.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class HostEventOp : ManagerBaseOp
    {
        public HostEventOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            HostIdEventArgs e = GetParameterAt<HostIdEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
