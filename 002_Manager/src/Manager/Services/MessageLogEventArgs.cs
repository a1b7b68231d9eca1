using System;
using SharedLib;

namespace Manager.Services
{
    /// <summary>
    /// A message added to the Manager's log.
    /// </summary>
    public class MessageLogEventArgs : EventArgs
    {
        public MessageLogEventArgs(string message, string endpointName, EventTypes type, Exception error)
        {
            Message = message;
            EndpointName = endpointName;
            Type = type;
            Error = error;
        }

        public string Message { get; }

        /// <summary>
        /// Gets the name of the machine the message is about.
        /// </summary>
        public string EndpointName { get; }

        public EventTypes Type { get; }

        public Exception Error { get; }
    }
}
