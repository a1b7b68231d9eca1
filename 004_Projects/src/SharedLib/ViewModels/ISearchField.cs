using System.Collections.Generic;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// Field of a search filter.
    /// </summary>
    public interface ISearchField
    {
        /// <summary>
        /// Gets the names of the properties the field searches in.
        /// </summary>
        IEnumerable<string> TargetProperties { get; }

        /// <summary>
        /// Gets or sets the value searched for.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Gets a value indicating whether a value was entered.
        /// </summary>
        bool HasValue { get; }

        /// <summary>
        /// Gets a value indicating whether the entered value is valid.
        /// </summary>
        bool IsValid { get; }
    }
}
