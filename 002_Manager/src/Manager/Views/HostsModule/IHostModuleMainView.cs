namespace Manager.Views
{
    /// <summary>
    /// Main view of the hosts module.
    /// </summary>
    public interface IHostModuleMainView
    {
    }
}
