using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using MahApps.Metro.Controls;

namespace Manager.Services
{
    /// <summary>
    /// A data service for holding the active flyouts displayed for various windows
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class UserDetailFlyoutService : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Collection of user detail flyouts
        /// </summary>
        public ObservableCollection<Flyout> Flyouts
        {
            // With the Shared creation policy every importer gets this same collection. Replacing
            // it through the setter raises no change notification.
            get => flyouts;
            set => flyouts = value;
        }

        /// <summary>
        /// safe place holding for flyouts
        /// </summary>
        private ObservableCollection<Flyout> flyouts = new ObservableCollection<Flyout>();

        public void OnImportsSatisfied()
        {

        }
    }
}
