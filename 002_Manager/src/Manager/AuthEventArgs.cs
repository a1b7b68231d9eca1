using System;

namespace Manager
{
    /// <summary>
    /// Arguments of the event raised when the operator has authenticated with the server.
    /// </summary>
    public class AuthEventArgs : EventArgs
    {
    }
}
