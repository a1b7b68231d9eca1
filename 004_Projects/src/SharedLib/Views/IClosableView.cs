namespace SharedLib.Views
{
    /// <summary>
    /// View shown as a modal dialog that closes with a result.
    /// </summary>
    public interface IClosableView : IView
    {
        /// <summary>
        /// Gets or sets the dialog result; setting it closes a modal dialog.
        /// </summary>
        bool? DialogResult { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        object Content { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Gets or sets the minimum width.
        /// </summary>
        double MinWidth { get; set; }

        /// <summary>
        /// Gets or sets the maximum width.
        /// </summary>
        double MaxWidth { get; set; }

        /// <summary>
        /// Gets or sets the maximum height.
        /// </summary>
        double MaxHeight { get; set; }

        /// <summary>
        /// Shows the view modally and returns its dialog result.
        /// </summary>
        bool? ShowDialog();

        /// <summary>
        /// Closes the view.
        /// </summary>
        void Close();
    }
}
