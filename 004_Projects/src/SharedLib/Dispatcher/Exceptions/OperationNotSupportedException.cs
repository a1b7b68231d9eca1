using System;
using System.Runtime.Serialization;

namespace SharedLib.Dispatcher.Exceptions
{
    /// <summary>
    /// Raised when the peer has no handler for an operation.
    /// </summary>
    [Serializable]
    public class OperationNotSupportedException : Exception
    {
        public OperationNotSupportedException(string message) : base(message)
        {
        }

        protected OperationNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
