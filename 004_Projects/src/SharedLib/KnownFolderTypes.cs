using System;

namespace SharedLib
{
    /// <summary>
    /// The user folders redirected to the personal storage.
    /// </summary>
    [Flags]
    public enum KnownFolderTypes
    {
        All = ~0,
    }
}
