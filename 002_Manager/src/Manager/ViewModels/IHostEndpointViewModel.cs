namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a host endpoint.
    /// </summary>
    public interface IHostEndpointViewModel : IManagerHostViewModel
    {
    }
}
