using System.Threading.Tasks;

namespace Manager.ViewModels
{
    /// <summary>
    /// Section of the user detail dialog (profile, sessions, invoices ...).
    /// </summary>
    public interface IUserDetailSectionModule
    {
        bool IsActive { get; set; }

        bool IsSelected { get; set; }

        /// <summary>
        /// Sets the section up for the user.
        /// </summary>
        Task InitializeAync(IUserMemberViewModel user);

        /// <summary>
        /// Called when the section is shown.
        /// </summary>
        Task StartAsync();

        /// <summary>
        /// Called when the section is left.
        /// </summary>
        Task StopAsync();
    }
}
