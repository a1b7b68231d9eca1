/*
 * Dialog view model, exported through MEF and created fresh for each use, that shows a
 * ReservationView in a fixed 800x600 dialog and edits an imported ReservationViewModel
 * (EditContext). Once imports are satisfied it listens to EditContext. A Date or Duration change
 * resets host availability and reruns CheckConflicts. Selecting or clearing an entry in
 * AvailableHosts is mirrored into EditContext.Hosts before the same recheck. CheckConflicts
 * compares the edited interval with the module's cached current-day reservations, loading more
 * from the service when the interval leaves that day, and marks overlapped hosts unavailable.
 * Accept closes only when the context is valid, at least one host is selected and a fresh check
 * finds no conflict.
 */
namespace Manager.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using Manager.Modules;
    using Manager.Services;
    using Manager.ViewModels.Modules.ReservationModule;
    using Manager.Views;
    using SharedLib.ViewModels;
    using SharedLib.Views;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReservationEditDialog : DialogViewModelBase<IClosableView>, IPartImportsSatisfiedNotification, IDisposable
    {
        #region Variables

        /// <summary>
        /// Guards Dispose so that a second call does nothing.
        /// </summary>
        private bool disposed = false;
        private bool isInitializing = false;
        /// <summary>
        /// Built once on first read of AvailableReservationIntervals and then reused.
        /// </summary>
        private List<ReservationInterval> _availableReservationIntervals;
        /// <summary>
        /// Each item in this list has Item_PropertyChanged attached. The AvailableHosts setter and
        /// Dispose keep those subscriptions paired.
        /// </summary>
        private List<AvailableSelectableListItemViewModel> _availableHosts;
        #endregion
        #region Properties
        [Import]
        public NonGuestSearchProvider SearchProvider { get; set; }

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ReservationViewModel EditContext { get; protected set; }

        [Import]
        private IHostViewModelLocator HostLocator { get; set; }

        [Import]
        public ReservationsModule Module { get; protected set; }
        [Import]
        public LocalizationService LocalizationService { get; protected set; }




        #endregion
        #region Constructors
        /// <summary>
        /// MEF supplies the dialog and view. Setting the minimum, current and maximum sizes to the
        /// same value locks the dialog at 800x600.
        /// </summary>
        [ImportingConstructor]
        public ReservationEditDialog(BaseDialog dialog, ReservationView view)
            : base(dialog)
        {
            // Setting the View to the DialogCore (BaseDialog)
            ViewCore.Content = view;

            // Set form size
            dialog.MinWidth = 800;
            dialog.Width = 800;
            dialog.MaxWidth = 800;

            dialog.Height = 600;
            dialog.MinHeight = 600;
            dialog.MaxHeight = 600;
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Every host is first reset to available because CheckConflicts only ever sets IsAvailable
        /// to false. Without the reset, a host blocked under an earlier date or duration would stay
        /// blocked. The work is skipped while AvailableHosts is unset.
        /// </summary>
        private async void EditContext_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ReservationViewModel.Date) ||
                e.PropertyName == nameof(ReservationViewModel.Duration))
            {
                if (AvailableHosts != null)
                {
                    foreach (AvailableSelectableListItemViewModel availableHost in AvailableHosts)
                        availableHost.IsAvailable = true;

                    bool result = await CheckConflicts();
                    EditContext.HasConflicts = result;
                }
            }
        }

        /// <summary>
        /// Re-queries the commands' can-execute state so Accept enables and disables as
        /// EditContext's errors change.
        /// </summary>
        private void OnEditContextErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            ResetCommands();
        }
        #endregion
        #region Properties
        public bool IsInitializing
        {
            get
            {
                return this.isInitializing;
            }
            set
            {
                SetProperty(ref this.isInitializing, value, () => this.IsInitializing);
            }
        }
        #endregion
        #region Method Overrides

        protected override bool OnCanAcceptCommand(object parameter)
        {
            // Accept is enabled only while EditContext reports no errors and the base dialog also
            // allows it.
            return EditContext.IsValid && base.OnCanAcceptCommand(parameter);
        }

        /// <summary>
        /// Validate runs first so that untouched fields also report their errors. The selected-host
        /// check and a fresh conflict check follow. Any failure returns without closing, and only
        /// after all three pass does the base accept run.
        /// </summary>
        protected override async void OnAcceptCommand(object parameter)
        {
            EditContext.Validate();

            if (!EditContext.IsValid)
                return;

            if (AvailableHosts.Where(a => a.IsSelected == true).Count() == 0)
                return;

            bool result = await CheckConflicts();
            if (result)
                return;

            base.OnAcceptCommand(parameter);
        }

        /// <summary>
        /// The initial check marks hosts already taken for the loaded date and duration and sets
        /// HasConflicts before the user changes anything.
        /// </summary>
        protected override async void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            base.OnViewLoaded(sender, e);

            bool result = await CheckConflicts();
            EditContext.HasConflicts = result;
        }

        /// <summary>
        /// EditContext is property-imported after the constructor runs, so its events can only be
        /// hooked up here.
        /// </summary>
        public void OnImportsSatisfied()
        {
            EditContext.PropertyChanged += EditContext_PropertyChanged;
            EditContext.ErrorsChanged += OnEditContextErrorsChanged;
        }
        #endregion
        #region Properties

        public UserMemberViewModel SelectedUser
        {
            get
            {
                // Looks up the member entry whose UserId matches EditContext.UserId, or returns
                // null when none does. Setting null clears EditContext.UserId.
                return EditContext.UserMemberLocator.EnumerableSource.Where(a => a.UserId == EditContext.UserId).FirstOrDefault();
            }
            set
            {
                EditContext.UserId = value?.UserId;
            }
        }

        public UserMemberViewModel AssigmentItem
        {
            get
            {
                // Translates between the locator's UserMemberViewModel and the UserItemViewModel
                // held by ReservationUsers, matching them by id.
                if (EditContext.ReservationUsers.AssigmentItem == null)
                    return null;

                return EditContext.UserMemberLocator.EnumerableSource.Where(a => a.UserId == EditContext.ReservationUsers.AssigmentItem.Id).FirstOrDefault();
            }
            set
            {
                if (value == null)
                    EditContext.ReservationUsers.AssigmentItem = null;
                else
                {
                    // The cast assumes AssigmentList's SourceCollection is an ObservableCollection
                    // of UserItemViewModel; any other type throws InvalidCastException. An id with
                    // no match sets AssigmentItem to null.
                    System.Collections.ObjectModel.ObservableCollection<UserItemViewModel> oc = (System.Collections.ObjectModel.ObservableCollection<UserItemViewModel>)EditContext.ReservationUsers.AssigmentList.SourceCollection;
                    EditContext.ReservationUsers.AssigmentItem = oc.Where(a => a.Id == value.Id).FirstOrDefault();
                }
            }
        }

        public List<ReservationInterval> AvailableReservationIntervals
        {
            get
            {
                if (_availableReservationIntervals == null)
                {
                    string laHour = LocalizationService.Loc("HOUR");
                    string laHours = LocalizationService.Loc("HOUR_PLURAL");
                    string laMinutes = LocalizationService.Loc("MINUTE_PLURAL");

                    _availableReservationIntervals = new List<ReservationInterval>();
                    // Builds 24 choices in 30-minute steps, with Value running from 30 to 720
                    // minutes. Tracing Display: i=1 gives "30 " plus the minutes label; i=2 gives
                    // "1 " plus the singular hour label; i=3 adds " & 30 " plus the minutes label;
                    // i=4 gives "2 " plus the plural hour label.
                    for (int i = 1; i <= 24; i++)
                    {
                        // Integer division makes i/2 equal 1 only for i=2 and i=3, so those two
                        // entries use the singular hour label.
                        string strHour = (i / 2) == 1 ? laHour : laHours;

                        _availableReservationIntervals.Add(new ReservationInterval
                        {
                            Value = i * 30,
                            Display = i > 1 ? $"{i / 2} {strHour} " + ((i % 2) == 0 ? "" : " & 30 " + laMinutes) : ((i % 2) == 0 ? "" : "30 " + laMinutes)
                        });
                    }
                }
                return _availableReservationIntervals;
            }
        }

        public List<AvailableSelectableListItemViewModel> AvailableHosts
        {
            get
            {
                return _availableHosts;
            }
            set
            {
                // Handlers are removed from the old items before the list is replaced, so
                // discarded items no longer raise selection changes into this dialog.
                if (_availableHosts != null)
                {
                    foreach (AvailableSelectableListItemViewModel item in _availableHosts)
                    {
                        item.PropertyChanged -= Item_PropertyChanged;
                    }
                }

                _availableHosts = value;

                if (_availableHosts != null)
                {
                    foreach (AvailableSelectableListItemViewModel item in _availableHosts)
                    {
                        item.PropertyChanged += Item_PropertyChanged;
                    }
                }

                RaisePropertyChanged(() => this.AvailableHosts);
            }
        }

        /// <summary>
        /// Reacts only to IsSelected changes. A newly selected host is added to EditContext.Hosts,
        /// with its Number and Name looked up in HostLocator by id; each lookup gives its default
        /// value when the id is not found. A cleared host is removed by id if present.
        /// </summary>
        private async void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AvailableSelectableListItemViewModel.IsSelected))
            {
                AvailableSelectableListItemViewModel availableHost = (AvailableSelectableListItemViewModel)sender;
                if (availableHost.IsSelected)
                {
                    EditContext.Hosts.Add(new HostItemViewModel()
                    {
                        Id = availableHost.Item.Id,
                        Number = HostLocator.EnumerableSource.Where(host => host.Id == availableHost.Item.Id).Select(host => host.Number).FirstOrDefault(),
                        Name = HostLocator.EnumerableSource.Where(host => host.Id == availableHost.Item.Id).Select(host => host.Name).FirstOrDefault()
                    });
                }
                else
                {
                    HostItemViewModel hostItemViewModel = EditContext.Hosts.Where(a => a.Id == availableHost.Item.Id).FirstOrDefault();
                    if (hostItemViewModel != null)
                        EditContext.Hosts.Remove(hostItemViewModel);
                }

                // HasSelectedHosts follows the list count, and its setter triggers the validation
                // that reports an empty host list.
                if (EditContext.Hosts.Count > 0)
                {
                    EditContext.HasSelectedHosts = true;
                }
                else
                {
                    EditContext.HasSelectedHosts = false;
                }

                // CheckedCount is computed, not stored, so a change is raised here for bindings to
                // re-read it.
                RaisePropertyChanged(() => this.CheckedCount);

                bool result = await CheckConflicts();
                EditContext.HasConflicts = result;
            }
        }

        public int CheckedCount
        {
            get
            {
                // Counts the hosts currently selected in AvailableHosts.
                return AvailableHosts.Where(a => a.IsSelected == true).Count();
            }
        }

        private async Task<Boolean> CheckConflicts()
        {
            bool conflictsFound = false;

            try
            {
                // A cached reservation overlaps when it ends after the edited start and starts
                // before the edited end. The edited reservation is excluded by id. Because the
                // comparison is strict, 10:00 to 11:00 does not overlap an edited 11:00 to 12:00.
                List<ReservationDetailsViewModel> overlappingReservations = Module.Common.CurrentDayReservations.Where(a => a.Id != EditContext.Id && a.EndDate > EditContext.Date && a.Date < EditContext.EndDate).ToList();

                // When either end falls outside the cached day (end exclusive), reservations for
                // the edited interval are also loaded from the service. Entries duplicating cached
                // ones only repeat the same marking.
                if (
                    (EditContext.Date < Module.Common.CurrentDayStart || EditContext.Date >= Module.Common.CurrentDayEnd) ||
                    (EditContext.EndDate < Module.Common.CurrentDayStart || EditContext.EndDate >= Module.Common.CurrentDayEnd))
                {
                    List<ReservationDetailsViewModel> additionalOverlappingReservations = await Module.ServiceLoadReservationsAsync(EditContext.Date, EditContext.EndDate);
                    overlappingReservations.AddRange(additionalOverlappingReservations.Where(a => a.Id != EditContext.Id));
                }

                foreach (ReservationDetailsViewModel overlappingReservation in overlappingReservations)
                {
                    // Every host used by an overlapping reservation is marked unavailable. A
                    // conflict is flagged only if that host is also currently selected.
                    foreach (AvailableSelectableListItemViewModel notAvailableHost in AvailableHosts.Where(a => overlappingReservation.Hosts.Select(host => host.Id).Contains(a.Item.Id)).ToList())
                    {
                        notAvailableHost.IsAvailable = false;

                        if (AvailableHosts.Where(a => a.Item.Id == notAvailableHost.Item.Id && a.IsSelected).Count() > 0)
                            conflictsFound = true;
                    }
                }
            }
            catch
            {
            }

            // The catch discards any exception, so the result reflects only what was found before
            // the failure. A failed service load therefore reports no conflict unless the cached
            // reservations already did.
            return conflictsFound;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Standard dispose pattern; SuppressFinalize skips finalization, since all cleanup has
        /// already run here.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A repeated call returns at once, so handlers are never removed twice.
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                // FREE MANAGED RESOURCES
                if (_availableHosts != null)
                {
                    foreach (AvailableSelectableListItemViewModel item in _availableHosts)
                    {
                        item.PropertyChanged -= Item_PropertyChanged;
                    }
                }
                // Nulling the list after detaching also makes the AvailableHosts getter return
                // null from then on.
                _availableHosts = null;

            }

            this.disposed = true;
        }
        #endregion
    }
}
