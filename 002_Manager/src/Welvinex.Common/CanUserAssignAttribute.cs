using System;

namespace Welvinex
{
    /// <summary>
    /// Tells whether the operator may choose a field (an enum value).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class CanUserAssignAttribute : Attribute
    {
        public CanUserAssignAttribute(bool assignable)
        {
            Assignable = assignable;
        }

        /// <summary>
        /// Gets a value indicating whether the operator may choose the field.
        /// </summary>
        public bool Assignable { get; }
    }
}
