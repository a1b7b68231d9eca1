using System;

namespace SharedLib
{
    /// <summary>
    /// Ways a client warns its user that the time is running out.
    /// </summary>
    [Flags]
    public enum TimeLeftWarningType
    {
        Message = 1,
        Toast = 2,
        MinimizeWindows = 4,
    }
}
