using System;
using System.Linq;
using System.Threading.Tasks;

namespace CoreLib
{
    /// <summary>
    /// Parallel helpers.
    /// </summary>
    public static class ParallelEx
    {
        /// <summary>
        /// Invokes every handler of the event in parallel and waits for all of them.
        /// </summary>
        /// <exception cref="AggregateException">One or more handlers threw.</exception>
        public static void ParallelInvoke<T>(object sender, EventHandler<T> handler, T args)
        {
            Parallel.ForEach(handler.GetInvocationList().Cast<EventHandler<T>>(), h => h(sender, args));
        }
    }
}
