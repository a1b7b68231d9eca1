/*
 * Plain bindable set of reservation search criteria. Every setter only stores its value through
 * SetProperty and raises a change, with no validation. Each field is nullable or a reference type
 * except Status. Nothing here enforces relationships between fields, such as DateFrom falling
 * before DateTo.
 */
namespace Manager.ViewModels
{
    using System;

    /// <summary>
    /// No validation or computed properties, unlike ReservationDetailsViewModel; this class only
    /// carries values to whatever reads them.
    /// </summary>
    public class ReservationFilterViewModel : SharedLib.ViewModels.ViewModel
    {
        private int? _id;
        private int? _userId;
        private string _username;
        private DateTime? _dateFrom;
        private DateTime? _dateTo;
        private string _contactPhone;
        private string _contactEmail;
        private string _note;
        private string _pin;
        /// <summary>
        /// Status is a non-nullable enum, so unlike the other fields it always holds a value,
        /// starting at the enum's default.
        /// </summary>
        private SharedLib.ReservationStatus _status;

        /// <summary>
        /// Id and UserId are nullable here, unlike the non-nullable Id in
        /// ReservationDetailsViewModel, so a criterion can be left unset.
        /// </summary>
        public int? Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value, () => Id);
            }
        }

        public int? UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                SetProperty(ref _userId, value, () => UserId);
            }
        }

        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                SetProperty(ref _username, value, () => Username);
            }
        }

        /// <summary>
        /// DateFrom and DateTo are independent nullable bounds. Either, both or neither can be set.
        /// </summary>
        public DateTime? DateFrom
        {
            get
            {
                return _dateFrom;
            }
            set
            {
                SetProperty(ref _dateFrom, value, () => DateFrom);
            }
        }

        public DateTime? DateTo
        {
            get
            {
                return _dateTo;
            }
            set
            {
                SetProperty(ref _dateTo, value, () => DateTo);
            }
        }

        public string ContactPhone
        {
            get
            {
                return _contactPhone;
            }
            set
            {
                SetProperty(ref _contactPhone, value, () => ContactPhone);
            }
        }

        public string ContactEmail
        {
            get
            {
                return _contactEmail;
            }
            set
            {
                SetProperty(ref _contactEmail, value, () => ContactEmail);
            }
        }

        public string Note
        {
            get
            {
                return _note;
            }
            set
            {
                SetProperty(ref _note, value, () => Note);
            }
        }

        public string Pin
        {
            get
            {
                return _pin;
            }
            set
            {
                SetProperty(ref _pin, value, () => Pin);
            }
        }

        public SharedLib.ReservationStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                SetProperty(ref _status, value, () => Status);
            }
        }
    }
}
