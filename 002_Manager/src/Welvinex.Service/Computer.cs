using System;

namespace Welvinex.Service
{
    /// <summary>
    /// A computer the Welvinex service runs on.
    /// </summary>
    [Serializable]
    public class Computer
    {
    }
}
