using System;

namespace SharedLib.Dispatcher
{
    /// <summary>
    /// Checks of message dispatchers.
    /// </summary>
    public static class MessageDispatcherExtensions
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when the dispatcher is null.
        /// </summary>
        public static void ThrowDispatcherNull(this IMessageDispatcher dispatcher)
        {
            if (dispatcher == null)
            {
                throw new ArgumentNullException(nameof(dispatcher));
            }
        }

        /// <summary>
        /// Throws when the dispatcher is null or cannot send operations.
        /// </summary>
        public static void ThrowIfInvalidDispatcher(this IMessageDispatcher dispatcher)
        {
            dispatcher.ThrowDispatcherNull();

            if (!dispatcher.IsValid)
            {
                throw new InvalidOperationException("The dispatcher is not connected.");
            }
        }
    }
}
