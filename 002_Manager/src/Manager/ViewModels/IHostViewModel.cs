namespace Manager.ViewModels
{
    /// <summary>
    /// View model of a host.
    /// </summary>
    public interface IHostViewModel
    {
        int Id { get; set; }

        string Name { get; set; }

        int Number { get; set; }

        int? HostGroupId { get; set; }

        bool IsOutOfOrder { get; set; }

        int MaximumUsers { get; set; }

        bool IsDeleted { get; set; }

        bool HasReservedGuest { get; set; }

        /// <summary>
        /// Gets the first user logged in on the host, null when there is none.
        /// </summary>
        IUserMemberViewModel CurrentUser { get; }

        void AddUser(IUserMemberViewModel user);

        void RemoveUser(IUserMemberViewModel user);
    }
}
