using System;

namespace SharedLib.Management
{
    /// <summary>
    /// Management variable kept in the shared settings.
    /// </summary>
    [Serializable]
    public class Variable
    {
    }
}
