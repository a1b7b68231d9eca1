namespace Manager.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using IntegrationLib;
    using MahApps.Metro.Controls;
    using Manager.ViewModels;
    using Manager.Views;
    using ServerService;
    using SharedLib.ViewModels;
    using SkinInterfaces;
    using Syncfusion.UI.Xaml.Schedule;

    /// <summary>
    /// The reservations of the day shown for the current day and its neighbours.
    /// </summary>
    public class ReservationsCommon
    {
        public DateTime CurrentDayStart { get; set; } = DateTime.Today;

        public DateTime CurrentDayEnd { get; set; } = DateTime.Today.AddDays(1);

        public List<ReservationDetailsViewModel> CurrentDayReservations { get; set; } = new List<ReservationDetailsViewModel>();
    }

    /// <summary>
    /// Reserves hosts for users: the scheduler of the day's reservations, their editor, deletion and the advanced search.
    /// </summary>
    [PluginMetadata("MODULE_RESERVATIONS", "1", Description = "MODULE_RESERVATIONS_DESCRIPTION", IconResource = "appbar_calendar")]
    [ExportMetadata("DisplayOrder", 4)]
    [Export]
    [Export(typeof(IManagerPlugableModule))]
    public class ReservationsModule : PlugableModuleBase
    {
        private Flyout searchFlyout;

        [Import]
        private ReservationsViewModel ViewModel { get; set; }

        [Import]
        private IHostViewModelLocator HostLocator { get; set; }

        [Import]
        private IViewModelLocatorList<UserMemberViewModel> UserLocator { get; set; }

        [Import]
        private Lazy<AdvancedReservationSearchViewModel> Search { get; set; }

        [Import(typeof(ReservationsModuleSideView))]
        public override FrameworkElement SideView { get => base.SideView; protected set => base.SideView = value; }

        [Import(typeof(ReservationModuleMainView))]
        public override FrameworkElement MainView { get => base.MainView; protected set => base.MainView = value; }

        /// <summary>
        /// Gets the reservations of the shown days.
        /// </summary>
        public ReservationsCommon Common { get; } = new ReservationsCommon();

        public override void Initialize()
        {
            base.Initialize();
            ViewModel.SchedulerResource = "Hosts";
            ViewModel.AdvancedReservationSearchCommand = new SimpleCommand<object, object>(x => true, x => OnAdvancedSearchCommand());
            MainView.DataContext = ViewModel;
            SideView.DataContext = ViewModel;
        }

        public override async void Start()
        {
            base.Start();
            try
            {
                await LoadAsync();
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }

        /// <summary>
        /// Opens the editor of the reservation; saves it as a new one or as a change of a stored one when accepted.
        /// </summary>
        public async Task OpenEditor(ReservationDetailsViewModel reservation)
        {
            var export = CompositionService.GetExport<ReservationEditDialog>();
            try
            {
                var dialog = export.Value;
                dialog.IsInitializing = true;
                dialog.EditContext.Loading = true;
                dialog.EditContext.FromSource(reservation);
                dialog.EditContext.Loading = false;
                dialog.AvailableHosts = HostLocator.EnumerableSource.OrderBy(host => host.Number).Select(host => new Manager.ViewModels.Modules.ReservationModule.AvailableSelectableListItemViewModel
                {
                    Item = new HostItemViewModel { Id = host.Id, Number = host.Number, Name = host.Name },
                    IsSelected = reservation.Hosts.Any(x => x.Id == host.Id),
                }).ToList();
                dialog.EditContext.HasSelectedHosts = dialog.EditContext.Hosts.Count > 0;
                dialog.IsInitializing = false;
                dialog.Title = Loc(reservation.Id == 0 ? "ADD_RESERVATION" : "RESERVATION_DETAILS");

                if (await dialog.ShowDialogAsync() != true)
                    return;

                var info = ToInfo(dialog.EditContext.ToSource());
                if (info.Id == 0)
                    await CurrentService.ReservationAddAsync(info);
                else
                    await CurrentService.ReservationUpdateAsync(info);
                await LoadAsync();
            }
            catch (Exception ex)
            {
                TraceException(ex);
                await MessageService.ShowErrorMessageAsync($"{Loc("ERROR_RESERVATION_SAVING_FAILED")}\n{ex.Message}");
            }
            finally
            {
                CompositionService.ReleaseExport(export);
            }
        }

        /// <summary>
        /// Deletes the reservation selected in the scheduler once the operator confirms.
        /// </summary>
        public async Task OnDeleteReservation()
        {
            var reservation = ViewModel.SelectedReservation?.ReservationDetails;
            if (reservation == null)
                return;

            try
            {
                if (await MessageService.ShowWarningMessageAsync(Loc("QUESTION_DELETE_SINGLE"), ManagerMessageDialogStyle.AffirmativeAndNegative) != ManagerMessageDialogResult.Affirmative)
                    return;

                await CurrentService.ReservationRemoveAsync(reservation.Id);
                ViewModel.SelectedReservation = null;
                await LoadAsync();
            }
            catch (Exception ex)
            {
                await ShowErrorMessageAsync(ex);
            }
        }

        /// <summary>
        /// Gets the reservations of the period from the server; with no end, all from the start on.
        /// </summary>
        public async Task<List<ReservationDetailsViewModel>> ServiceLoadReservationsAsync(DateTime start, DateTime? end)
        {
            var reservations = await CurrentService.ReservationInfoGetAsync(new ReservationFilter { Start = start, End = end });
            return reservations.Select(info => new ReservationDetailsViewModel
            {
                Id = info.Id,
                UserId = info.UserId,
                Username = UserLocator.EnumerableSource.Where(user => user.Id == info.UserId).Select(user => user.UserName).FirstOrDefault(),
                Date = info.Date,
                Duration = info.Duration,
                ContactPhone = info.ContactPhone,
                ContactEmail = info.ContactEmail,
                Note = info.Note,
                Pin = info.Pin,
                Status = info.Status,
                Hosts = info.Hosts.Select(host => new HostItemViewModel { Id = host.HostId, Number = HostLocator.TryGetViewModel(host.HostId)?.Number ?? 0, Name = HostLocator.TryGetViewModel(host.HostId)?.Name }).ToList(),
                Users = new ObservableCollection<UserItemViewModel>(info.Users.Select(user => new UserItemViewModel { Id = user.UserId, Name = UserLocator.EnumerableSource.Where(x => x.Id == user.UserId).Select(x => x.UserName).FirstOrDefault() })),
            }).ToList();
        }

        /// <summary>
        /// Loads the reservations from the day before the current day on into the scheduler, where its days are moved through, one
        /// appointment a reserved host.
        /// </summary>
        private async Task LoadAsync()
        {
            if (!CanCallCurrentService)
                return;

            ViewModel.IsEnumerating = true;
            try
            {
                var hosts = HostLocator.EnumerableSource.OrderBy(host => host.Number).ToList();
                var reservations = await ServiceLoadReservationsAsync(Common.CurrentDayStart.AddDays(-1), null);
                Common.CurrentDayReservations = reservations.Where(x => x.EndDate > Common.CurrentDayStart && x.Date < Common.CurrentDayEnd).ToList();

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    ViewModel.SchedulerResourceHosts = hosts.Select(host => new SchedulerHostResourceViewModel { TypeName = "Hosts", ResourceName = host.Id.ToString(), DisplayName = host.Name }).ToList();
                    ViewModel.SchedulerResourceTypes = new ObservableCollection<ResourceType> { new ResourceType { TypeName = "Hosts", ResourceCollection = new ObservableCollection<object>(ViewModel.SchedulerResourceHosts) } };
                    ViewModel.SchedulerReservations.Clear();
                    foreach (var reservation in reservations)
                    {
                        var appointment = new SchedulerReservationViewModel(reservation)
                        {
                            StartTime = reservation.Date,
                            EndTime = reservation.EndDate,
                            Subject = string.IsNullOrEmpty(reservation.Username) ? reservation.Pin : reservation.Username,
                            Notes = reservation.Note,
                        };
                        foreach (var host in reservation.Hosts)
                            appointment.ResourceCollection.Add(new Resource { TypeName = "Hosts", ResourceName = host.Id.ToString() });
                        ViewModel.SchedulerReservations.Add(appointment);
                    }
                });
            }
            finally
            {
                ViewModel.IsEnumerating = false;
            }
        }

        private static ReservationInfo ToInfo(ReservationDetailsViewModel reservation)
        {
            return new ReservationInfo
            {
                Id = reservation.Id,
                UserId = reservation.UserId,
                Date = reservation.Date,
                Duration = reservation.Duration,
                Pin = reservation.Pin,
                ContactPhone = reservation.ContactPhone,
                ContactEmail = reservation.ContactEmail,
                Note = reservation.Note,
                Status = reservation.Status,
                Hosts = reservation.Hosts.Select(host => new ReservationHostInfo { HostId = host.Id }).ToList(),
                Users = reservation.Users.Select(user => new ReservationUserInfo { UserId = user.Id }).ToList(),
            };
        }

        private void OnAdvancedSearchCommand()
        {
            if (searchFlyout == null)
            {
                searchFlyout = MainModule.RegisterFlyout();
                searchFlyout.Header = LocUpper("ADVANCED_SEARCH");
                searchFlyout.Content = Search.Value.View;
                searchFlyout.DataContext = Search.Value;
                searchFlyout.SetBinding(Flyout.IsOpenProperty, new Binding(nameof(AdvancedReservationSearchViewModel.IsOpen)) { Source = Search.Value, Mode = BindingMode.TwoWay });
            }

            Search.Value.IsOpen = true;
        }

        protected override async void OnReservationChange(object sender, ReservationEventArgs e)
        {
            base.OnReservationChange(sender, e);
            try
            {
                await LoadAsync();
            }
            catch (Exception ex)
            {
                TraceException(ex);
            }
        }
    }
}
