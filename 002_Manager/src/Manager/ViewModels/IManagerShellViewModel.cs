namespace Manager.ViewModels
{
    /// <summary>
    /// View model of the shell window.
    /// </summary>
    public interface IManagerShellViewModel
    {
    }
}
