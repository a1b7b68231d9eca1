using SharedLib;

namespace Manager.ViewModels
{
    /// <summary>
    /// A host group that a user group may be kept from using.
    /// </summary>
    public class UserGroupHostDisallowdViewModel : PropertyChangedBase
    {
        private bool isDisallowed;

        public int Id { get; set; }

        public int HostGroupId { get; set; }

        public string HostGroupName { get; set; }

        public bool IsDisallowed
        {
            get => isDisallowed;
            set => SetProperty(ref isDisallowed, value);
        }
    }
}
