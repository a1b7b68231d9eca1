namespace SharedLib.Views
{
    /// <summary>
    /// View whose data context is a view model.
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// Gets or sets the data context.
        /// </summary>
        object DataContext { get; set; }
    }
}
