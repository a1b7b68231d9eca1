using System.Collections.Generic;
using SharedLib.Dispatcher;

namespace Manager.Services
{
    public static class ServiceDispatcherRouter
    {
        public static Dictionary<IMessageDispatcher, WelvinexService> map =
            new Dictionary<IMessageDispatcher, WelvinexService>();

        public static WelvinexService Get(IMessageDispatcher dispatcher)
        {
            return map[dispatcher];
        }

        public static void Set(WelvinexService service, IMessageDispatcher dispatcher)
        {
            map.Add(dispatcher, service);
        }
    }
}
