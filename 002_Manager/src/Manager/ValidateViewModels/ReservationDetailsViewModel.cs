/*
 * Holds one reservation's editable state: start date, duration in minutes, contact details, users,
 * hosts, PIN and status. Validation runs through the base class. The Date and Duration setters
 * also raise a change for the computed EndDate so bound views refresh it. Date, ContactPhone and
 * ContactEmail validate as they are set, and HasSelectedHosts and HasConflicts are set and then
 * validated explicitly. AfterValidatePropery then adds or removes a generic error for Date,
 * HasSelectedHosts and HasConflicts, which turns host selection and overlap state into validation
 * errors.
 */
namespace Manager.ViewModels
{
    using SharedLib;
    using SharedLib.ViewModels;
    using SharedLib.Views;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations;

    public class ReservationDetailsViewModel : ValidateViewModelBase<IView>
    {
		#region Variables
		private int _id;
		private int? _userId;
		private string _username;
		private DateTime _date;
		private int _duration;
		private string _contactPhone;
		private string _contactEmail;
		private string _note;
		private string _pin;
		private ReservationStatus _status;

		private ObservableCollection<UserItemViewModel> _users;

		private List<HostItemViewModel> _hosts;
		
		private bool _hasSelectedHosts;
		private bool _hasConflicts;

		#endregion
		
		#region Properties
		public int Id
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
		
		public DateTime Date
		{
			get
			{
				return _date;
			}
			set
			{
				// Validation runs before EndDate is announced, so the Date error state is already
				// current when views re-read EndDate.
				SetPropertyAndValidate(ref _date, value, () => Date);
				RaisePropertyChanged(() => EndDate);
			}
		}
		
		public int Duration
		{
			get
			{
				return _duration;
			}
			set
			{
				// Duration is not validated, so zero or a negative value gives an EndDate at or
				// before Date.
				SetProperty(ref _duration, value, () => Duration);
				RaisePropertyChanged(() => EndDate);
			}
		}
		
		/// <summary>
		/// Derived on every read and never stored. For example, Date 10:00 with Duration 90 gives
		/// 11:30.
		/// </summary>
		public DateTime EndDate => Date.AddMinutes(Duration);
		
		[MaxLength(20)]
		[PhoneNullEmptyValidation()]
		[DataType(System.ComponentModel.DataAnnotations.DataType.PhoneNumber)]
		public string ContactPhone
		{
			get
			{
				return _contactPhone;
			}
			set
			{
				SetPropertyAndValidate(ref _contactPhone, value, () => ContactPhone);
			}
		}
		
		[MaxLength(254)]
		[EmailNullEmptyValidation()]
		public string ContactEmail
		{
			get
			{
				return _contactEmail;
			}
			set
			{
				SetPropertyAndValidate(ref _contactEmail, value, () => ContactEmail);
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

		public ObservableCollection<UserItemViewModel> Users
		{
			get
			{
				// Created on first read so callers can add items without a null check. If the
				// setter stores null, the next read replaces it with an empty collection.
				if (_users == null)
				{
					_users = new ObservableCollection<UserItemViewModel>();
				}
				return _users;
			}
			set
			{
				SetProperty(ref _users, value, () => Users);
			}
		}

		/// <summary>
		/// Lazily created like Users. Because this is a plain List, adding or removing items raises
		/// no collection notification; only replacing the whole list does.
		/// </summary>
		public List<HostItemViewModel> Hosts
		{
			get
			{
				if (_hosts == null)
				{
					_hosts = new List<HostItemViewModel>();
				}
				return _hosts;
			}
			set
			{
				SetProperty(ref _hosts, value, () => Hosts);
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

		public ReservationStatus Status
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

		public bool HasSelectedHosts
		{
			get
			{
				return _hasSelectedHosts;
			}
			set
			{
				SetProperty(ref _hasSelectedHosts, value, () => HasSelectedHosts);
				// Validation is triggered explicitly after storing the value, so the check in
				// AfterValidatePropery sees the current Hosts. It runs even when the value did not
				// change.
				ValidateProperty(value, () => HasSelectedHosts);
			}
		}

		public bool HasConflicts
		{
			get
			{
				return _hasConflicts;
			}
			set
			{
				SetProperty(ref _hasConflicts, value, () => HasConflicts);
				// Same explicit validation as HasSelectedHosts, so setting the flag always
				// re-evaluates its error.
				ValidateProperty(value, () => HasConflicts);
			}
		}
		#endregion
		
		protected override void AfterValidatePropery(string propertyName, object value)
		{
			// A Date more than one day before now is rejected. For example, at 12:00 on the 10th,
			// 11:59 on the 9th fails and 12:01 on the 9th passes. A valid Date removes any earlier
			// error.
			if (propertyName == GetPropertyName(() => Date))
			{
				if (value != null)
				{
					if (Date < DateTime.Now.AddDays(-1))
					{
						var error = "The field is invalid.";
						AddError(propertyName, error);
					}
					else
					{
						RemoveError(propertyName);
					}
				}
			}

            if (propertyName == GetPropertyName(() => HasSelectedHosts))
            {
                if (value != null)
                {
                    // This check ignores the flag's own value and tests Hosts.Count. Any
                    // validation of HasSelectedHosts therefore errors only while the host list is
                    // empty.
                    if (Hosts.Count == 0)
                    {
                        var error = "The field is invalid.";
                        AddError(propertyName, error);
                    }
                    else
                    {
                        RemoveError(propertyName);
                    }
                }
            }

			if (propertyName == GetPropertyName(() => HasConflicts))
			{
				if (value != null)
				{
					// The error simply mirrors the flag: true adds the error and false removes it.
					if (HasConflicts)
					{
						var error = "The field is invalid.";
						AddError(propertyName, error);
					}
					else
					{
						RemoveError(propertyName);
					}
				}
			}
		}
    }
}
