using System;

namespace CoreLib.Tools
{
    /// <summary>
    /// The operating system a host runs, as the host reports it.
    /// </summary>
    [Serializable]
    public class OperatingSystemInfo
    {
    }
}
