using System;

namespace NetLib
{
    /// <summary>
    /// Kind of the data a connection sends or receives.
    /// </summary>
    [Flags]
    public enum DataFlags
    {
        /// <summary>
        /// Application data.
        /// </summary>
        None = 0,

        /// <summary>
        /// Control data of the protocol, e.g. the length prefix of a message.
        /// </summary>
        Control = 1,
    }
}
