using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;
using System.Linq;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents the view model class for time notifications view.
    /// </summary>
    [System.ComponentModel.Composition.Export()]
    public class TimeNotificationsViewModel : ItemsListViewModelBaseOfType<TimeNotificationViewModel, NullView>
    {
        /// <summary>
        /// Creates a new instance of <see cref="TimeNotificationsViewModel"/>.
        /// </summary>
        [System.ComponentModel.Composition.ImportingConstructor()]
        public TimeNotificationsViewModel()
        {
            IsValidatingNewItems = true;
            IsTrackingModifications = true;
            // Changes made inside individual notifications are tracked as well, not only additions
            // and removals.
            IsItemsPropertyChangeTracking = true;
        }
        /// <summary>
        /// Gets composition service.
        /// </summary>
        [System.ComponentModel.Composition.Import()]
        CompositionService CompositionService { get; set; }
        /// <summary>
        /// Creates a new instance of <see cref="TimeNotificationViewModel"/>.
        /// </summary>
        protected override TimeNotificationViewModel OnCreateNew()
        {
            var notification = CompositionService.GetExportedValue<TimeNotificationViewModel>();
            // This starting value applies only to notifications created through the add path.
            notification.TimeLeftWarning = 1;
            return notification;
        }
      
        /// <summary>
        /// Gets a value that indicates if something has been modified.
        /// </summary>
        [IgnorePropertyModification()]
        public override bool HasModifications => ModifiedProperties.Count > 0 || ModifiedItems.Count > 0 || AddedItems.Count > 0 || RemovedItems.Count > 0 || Items.Any(a => a.HasModifications);
        /// <summary>
        /// Triggers when modifications should be cleared.
        /// </summary>
        protected override void OnResetModifications()
        {
            // Each notification is reset as well, since HasModifications also reads their state.
            base.OnResetModifications();
            Items.ToList().ForEach(a => a.ResetModifications());
        }
    }
}
