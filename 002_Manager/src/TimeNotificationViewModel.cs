/*
 * Edits one time-left warning: a minute value, a display choice from 0 to 2, and a
 * minimize-windows switch, converted to and from the TimeNotification flags. FromSource splits the
 * flags into the three properties and ToSource rebuilds them. Validation of the minute checks the
 * sibling warnings in TimeNotifications so that no two share a minute.
 */
using Manager.Services;
using ServerService;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class TimeNotificationViewModel : TrackModificationsViewModel<NullView>, ISourceConverter<TimeNotification>
	{
		[Import]
		TimeNotificationsViewModel TimeNotifications { get; set; }
		[Import]
		public LocalizationService LocalizationService { get; protected set; }

		int timeLeftWarning;

		[Required]
		public int TimeLeftWarning
		{
			get
			{
				return timeLeftWarning;
			}
			set
			{
				SetPropertyAndValidate(ref timeLeftWarning, value);
			}
		}

		int timeLeftWarningType;

		public int TimeLeftWarningType
		{
			get
			{
				return timeLeftWarningType;
			}
			set
			{
				SetProperty(ref timeLeftWarningType, value);
			}
		}

		bool timeLeftWarningTypeMinimizeWindows;

		public bool TimeLeftWarningTypeMinimizeWindows
		{
			get
			{
				return timeLeftWarningTypeMinimizeWindows;
			}
			set
			{
				SetProperty(ref timeLeftWarningTypeMinimizeWindows, value);
			}
		}


		/// <summary>
		/// Extends the Required check, for TimeLeftWarning only: if another item in
		/// TimeNotifications.Items has the same minute, a localized error is attached. Items are
		/// compared by reference, so this one is skipped. Example: with items at 5 and 10, setting
		/// this one to 5 gives the error.
		/// </summary>
		protected override void AfterValidatePropery(string propertyName, object value)
		{
			if (propertyName == nameof(TimeLeftWarning))
			{
				if (TimeNotifications.Items.Where(a => a != this && a.TimeLeftWarning == TimeLeftWarning).Count() > 0)
				{
					AddError(propertyName, LocalizationService.Loc("VE_MINUTE_USED"));
				}
			}
		}

		#region ISourceConverter

		public TimeNotification ToSource()
		{
			var result = new TimeNotification();

			result.TimeLeftWarning = this.TimeLeftWarning;
			
			// 0 is toast, 1 is message, 2 is both; any other value adds no display flag.
			switch (this.TimeLeftWarningType)
			{
				case 0:
					result.TimeLeftWarningType |= SharedLib.TimeLeftWarningType.Toast;
					break;
				case 1:
					result.TimeLeftWarningType |= SharedLib.TimeLeftWarningType.Message;
					break;
				case 2:
					result.TimeLeftWarningType |= SharedLib.TimeLeftWarningType.Toast;
					result.TimeLeftWarningType |= SharedLib.TimeLeftWarningType.Message;
					break;
			}

			if (this.TimeLeftWarningTypeMinimizeWindows)
			{
				result.TimeLeftWarningType |= SharedLib.TimeLeftWarningType.MinimizeWindows;
			}

			return result;
		}

		public void FromSource(TimeNotification source)
		{
			this.TimeLeftWarning = source.TimeLeftWarning;

			// Both flags give 2, Message alone gives 1, and anything else (Toast alone or neither
			// flag) gives 0, which ToSource writes back as Toast.
			this.TimeLeftWarningType = source.TimeLeftWarningType.HasFlag(SharedLib.TimeLeftWarningType.Message) && source.TimeLeftWarningType.HasFlag(SharedLib.TimeLeftWarningType.Toast) ? 2 : 
				source.TimeLeftWarningType.HasFlag(SharedLib.TimeLeftWarningType.Message) ? 1 : 0;

			this.TimeLeftWarningTypeMinimizeWindows = source.TimeLeftWarningType.HasFlag(SharedLib.TimeLeftWarningType.MinimizeWindows);
		}

	
		#endregion
	}
}
