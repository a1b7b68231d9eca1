using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Locates the host view models by host id.
    /// </summary>
    public interface IHostViewModelLocator : IViewModelLocator<IHostViewModel>
    {
    }
}
