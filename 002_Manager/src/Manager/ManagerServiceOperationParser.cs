/*
 * Turns ServiceToManOperation commands into typed operation objects by reading the operation code
 * from the first parameter; on a match it stores a new operation built from the command in
 * cmd.Operation and returns true, otherwise it returns false and leaves Operation unset.
 */
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Manager.Operations;

namespace Manager
{
    public class ManagerServiceOperationParser : CommandParserBase
    {
        public override bool TryParse(IDispatcherCommand cmd)
        {
            // Commands of any other type are rejected without looking at their parameters.
            if (cmd.Type != CommandType.ServiceToManOperation)
                return false;

            // Assumes ParamsArray has at least one element; for example, a command whose first
            // parameter is UserBalanceChanged gets a UserBalanceEventOp.
            switch ((ServiceToManagerOpType)(cmd.ParamsArray[0]))
            {
                case ServiceToManagerOpType.EventBatch:
                    cmd.Operation = new EventBatchOp(cmd);
                    return true;

                case ServiceToManagerOpType.ClientEvent:
                    cmd.Operation = new HostEventOp(cmd);
                    return true;

                case ServiceToManagerOpType.ClientProperties:
                    cmd.Operation = new HostPropertiesEvOp(cmd);
                    return true;

                case ServiceToManagerOpType.UserProfileChange:
                    cmd.Operation = new UserProfileChangeEvOp(cmd);
                    return true;

                case ServiceToManagerOpType.UserStateChange:
                    cmd.Operation = new UserStateChangeEvOp(cmd);
                    return true;

                case ServiceToManagerOpType.LicenseReservationChange:
                    cmd.Operation = new LicenseReservationChangeEvOp(cmd);
                    return true;

                case ServiceToManagerOpType.LogChange:
                    cmd.Operation = new LogChangeEventOp(cmd);
                    return true;

                case ServiceToManagerOpType.UserBalanceChanged:
                    cmd.Operation = new UserBalanceEventOp(cmd);
                    return true;

                case ServiceToManagerOpType.UserSessionChanged:
                    cmd.Operation = new UserSessionChangedEventOp(cmd);
                    return true;

                case ServiceToManagerOpType.EntityCollectionChange:
                    cmd.Operation = new EntityEventOp(cmd);
                    return true;
            }

            // Any code without a case above, including values outside the enum, ends here and
            // yields false.
            return false;
        }
    }
}
