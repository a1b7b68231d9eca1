using System;

namespace ServerService
{
    /// <summary>
    /// Marks a report type that is not offered for the user to pick.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class HiddenReportAttribute : Attribute
    {
    }
}
