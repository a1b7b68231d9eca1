using System;

namespace Welvinex.Device
{
    /// <summary>
    /// An application a device offers.
    /// </summary>
    [Serializable]
    public class CommonApplication
    {
    }
}
