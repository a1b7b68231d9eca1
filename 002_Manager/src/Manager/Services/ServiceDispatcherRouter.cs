/*
 * Keeps a process-wide map from each message dispatcher to its WelvinexService, and Get and Set
 * lock the dictionary. Set throws for a dispatcher already added, and Get throws
 * KeyNotFoundException for one never added.
 */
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
            lock (map)
                return map[dispatcher];
        }

        public static void Set(WelvinexService service, IMessageDispatcher dispatcher)
        {
            lock (map)
                map.Add(dispatcher, service);
        }
    }
}
