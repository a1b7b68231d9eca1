using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Locates the view models of the users.
    /// </summary>
    public interface IUserViewModelLocator : IViewModelLocator<UserMemberViewModel>
    {
    }
}
