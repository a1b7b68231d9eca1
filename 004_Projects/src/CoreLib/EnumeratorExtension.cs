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

        /// <summary>
        /// Gets the text of the enum value's description attribute, else its name.
        /// </summary>
        public static string GetEnumDescription(this Enum enumValue)
        {
            return enumValue.GetAttributeOfType<System.ComponentModel.DescriptionAttribute>()?.Description ?? enumValue.ToString();
        }

        /// <summary>
        /// Gets the flags value with the flag set.
        /// </summary>
        public static T Add<T>(this T value, T flag) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value) | Convert.ToInt64(flag));
        }

        /// <summary>
        /// Gets the flags value with the flag cleared.
        /// </summary>
        public static T Remove<T>(this T value, T flag) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value) & ~Convert.ToInt64(flag));
        }

        /// <summary>
        /// Gets the single-bit values of the enum that are set in the flags value.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> GetFlags<T>(this T value) where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Where(x => Convert.ToInt64(x) != 0 && value.HasFlag(x));
        }
    }
}
