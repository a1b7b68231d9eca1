/*
 * Base for manager operations: Service resolves, through ServiceDispatcherRouter and afresh on
 * every read, the service tied to this operation's dispatcher.
 */
using Manager.Services;
using SharedLib.Commands;
using SharedLib.Dispatcher;

namespace Manager.Operations
{
    public class ManagerBaseOp : IOperationBase
    {
        public ManagerBaseOp(IDispatcherCommand cmd) : base(cmd) { }

        #region Properties

        public WelvinexService Service => ServiceDispatcherRouter.Get(Dispatcher);

        #endregion
    }
}
