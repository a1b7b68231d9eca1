using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Locates the user members and finds them by their smart card.
    /// </summary>
    public interface IUserMemberViewModelLocator : IViewModelLocator<UserMemberViewModel>
    {
        /// <summary>
        /// Gets the user the smart card UID is assigned to, null when there is none.
        /// </summary>
        UserMemberViewModel UserBySmartCard(string smartCardUID);
    }
}
