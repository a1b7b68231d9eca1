using SharedLib;

namespace Manager.ViewModels
{
    /// <summary>
    /// A user of a sale to several users, with the host and slot the user is logged in; the entry without a host
    /// (<see cref="HostId"/> below zero) stands for all of them.
    /// </summary>
    public class MultiUserSaleViewModel : PropertyChangedBase
    {
        private readonly string slotText;

        public MultiUserSaleViewModel(string slotText)
        {
            this.slotText = slotText;
        }

        public int HostId { get; set; }

        public string HostName { get; set; }

        public int HostNumber { get; set; }

        public int? SlotNumber { get; set; }

        public int? UserId { get; set; }

        public IUserMemberViewModel User { get; set; }

        public string UserGroupName { get; set; }

        /// <summary>
        /// Gets the text shown for the entry: the user group for all users, else the host and slot.
        /// </summary>
        public string DisplayName => HostId < 0 ? UserGroupName : $"{HostName} {slotText} {(SlotNumber ?? 0) + 1}";
    }
}
