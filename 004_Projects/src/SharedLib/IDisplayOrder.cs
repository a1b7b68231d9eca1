namespace SharedLib
{
    /// <summary>
    /// Object displayed in an order.
    /// </summary>
    public interface IDisplayOrder
    {
        /// <summary>
        /// Gets or sets the display order.
        /// </summary>
        int DisplayOrder { get; set; }
    }
}
