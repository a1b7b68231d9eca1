using System;

namespace SharedLib
{
    /// <summary>
    /// Marks a property whose changes do not count as a modification of its owner.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IgnorePropertyModificationAttribute : Attribute
    {
    }
}
