using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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

        /// <summary>
        /// Runs the body for every item, at most the given number at a time.
        /// </summary>
        public static Task ForEachAsync<T>(this IEnumerable<T> source, int degreeOfParallelism, Func<T, Task> body)
        {
            return Task.WhenAll(Partitioner.Create(source).GetPartitions(degreeOfParallelism).Select(partition => Task.Run(async () =>
            {
                using (partition)
                {
                    while (partition.MoveNext())
                        await body(partition.Current);
                }
            })));
        }
    }
}
