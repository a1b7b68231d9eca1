using SharedLib.Views;

namespace Manager.Views
{
    /// <summary>
    /// The shell window.
    /// </summary>
    public interface IShellView : IView
    {
    }
}
