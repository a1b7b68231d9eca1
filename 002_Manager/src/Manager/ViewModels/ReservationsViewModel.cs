/*
 * MEF-exported view model behind the reservations scheduler screen, which uses the Syncfusion
 * schedule control. It holds what the scheduler binds to: resource types, host resources,
 * appointments and working hours. It also holds the cell, reservation and host currently picked in
 * the view. The Add, Edit and Delete commands are created on first read and hand their work to the
 * imported ReservationsModule. Changing CurrentCellDate or SelectedReservation calls
 * ResetCommands, and OnResetCommands then re-queries all three commands. Add prepares a new
 * ReservationDetailsViewModel with a default start, a 60-minute duration, a 6-character key and
 * the selected host, if any, before opening the editor.
 */
namespace Manager.ViewModels
{
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using Manager.Modules;
    using SharedLib;
    using SharedLib.ViewModels;
    using SkinInterfaces;
    using Syncfusion.UI.Xaml.Schedule;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;

	[Export]
	public class ReservationsViewModel : ViewModel
	{
		#region Variables

        private HostGroupSelectViewModel _hostGroups;

		private ObservableCollection<ResourceType> _schedulerResourceTypes;
		private string _schedulerResource;

		private ScheduleAppointmentCollection _schedulerReservations;
		/// <summary>
		/// Public fields backing WorkStartHour and WorkEndHour. Writing them directly raises no
		/// change notification, unlike the properties. They default to the full day, 0 to 24.
		/// </summary>
		public int _workStartHour = 0;
		public int _workEndHour = 24;

		private IExecutionChangedAwareCommand _advancedReservationSearchCommand;

		private List<SchedulerHostResourceViewModel> _hostResources;

		private bool _isEnumerating;
		private DateTime? _currentCellDate;
		private SchedulerReservationViewModel _selectedReservation;
		private Resource _selectedHost;

		private IExecutionChangedAwareCommand _addCommand;
		private IExecutionChangedAwareCommand _editCommand;
		private IExecutionChangedAwareCommand _deleteCommand;
		#endregion

		#region Properties

		[Import]
		public ReservationsModule Parent { get; protected set; }

		[Import]
		private IHostViewModelLocator HostLocator { get; set; }

		public DateTime? CurrentCellDate
		{
			get
			{
				return _currentCellDate;
			}
			set
			{
				// The value is stored and announced even when unchanged, and commands are always
				// re-queried.
				this._currentCellDate = value;
				this.RaisePropertyChanged(() => this.CurrentCellDate);
				this.ResetCommands();
			}
		}

		public SchedulerReservationViewModel SelectedReservation
		{
			get
			{
				return this._selectedReservation;
			}
			set
			{
				this._selectedReservation = value;
				this.RaisePropertyChanged(() => this.SelectedReservation);
				this.ResetCommands();
			}
		}

		/// <summary>
		/// Unlike the other selections, this setter does not reset commands, because no can-execute
		/// check reads it.
		/// </summary>
		public Resource SelectedHost
		{
			get
			{
				return this._selectedHost;
			}
			set
			{
				this._selectedHost = value;
				this.RaisePropertyChanged(() => this.SelectedHost);
			}
		}

        public HostGroupSelectViewModel HostGroups
        {
            get
            {
                if (_hostGroups == null)
                {
                    // Created on first read so bindings never see null. A null assigned through
                    // the setter is replaced on the next read.
                    _hostGroups = new HostGroupSelectViewModel();
                }
                return _hostGroups;
            }
            set
            {
                _hostGroups = value;
                this.RaisePropertyChanged(() => this.HostGroups);
            }
        }

		public ObservableCollection<ResourceType> SchedulerResourceTypes
		{
			get
			{
				if (_schedulerResourceTypes == null)
				{
					_schedulerResourceTypes = new ObservableCollection<ResourceType>();
				}
				return _schedulerResourceTypes;
			}
			set
			{
				_schedulerResourceTypes = value;
				this.RaisePropertyChanged(() => this.SchedulerResourceTypes);
			}
		}

		public string SchedulerResource
		{
			get
			{
				return _schedulerResource;
			}
			set
			{
				_schedulerResource = value;
				this.RaisePropertyChanged(() => this.SchedulerResource);
			}
		}

		public List<SchedulerHostResourceViewModel> SchedulerResourceHosts
		{
			get
			{
				if (_hostResources == null)
				{
					_hostResources = new List<SchedulerHostResourceViewModel>();
				}
				return _hostResources;
			}
			set
			{
				_hostResources = value;
				this.RaisePropertyChanged(() => this.SchedulerResourceHosts);
			}
		}

		/// <summary>
		/// There is no setter, so the single lazily created collection is kept for the object's
		/// lifetime; callers must change it in place.
		/// </summary>
		public ScheduleAppointmentCollection SchedulerReservations
		{
			get
			{
				if (this._schedulerReservations == null)
				{
					this._schedulerReservations = new ScheduleAppointmentCollection();
				}

				return this._schedulerReservations;
			}
		}

		public int WorkStartHour
		{
			get
			{
				return this._workStartHour;
			}
			set
			{
				this._workStartHour = value;
				this.RaisePropertyChanged(() => this.WorkStartHour);
			}
		}

		public int WorkEndHour
		{
			get
			{
				return this._workEndHour;
			}
			set
			{
				this._workEndHour = value;
				this.RaisePropertyChanged(() => this.WorkEndHour);
			}
		}

		public bool IsEnumerating
		{
			get
			{
				return this._isEnumerating;
			}
			set
			{
				this._isEnumerating = value;
				this.RaisePropertyChanged(() => this.IsEnumerating);
			}
		}
        public IExecutionChangedAwareCommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new SimpleCommand<object, object>(OnCanAddReservation, OnAddReservation);
                }
                return _addCommand;
            }
            set
            {
                _addCommand = value;
                this.RaisePropertyChanged(() => this.AddCommand);
            }
        }
        public IExecutionChangedAwareCommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new SimpleCommand<object, object>(OnCanEditReservation, OnEditReservation);
                }
                return _editCommand;
            }
            set
            {
                _editCommand = value;
                this.RaisePropertyChanged(() => this.EditCommand);
            }
        }
        public IExecutionChangedAwareCommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new SimpleCommand<object, object>(OnCanDeleteReservation, OnDeleteReservation);
                }
                return _deleteCommand;
            }
            set
            {
                _deleteCommand = value;
                this.RaisePropertyChanged(() => this.DeleteCommand);
            }
        }


        #endregion

        #region Command Handlers
        /// <summary>
        /// Adding is always allowed; the start time falls back to a default when no usable cell is
        /// selected.
        /// </summary>
        private bool OnCanAddReservation(object param) { return true; }
        private async void OnAddReservation(object param)
        {
            int selectedHostId = 0;
            if (SelectedHost != null)
            {
                // Convert.ToInt32 expects ResourceName to hold the numeric host id as text;
                // non-numeric text throws FormatException.
                selectedHostId = Convert.ToInt32(SelectedHost.ResourceName);
            }

            // GetValueOrDefault yields DateTime.MinValue when no cell is set, but the check below
            // always replaces that value.
            DateTime defaultDate = CurrentCellDate.GetValueOrDefault();
             
             // With no cell or a past cell, the start moves to the next half-hour boundary. At
             // 14:10 it becomes 14:30, and at 14:45 it becomes 15:00. At minute 30 exactly it
             // gives the current hour's :30.
             if(!CurrentCellDate.HasValue || CurrentCellDate.Value < System.DateTime.Now)
             { 
                int hoursToAdd = 0;
                int minutesToAdd = 30;
                if (DateTime.Now.Minute > 30)
                {
                    hoursToAdd = 1;
                    minutesToAdd = 0;
                }
                defaultDate = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, System.DateTime.Now.Hour, 0,0).AddHours(hoursToAdd).AddMinutes(minutesToAdd);
            }

            // Hosts is given a fresh list so the selected host below is added to this entity's own
            // list.
            ReservationDetailsViewModel entity = new ReservationDetailsViewModel()
            {
                Date = defaultDate,
                Duration = 60,
                Pin = KeyGenerator.GetUniqueKey(6),
                Hosts = new List<HostItemViewModel>() 
            };

            // Number and Name come from HostLocator by id; each gives its default value when no
            // host matches.
            if (SelectedHost != null)
            { 
                entity.Hosts.Add(new HostItemViewModel()
                {
                    Id = selectedHostId,
                    Number = HostLocator.EnumerableSource.Where(host => host.Id == selectedHostId).Select(host => host.Number).FirstOrDefault(),
                    Name = HostLocator.EnumerableSource.Where(host => host.Id == selectedHostId).Select(host => host.Name).FirstOrDefault()
                });
            }

            // Open up the Editor
            await Parent.OpenEditor(entity);
        }

        /// <summary>
        /// Editing needs a selected reservation, because OnEditReservation reads its
        /// ReservationDetails.
        /// </summary>
        private bool OnCanEditReservation(object param)
        {
            if (SelectedReservation == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes the selected reservation's existing details to the same editor that Add uses.
        /// </summary>
        private async void OnEditReservation(object param)
        {
            // Open up the Editor
            await Parent.OpenEditor(this.SelectedReservation.ReservationDetails);
        }

        /// <summary>
        /// Deleting also requires a selected reservation, though the id is not passed on.
        /// </summary>
        private bool OnCanDeleteReservation(object param)
        {
            if (this.SelectedReservation == null)
                return false;

            return true;
        }

        /// <summary>
        /// No argument is passed, so the module has to work out which reservation to delete.
        /// </summary>
        private async void OnDeleteReservation(object param)
        {
            await Parent.OnDeleteReservation();
        }
        #endregion

        /// <summary>
        /// Not created lazily like the other commands; it stays null until something assigns it.
        /// </summary>
        public IExecutionChangedAwareCommand AdvancedReservationSearchCommand
		{
			get
			{ 
				return this._advancedReservationSearchCommand;
			}
			set
			{
				this._advancedReservationSearchCommand = value;
				this.RaisePropertyChanged(() => this.AdvancedReservationSearchCommand);
			}
		}
        #region Method Overrides
        /// <summary>
        /// Reading the command properties here creates any command that does not exist yet, so none
        /// of the three calls runs on null.
        /// </summary>
        protected override void OnResetCommands()
		{
			base.OnResetCommands();

            this.AddCommand.RaiseCanExecuteChanged();
            this.EditCommand.RaiseCanExecuteChanged();
            this.DeleteCommand.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
