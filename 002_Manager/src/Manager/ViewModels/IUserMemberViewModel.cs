using Welvinex.DAL.Entities;

namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a user, member or operator.
    /// </summary>
    public interface IUserViewModel
    {
        int Id { get; }
    }

    /// <summary>
    /// View model of a user member, as the user locators give it.
    /// </summary>
    public interface IUserMemberViewModel : IUserViewModel
    {
        int UserId { get; }

        string UserName { get; }

        int GroupId { get; }

        decimal Deposits { get; }

        bool IsGuest { get; }

        bool IsDeleted { get; }

        bool IsDisabled { get; }

        string SmartCardUID { get; }

        SessionState SessionState { get; }

        int? Slot { get; }
    }

    /// <summary>
    /// View model of a user member kept by the Manager.
    /// </summary>
    public interface IManagerUserMemberViewModel : IUserMemberViewModel
    {
    }

    /// <summary>
    /// View model of a guest kept by the Manager.
    /// </summary>
    public interface IManagerUserGuestViewModel : IManagerUserMemberViewModel
    {
    }
}
