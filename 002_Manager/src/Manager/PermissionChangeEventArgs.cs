using System;

namespace Manager
{
    /// <summary>
    /// Raised when the claims of the logged-in operator change.
    /// </summary>
    public class PermissionChangeEventArgs : EventArgs
    {
    }
}
