namespace SharedLib.ViewModels
{
    /// <summary>
    /// View model of the login view.
    /// </summary>
    public interface ILoginViewModel
    {
    }
}
