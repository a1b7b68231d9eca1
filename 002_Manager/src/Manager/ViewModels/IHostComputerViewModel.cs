namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a host computer.
    /// </summary>
    public interface IHostComputerViewModel : IManagerHostViewModel
    {
    }
}
