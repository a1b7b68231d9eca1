/*
 * Turns log calls of different severities into MessageEvent notifications. Every public method
 * funnels into the four-argument AddMessage, which checks the text and raises the event with a
 * MessageLogEventArgs. Nothing is stored, so a message logged while no handler is attached is
 * simply dropped.
 */
using System;
using System.ComponentModel.Composition;
using SharedLib;

namespace Manager.Services
{
    [Export(typeof(IManagerLogService))]
    [Export(typeof(ManagerLogService))]
    public class ManagerLogService : IManagerLogService
    {
        [ImportingConstructor]
        public ManagerLogService()
        {
        }

        #region IManagerLogService Members

        public event EventHandler<MessageLogEventArgs> MessageEvent;

        public void AddInformation(string message)
        {
            this.AddMessage(message, EventTypes.Information, null);
        }

        public void AddWarning(string message)
        {
            this.AddMessage(message, EventTypes.Warning, null);
        }

        public void AddError(string message)
        {
            this.AddError(message, null);
        }

        public void AddError(string message, Exception ex)
        {
            this.AddMessage(message, EventTypes.Error, ex);
        }

        /// <summary>
        /// Fills the endpoint with the local machine name. AddInformation, AddWarning and both
        /// AddError overloads resolve to this overload because their second argument is an
        /// EventTypes.
        /// </summary>
        public void AddMessage(string message, EventTypes type = EventTypes.Information, Exception error = null)
        {
            this.AddMessage(message, System.Environment.MachineName, type, error);
        }

        public void AddMessage(string message, string endpointName = null, EventTypes type = EventTypes.Information, Exception error = null)
        {
            // Empty or whitespace-only text, such as "  ", throws before any handler sees it.
            if (string.IsNullOrWhiteSpace(message))
            {
                throw new ArgumentNullException("message");
            }

            // The null-conditional call means an event with no handlers does nothing and throws
            // nothing.
            this.MessageEvent?.Invoke(this, new MessageLogEventArgs(message, endpointName, type, error));
        }

        #endregion
    }
}
