using System;
using System.Threading;

namespace CoreLib.Threading
{
    /// <summary>
    /// Waiting that an abort handle cuts short.
    /// </summary>
    public static class AbortHandle
    {
        /// <summary>
        /// Waits for the timeout, checking the abort handle at every interval.
        /// </summary>
        /// <param name="timeout">Time to wait in milliseconds.</param>
        /// <param name="interval">Milliseconds between two checks of the abort handle.</param>
        /// <param name="abortHandle">The abort handle, may be null.</param>
        /// <returns>True when the wait ended because the handle was aborted.</returns>
        public static bool AbortWait(int timeout, int interval, IAbortHandle abortHandle)
        {
            if (interval <= 0)
                throw new ArgumentOutOfRangeException(nameof(interval));

            for (int waited = 0; waited < timeout; waited += interval)
            {
                if (abortHandle != null && abortHandle.IsAborted)
                    return true;

                Thread.Sleep(Math.Min(interval, timeout - waited));
            }
            return abortHandle != null && abortHandle.IsAborted;
        }
    }
}
