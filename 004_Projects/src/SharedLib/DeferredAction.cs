using System;
using System.Threading;

namespace SharedLib
{
    /// <summary>
    /// Runs an action once after a delay; deferring it again restarts the delay. The action runs on the synchronization
    /// context it was created on, when there is one.
    /// </summary>
    public sealed class DeferredAction : IDisposable
    {
        private readonly Timer timer;

        private DeferredAction(Action action)
        {
            var context = SynchronizationContext.Current;
            timer = new Timer(_ =>
            {
                if (context != null)
                {
                    context.Post(__ => action(), null);
                }
                else
                {
                    action();
                }
            }, null, Timeout.Infinite, Timeout.Infinite);
        }

        public static DeferredAction Create(Action action)
        {
            return new DeferredAction(action ?? throw new ArgumentNullException(nameof(action)));
        }

        public void Defer(TimeSpan delay)
        {
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
