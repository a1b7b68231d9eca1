/*
 * Handles one entity event command: raises started, passes the IEntityEventArgs from parameter
 * slot 1 to the service, then raises completed unless processing throws.
 */
using Welvinex.DAL;
using SharedLib.Commands;

namespace Manager.Operations
{
    public class EntityEventOp : ManagerBaseOp
    {
        public EntityEventOp(IDispatcherCommand cmd) : base(cmd) { }

        public override void Execute()
        {
            RaiseStarted();

            IEntityEventArgs e = GetParameterAt<IEntityEventArgs>(1);

            Service.ProcessEventArgs(e);

            RaiseCompleted();
        }
    }
}
