/*
 * Shows license key reservations in a flyout and keeps the list current while it is open.
 * StartAync opens the flyout, loads all reservations from the service and turns each one into one
 * row per license key, then waits for the flyout to finish closing before tearing everything down.
 * Reservation change events add or remove rows on a thread-pool task. Adds and removes run one at
 * a time under a semaphore, and they write through WPF collection synchronization so bound views
 * can read the list from any thread.
 */
using IntegrationLib;
using Microsoft.VisualStudio.Threading;
using ServerService;
using SkinInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MahApps.Metro.Controls;
using Manager.Views;
using SharedLib.ViewModels;
using CoreLib;
using Manager.ViewModels;

namespace Manager.Modules
{
    /// <summary>
    /// License reservation view model
    /// </summary>
    public class LicenseKeyReservationViewModel
    {
        /// <summary>
        /// License reservation identifier
        /// </summary>
        public int ReservationId { get; set; }
        /// <summary>
        /// License profile identifier
        /// </summary>
        public int LicenseProfileId { get; set; }
        /// <summary>
        /// License profile name
        /// </summary>
        public string LicenseProfileName { get; set; }
        /// <summary>
        /// License key identifier
        /// </summary>
        public int KeyId { get; set; }
        /// <summary>
        /// License key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Application
        /// </summary>
        public string Application { get; set; }
        /// <summary>
        /// Executable
        /// </summary>
        public string Executable { get; set; }
        /// <summary>
        /// License key reservation host
        /// </summary>
        public IHostViewModel Host { get; set; }
    }
    /// <summary>
    /// License key reservation modeule
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LicenseReservationModule : ModuleBase
    {
        [Import]
        IHostViewModelLocator HostLocator { get; set; }
        private Flyout flyout;
        private ObservableCollection<LicenseKeyReservationViewModel> reservations;
        /// <summary>
        /// Set by OnFlyoutClosingFinished and awaited by StartAync. As an auto-reset event, a Set
        /// that comes before the wait is kept, so a close that happens early still releases
        /// StartAync.
        /// </summary>
        private AsyncAutoResetEvent WAIT_HANDLE = new AsyncAutoResetEvent();
        /// <summary>
        /// Runs AddReservation and RemoveReservation one at a time. This matters because
        /// RemoveReservation first reads the rows that match and then removes them.
        /// </summary>
        private readonly SemaphoreSlim COLLECTION_ACCESS_LOCK = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Lock object handed to WPF so that bindings and this module's writes do not touch the
        /// collection at the same time.
        /// </summary>
        private readonly Object COLLECTION_LOCK = new Object();
        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { this.SetProperty(ref isBusy, value); }
        }

        public LicenseReservationModule()
        {
        }
        /// <summary>
        /// License reservations collection
        /// </summary>
        public ObservableCollection<LicenseKeyReservationViewModel> Reservations
        {
            // The collection is created lazily. After a close it is set to null, so the next
            // access builds a fresh collection and registers it again.
            get
            {
                if (reservations == null)
                {
                    reservations = new ObservableCollection<LicenseKeyReservationViewModel>();
                    BindingOperations.EnableCollectionSynchronization(reservations, COLLECTION_LOCK);
                }
                return reservations;
            }
        }

        void OnFlyoutClosingFinished(object sender, RoutedEventArgs e) { WAIT_HANDLE?.Set(); }

        /// <summary>
        /// Completes only after the flyout has closed. IsBusy stays true while the first load runs.
        /// </summary>
        public async Task StartAync()
        {
            try
            {
                IsBusy = true;
                flyout = MainModule.RegisterFlyout();
                flyout.ClosingFinished += OnFlyoutClosingFinished;
                flyout.Content = GetExportedValue<LicenseReservationModuleMainView>();
                flyout.Header = LocUpper("HEADER_LICENSE_RESERVATIONS");
                flyout.IsOpen = true;
                // The command can always run. It only clears IsOpen, and the ClosingFinished event
                // that follows releases WAIT_HANDLE.
                flyout.CloseCommand = new SimpleCommand<object, object>(
                    (o) => { return true; },
                    (o) => OnCloseCommand(o)
                );

                flyout.DataContext = this;               
                var licenseReservations = await CurrentService.LicenseReservationGetAsync();
                foreach (var reservation in licenseReservations)
                {
                    AddReservation(reservation);                 
                }
                IsBusy = false;
                // Waits here for the whole time the flyout is open. Change events keep updating
                // Reservations during the wait.
                await WAIT_HANDLE.WaitAsync();
                reservations.Clear();
                // Clears the list and unregisters it from WPF synchronization before dropping it,
                // so the lock is not kept for a collection that is gone.
                BindingOperations.DisableCollectionSynchronization(reservations);
                reservations = null;
                flyout.DataContext = null;
                flyout.CloseCommand = null;
                flyout.Content = null;
                // Unsubscribes so a later close of this flyout instance cannot signal WAIT_HANDLE
                // again.
                flyout.ClosingFinished -= OnFlyoutClosingFinished;
                flyout = null;
            }
            catch
            {
                throw;
            }
        }

        void AddReservation(ILicenseReservation reservation)
        {
            if (reservation == null) { throw new ArgumentNullException(nameof(reservation)); }
            // Makes one row for each entry in Licenses. The dictionary key is the profile id and
            // the value holds the key data. For example, a reservation with two licenses gives two
            // rows that share ReservationId. The rows are built before the lock is taken, so the
            // lock only covers the add. Nothing checks for duplicates, so adding the same
            // reservation twice appends a second set of rows.
            var RESERVATION_MODELS = reservation.Licenses.Select(
                                    key => new LicenseKeyReservationViewModel()
                                    {
                                        Application = reservation.Application,
                                        Executable = reservation.Executable,
                                        Host = HostLocator.TryGetViewModel(reservation.HostId),
                                        KeyId = key.Value.ID,
                                        LicenseProfileId = key.Key,
                                        ReservationId = reservation.Id,
                                        Key = key.Value.Key.KeyString,
                                        LicenseProfileName = key.Value.LicenseProfileName,
                                    }).
                                    ToList();
            // This is a synchronous wait, so the calling thread blocks until any other add or
            // remove has finished.
            COLLECTION_ACCESS_LOCK.Wait();
            try
            {
                // AccessCollection runs the delegate while holding the registered lock. The true
                // argument marks the access as a write.
                BindingOperations.AccessCollection(Reservations,
                    () =>
                    {
                        Reservations.AddRange(RESERVATION_MODELS);
                    }
                , true);
            }
            catch { throw; }
            finally { COLLECTION_ACCESS_LOCK.Release(); }
        }

        void RemoveReservation(int reservationId)
        {
            COLLECTION_ACCESS_LOCK.Wait();
            try
            {
                // Collects every row of the reservation, one per license key. The matches are
                // copied with ToList so the removal does not change the sequence while it is being
                // walked.
                var RESERVATION_MODELS = Reservations.Where(RV => RV.ReservationId == reservationId).ToList();
                BindingOperations.AccessCollection(Reservations,
                    () =>
                    {
                        RESERVATION_MODELS.ForEach(MODEL => Reservations.Remove(MODEL));
                    }
                , true);
            }
            catch { throw; }
            finally { COLLECTION_ACCESS_LOCK.Release(); }
        }

        void OnCloseCommand(Object param) { flyout.IsOpen = false; }
        /// <summary>
        /// This is async void, so any failure inside the task is caught and traced rather than
        /// passed to the event source. A release removes every row with that id, and any other
        /// change adds new rows.
        /// </summary>
        protected override async void OnLicenseReservationChange(object sender, LicenseReservationEventArgs e)
        {
            base.OnLicenseReservationChange(sender, e);
            try
            {
                await Task.Run(() =>
                {
                    if (e.Released)
                    { RemoveReservation(e.Reservation.Id); }
                    else { AddReservation(e.Reservation); }
                });
            }
            catch (Exception e1) { TraceException(e1); }
        }
    }
}
