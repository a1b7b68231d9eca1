namespace SharedLib
{
    /// <summary>
    /// Object used in an order.
    /// </summary>
    public interface IUseOrder
    {
        /// <summary>
        /// Gets or sets the use order.
        /// </summary>
        int UseOrder { get; set; }
    }
}
