using SharedLib;

namespace Manager.ViewModels
{
    /// <summary>
    /// Base of the host view models.
    /// </summary>
    public abstract class HostViewModelBase : PropertyChangedBase
    {
        private bool isDeleted;

        /// <summary>
        /// Gets or sets a value indicating whether the host is marked deleted.
        /// </summary>
        public bool IsDeleted
        {
            get => isDeleted;
            set => SetProperty(ref isDeleted, value);
        }
    }
}
