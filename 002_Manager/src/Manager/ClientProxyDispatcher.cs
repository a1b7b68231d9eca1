/*
 * Adds nothing to ProxyDispatcher; its constructor just forwards the parent dispatcher and
 * destination id.
 */
using SharedLib.Dispatcher;

namespace Manager
{
    public class ClientProxyDispatcher : ProxyDispatcher
    {
        #region ctor

        public ClientProxyDispatcher(MessageDispatcherBase parent, int destId)
            : base(parent, destId)
        {
        }

        #endregion
    }
}
