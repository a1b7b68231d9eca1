/*
 * Forwards one LicenseReservationEventArgs from parameter slot 1 to the service, raising started
 * first and completed only after processing returns normally.
 */
using ServerService;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class LicenseReservationChangeEvOp : ManagerBaseOp
    {
        public LicenseReservationChangeEvOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            LicenseReservationEventArgs e = GetParameterAt<LicenseReservationEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
