/*
 * Forwards one HostPropertiesChangedEventArgs from parameter slot 1 to the service between started
 * and completed; an exception during processing leaves completion unraised.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class HostPropertiesEvOp : ManagerBaseOp
    {
        public HostPropertiesEvOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            HostPropertiesChangedEventArgs e = GetParameterAt<HostPropertiesChangedEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
