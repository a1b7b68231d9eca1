using System;

namespace SharedLib
{
    /// <summary>
    /// The modules a setting or a plugin applies to.
    /// </summary>
    [Flags]
    public enum ModuleScopes
    {
        Client = 1,
        Manager = 2,
        Server = 4,
        Host = 8,
        Scanner = 16,
        Cafe = 32,
        Global = 64,
        Source = 128,
        Destination = 256,
    }
}
