namespace SharedLib
{
    /// <summary>
    /// Item that can be checked in a list.
    /// </summary>
    public interface ICheckable
    {
        /// <summary>
        /// Gets or sets a value indicating whether the item is checked.
        /// </summary>
        bool IsChecked { get; set; }
    }
}
