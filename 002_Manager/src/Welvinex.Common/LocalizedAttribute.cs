using System;

namespace Welvinex
{
    /// <summary>
    /// Names the resource string that displays a field (an enum value).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class LocalizedAttribute : Attribute
    {
        #region Constructor

        public LocalizedAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the key of the resource string.
        /// </summary>
        public string ResourceKey { get; }

        #endregion
    }
}
