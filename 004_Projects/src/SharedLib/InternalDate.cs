using System;

namespace SharedLib
{
    /// <summary>
    /// The local time the Manager measures the server's times against.
    /// </summary>
    public static class InternalDate
    {
        public static DateTime Now => DateTime.Now;
    }
}
