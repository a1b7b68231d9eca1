/*
 * Drives the advanced reservation search popup, and loading happens in two stages.
 * LoadReservations asks the service only for the date range and drops completed reservations.
 * FilterReservation then narrows the loaded list locally by id, user, contact data and note,
 * through the collection view built in the Reservations setter. Opening the popup loads defaults
 * the first time and reloads afterwards; changing DateFrom or DateTo reloads from the service,
 * while any other filter change only defers a local refresh. OnImportsSatisfied must run before
 * any of this, because Filters is created there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Manager.Modules;
using Manager.Services;
using Manager.Views;
using ServerService;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    public class AdvancedReservationSearchViewModel : ItemsListViewModelBase<ReservationDetailsViewModel, AdvancedReservationSearchView>, IPartImportsSatisfiedNotification
    {
        private bool isOpen;
        private bool _initialized;

        [ImportingConstructor]
        public AdvancedReservationSearchViewModel(AdvancedReservationSearchView view)
            : base(view)
        {
            // Listens to its own PropertyChanged so that setting IsOpen triggers a load.
            PropertyChanged += AdvancedReservationSearchViewModel_PropertyChanged;
        }

        #region Properties
        [Import]
        public NonGuestSearchProvider SearchProvider { get; set; }
        public UserMemberViewModel SelectedUser
        {
            get
            {
                // Finds the user whose UserId equals the filter's UserId; with no filter or no
                // match it returns null.
                return this.UserMemberLocator.EnumerableSource.Where(a => a.UserId == this.Filters.UserId).FirstOrDefault();
            }
            set
            {
                // Assigning null clears the user filter; otherwise only the user's UserId is
                // stored.
                this.Filters.UserId = value == null ? null: new int?(value.UserId);
            }
        }
 
        [Import]
        public ReservationsModule Module { get; protected set; }

        [Import]
        public IViewModelLocatorList<UserMemberViewModel> UserMemberLocator { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set { SetProperty(ref isOpen, value); }
        }

        public ReservationFilterViewModel Filters { get; protected set; }

        #endregion

        #region Event Handlers

        private async void AdvancedReservationSearchViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to IsOpen, and closing the popup does nothing.
            if (e.PropertyName == PropertyComparer<AdvancedReservationSearchViewModel>.Instance.GetPropertyName(p => p.IsOpen))
            {
                if (IsOpen)
                {
                    // The first opening applies the default date range through LoadDefault; later
                    // openings keep the current filters and just reload.
                    if (!_initialized)
                    {
                        await this.LoadDefault();
                        _initialized = true;
                    }
                    else
                    {
                        await this.LoadReservations();
                    }
                }
            }
        }

        async void OnFiltersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two date filters change what is requested from the service, so only they
            // cause a reload.
            if (e.PropertyName == PropertyComparer<ReservationFilterViewModel>.Instance.GetPropertyName(f => f.DateFrom)
                || e.PropertyName == PropertyComparer<ReservationFilterViewModel>.Instance.GetPropertyName(f => f.DateTo))
            {
                var start = this.Filters.DateFrom;
                var end = this.Filters.DateTo;
                // With an inverted range, for example DateFrom later than DateTo, no request is
                // made and the loaded list is emptied instead.
                if (start.HasValue && end.HasValue && start.Value > end.Value)
                {
                    this.Reservations.Clear();
                }
                else
                {
                    try
                    {
                        await this.LoadReservations();
                    }
                    catch (Exception ex)
                    {
                        // Load failures here are traced through the module instead of escaping the
                        // async void handler.
                        this.Module.TraceException(ex);
                    }
                }
            }
            else
            {
                // Filters other than the dates are applied by FilterReservation to the list
                // already loaded, so a deferred view refresh is enough.
                base.DeferrRefresh();
            }
        }

        #endregion

        protected override void OnRefresh()
        {
            // Refreshes ReservationsView, which re-runs FilterReservation, because that view and
            // not the base items view holds the results.
            this.ReservationsView.Refresh();
        }

        protected override bool OnFilter(object obj)
        {
            // The job is already done by the collection view filter event.
            return true;
        }

        #region Clear Command

        protected override bool OnCanClearCommand(object param)
        {
            return true;
        }

        /// <summary>
        /// Resets every filter. DateFrom goes back to the current time rather than null, matching
        /// LoadDefault.
        /// </summary>
        protected override void OnClearCommand(object param)
        {
            base.OnClearCommand(param);
            this.Filters.Id = null;
            this.Filters.UserId = null;
            this.Filters.Username = null;
            this.Filters.DateFrom = DateTime.Now;
            this.Filters.DateTo = null;
            this.Filters.ContactPhone = null;
            this.Filters.ContactEmail = null;
            this.Filters.Note = null;
            this.Filters.Pin = null;
        }

        #endregion

        #region Cancel Command

        protected override bool OnCanCancelCommand(object parameter)
        {
            return true;
        }

        protected override void OnCancelCommand(object parameter)
        {
            this.IsOpen = false;
        }
        #endregion
        #region Edit Command

        protected override bool OnCanEditCommand(object parameter)
        {
            // Editing needs a selected reservation.
            return this.SelectedReservation != null;
        }

        protected override async void OnEditCommand(object parameter)
        {
            // Hands the selected reservation to the module's editor.
            await this.Module.OpenEditor(this.SelectedReservation);
        }

        #endregion

        #region Methods

        public async Task LoadDefault()
        {
            // The default range starts now and has no end, so only reservations from the present
            // onward are requested.
            this.Filters.DateFrom = DateTime.Now;
            this.Filters.DateTo = null;

            await this.LoadReservations();
        }


        private async Task LoadReservations()
        {
            // The service filter carries only the start and end dates; every other criterion is
            // applied afterwards by FilterReservation.
            WelvinexService service = this.Module.CurrentService;
            var filter = new ReservationFilter();
            filter.Start = this.Filters.DateFrom;
            filter.End = this.Filters.DateTo;
            IEnumerable<ReservationInfo> allReservations = await service.ReservationInfoGetAsync(filter);
            // Completed reservations are dropped. Username is found by matching the reservation's
            // user id in UserMemberLocator: it is empty when the reservation has no user and null
            // when no loaded user matches. Assigning Reservations rebuilds the filtered view.
            this.Reservations =
                allReservations.Where(reservationDetails => reservationDetails.Status != ReservationStatus.Completed).Select(reservationDetails => new ReservationDetailsViewModel()
                {
                    Id = reservationDetails.Id,
                    Pin = reservationDetails.Pin,
                    UserId = reservationDetails.UserId,
                    Username = reservationDetails.UserId.HasValue ? this.UserMemberLocator.EnumerableSource.Where(user => user.Id == reservationDetails.UserId.Value).Select(user => user.UserName).FirstOrDefault() : string.Empty,
                    Date = reservationDetails.Date,
                    Duration = reservationDetails.Duration,
                    ContactPhone = reservationDetails.ContactPhone,
                    ContactEmail = reservationDetails.ContactEmail,
                    Note = reservationDetails.Note,
                    Status = reservationDetails.Status,
                    Hosts = reservationDetails.Hosts.Select(a => new HostItemViewModel()
                    {
                        Id = a.HostId
                    }).ToList(),
                    Users = new ObservableCollection<UserItemViewModel>(reservationDetails.Users.Select(a => new UserItemViewModel()
                    {
                        Id = a.UserId
                    }).ToList())
                }).ToList();
            this.ReservationsView.Refresh();
        }

        private bool FilterReservation(object item)
        {
            // Every active filter must pass, and empty filters are skipped.
            ReservationDetailsViewModel reservation = item as ReservationDetailsViewModel;
            if (this.Filters.Id.HasValue)
            {
                // Id is matched as a text prefix, so a filter of 12 keeps ids 12, 120 and 1234.
                if (!reservation.Id.ToString().StartsWith(this.Filters.Id.ToString()))
                    return false;
            }
            if (this.Filters.UserId.HasValue)
            {
                // The user filter needs an exact id match.
                if (this.Filters.UserId != reservation.UserId)
                    return false;
            }
            // Contact email, phone and note match by case-sensitive prefix through StartsWith. A
            // reservation with no value fails whenever that filter is set.
            if (!string.IsNullOrEmpty(this.Filters.ContactEmail) && (string.IsNullOrEmpty(reservation.ContactEmail) || !reservation.ContactEmail.StartsWith(this.Filters.ContactEmail)))
                return false;
            if (!string.IsNullOrEmpty(this.Filters.ContactPhone) && (string.IsNullOrEmpty(reservation.ContactPhone) || !reservation.ContactPhone.StartsWith(this.Filters.ContactPhone)))
                return false;
            if (!string.IsNullOrEmpty(this.Filters.Note))
            {
                if (string.IsNullOrEmpty(reservation.Note) || !reservation.Note.StartsWith(this.Filters.Note))
                    return false;
            }
            return true;
        }
        #endregion

        #region Properties

        private List<ReservationDetailsViewModel> _reservations;
        public List<ReservationDetailsViewModel> Reservations
        {
            get
            {
                return this._reservations;
            }
            set
            {
                base.SetProperty<List<ReservationDetailsViewModel>>(ref this._reservations, value, "Reservations");
                // A new list needs a new default view, so the view and its Filter are replaced
                // every time the list is assigned.
                this.ReservationsView = CollectionViewSource.GetDefaultView(this._reservations);
                this.ReservationsView.Filter = FilterReservation;
                this.ReservationsView.Refresh();
            }
        }

        private ICollectionView _reservationsView;
        public ICollectionView ReservationsView
        {
            get
            {
                return this._reservationsView;
            }
            set
            {
                base.SetProperty<ICollectionView>(ref _reservationsView, value, "ReservationsView");
            }
        }

        private ReservationDetailsViewModel _selectedReservation;
        public ReservationDetailsViewModel SelectedReservation
        {
            get
            {
                return this._selectedReservation;
            }
            set
            {
                base.SetProperty<ReservationDetailsViewModel>(ref _selectedReservation, value, "SelectedReservation");
            }
        }

        #endregion
        public void OnImportsSatisfied()
        {
            // Filters is created here, after imports, and its changes are routed to
            // OnFiltersPropertyChanged; the popup's handlers depend on this having run.
            this.Filters = new ReservationFilterViewModel();
            this.Filters.PropertyChanged += this.OnFiltersPropertyChanged;
        }
    }
}
