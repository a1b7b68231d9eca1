using System;
using System.Linq;

namespace CoreLib
{
    /// <summary>
    /// Reads the attributes of enum values.
    /// </summary>
    public static class EnumeratorExtension
    {
        /// <summary>
        /// Gets the attribute of the type on the enum value's field, null when it has none.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum enumValue) where T : Attribute
        {
            var field = enumValue.GetType().GetField(enumValue.ToString());
            return field?.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Tells whether the enum value's field has an attribute of the type.
        /// </summary>
        public static bool HasCustomAttribute<T>(this Enum enumValue) where T : Attribute
        {
            return enumValue.GetAttributeOfType<T>() != null;
        }
    }
}
