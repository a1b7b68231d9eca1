using System;
using System.Diagnostics;

namespace CoreLib.Diagnostics
{
    /// <summary>
    /// Writes diagnostic messages to the trace listeners.
    /// </summary>
    public static class TraceWriter
    {
        /// <summary>
        /// Writes a message with the exception that goes with it.
        /// </summary>
        public static void WriteLine(string message, Exception exception)
        {
            Trace.WriteLine(exception == null ? message : message + Environment.NewLine + exception);
        }

        /// <summary>
        /// Writes the exception.
        /// </summary>
        public static void TraceException(Exception exception)
        {
            Trace.WriteLine(exception);
        }
    }
}
