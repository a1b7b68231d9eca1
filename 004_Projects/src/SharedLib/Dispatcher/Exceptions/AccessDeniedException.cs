using System;
using System.Runtime.Serialization;

namespace SharedLib.Dispatcher.Exceptions
{
    /// <summary>
    /// Raised when the peer denies an operation; the message names what was denied.
    /// </summary>
    [Serializable]
    public class AccessDeniedException : Exception
    {
        public AccessDeniedException(string message) : base(message)
        {
        }

        protected AccessDeniedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
