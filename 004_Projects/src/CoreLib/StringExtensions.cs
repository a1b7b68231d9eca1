using System;
using System.Text;

namespace CoreLib
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Replaces the occurrences of a string, compared as the comparison says.
        /// </summary>
        public static string Replace(this string value, string oldValue, string newValue, StringComparison comparison)
        {
            var result = new StringBuilder();
            int start = 0, index;
            while (oldValue.Length > 0 && (index = value.IndexOf(oldValue, start, comparison)) >= 0)
            {
                result.Append(value, start, index - start).Append(newValue);
                start = index + oldValue.Length;
            }

            return result.Append(value, start, value.Length - start).ToString();
        }
    }
}
