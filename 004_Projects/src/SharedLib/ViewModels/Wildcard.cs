using System.Text.RegularExpressions;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// A regular expression made from a wildcard pattern (* any text, ? one character).
    /// </summary>
    public class Wildcard : Regex
    {
        public Wildcard(string pattern) : this(pattern, RegexOptions.None)
        {
        }

        public Wildcard(string pattern, RegexOptions options) : base(WildcardToRegex(pattern), options)
        {
        }

        /// <summary>
        /// Converts the wildcard pattern to a regular expression matching the whole text.
        /// </summary>
        public static string WildcardToRegex(string pattern)
        {
            return "^" + Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }
    }
}
