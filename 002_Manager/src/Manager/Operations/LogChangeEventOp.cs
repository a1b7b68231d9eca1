/*
 * Passes the LogChangeEventArgs in parameter slot 1 to the service, with started raised before and
 * completed after the service call.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class LogChangeEventOp : ManagerBaseOp
    {
        public LogChangeEventOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            LogChangeEventArgs e = GetParameterAt<LogChangeEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
