/*
 * Lists SMS provider items and keeps the selected item in sync with a nullable provider Guid in
 * both directions. Validation and modification checks look only at the selected item. While the
 * gateway switch is off, that item's validation is also reset. Resetting modifications clears them
 * on every item.
 */
using CoreLib;
using SharedLib;
using SharedLib.ViewModels;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace Manager.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class SmsProvidersViewModel : ItemsListViewModelBaseOfType<SmsProviderViewModel, NullView>
	{
		private bool isEnabled;
		private Guid? current;

		[ImportingConstructor]
		public SmsProvidersViewModel()
		{
			IsTrackingModifications = true;
			IsItemsPropertyChangeTracking = true;
		}

		public bool IsSMSGateWayEnabled
		{
			get => isEnabled;
			set => SetProperty(ref isEnabled, value);
		}

		public Guid? Current
		{
			get => current;
			set
			{
				SetProperty(ref current, value);
				// Select the first item whose provider Guid equals the new value, or nothing if no
				// item matches.
				SelectedItem = this != null ? this.Items.Where(a => a.SmsProvider.Guid == current).FirstOrDefault() : null;
			}

		}

		[IgnorePropertyModification]
		public override bool HasModifications
		{
			get
			{
				if (base.HasModifications)
					return true;

				// Unsaved edits on items other than the selected one do not count here.
				return SelectedItem?.HasModifications ?? false;
			}
		}

		[IgnorePropertyModification]
		public override bool IsValid
		{
			get
			{
				// A disabled gateway, or an enabled one with nothing selected, is always valid.
				if (IsSMSGateWayEnabled)
				{
					if (SelectedItem == null)
						return true;
					return SelectedItem.IsValid;
				}
				else
					return true;
			}
		}

		public override bool Validate()
		{
			// Turning the gateway off clears the selected item's errors so they stop showing.
			if (IsSMSGateWayEnabled)
				SelectedItem?.Validate();
			else
				SelectedItem?.ResetValidation();
			return base.Validate();
		}

		protected override void OnResetModifications()
		{
			base.OnResetModifications();

			this.Items.ToList().ForEach(a=>a.ResetModifications());
		}

		protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
		{
			// Toggling the switch changes which rules apply, so validation runs again and
			// listeners are told the errors changed.
			if (args.PropertyName == nameof(IsSMSGateWayEnabled))
			{
				Validate();
				RaiseErrorsChanged();
			}

			if (args.PropertyName == nameof(SelectedItem))
			{
				// Keep Current matching the new selection, then validate the newly selected item.
				Current = SelectedItem?.SmsProvider.Guid;
				Validate();
			}
			base.OnPropertyChanged(sender, args);
		}

		protected override void OnItemErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			base.OnItemErrorsChanged(sender, e);

			// Error changes on any item are passed on as error changes of this list.
			RaiseErrorsChanged();
		}
	}
}
