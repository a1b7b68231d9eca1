/*
 * Schedule appointment that keeps the reservation it was built from, set once in the constructor
 * and read-only after that, so a schedule item can lead back to its reservation.
 */
using Syncfusion.UI.Xaml.Schedule;

namespace Manager.ViewModels
{
    public class SchedulerReservationViewModel : ScheduleAppointment
    {
        public SchedulerReservationViewModel(ReservationDetailsViewModel reservationDetails)
        {
            _reservationDetails = reservationDetails;
        }

        private readonly ReservationDetailsViewModel _reservationDetails;

        public ReservationDetailsViewModel ReservationDetails
        {
            get { return _reservationDetails; }
        }
    }
}
