using SharedLib.Views;

namespace SharedLib.ViewModels
{
    /// <summary>
    /// View type of view models that have no view.
    /// </summary>
    public sealed class NullView : IView
    {
        /// <inheritdoc />
        public object DataContext { get; set; }
    }
}
