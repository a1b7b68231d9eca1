/*
 * Combines four imported child view models into one preset screen. Validity needs the base and
 * every child to be valid, modifications are reported if any of them has one, and resetting runs
 * the base reset and then each child's.
 */
using System.ComponentModel.Composition;
using Welvinex;
using Manager.Views;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	[Export]
	public class PresetsViewModel : SelectViewModelBase<object, PresetsView>
	{
		[ImportingConstructor]
		public PresetsViewModel(PresetsView view) : base(view)
		{
		}

		[Import]
		public PresetsTimeViewModel Time { get; protected set; }
		[Import]
		public PresetsTimeMoneyViewModel Money { get; protected set; }
		[Import]
		public PaymentProvidersConfigViewModel PaymentProvidersConfig { get; protected set; }
		[Import]
		public PaymentProviderPresetsViewModel PaymentProviderPresets { get; protected set; }


		public override bool IsValid
		{
			get
			{
				// && stops at the first invalid part, so later children are not queried once one
				// fails.
				return base.IsValid && Time.IsValid && Money.IsValid && PaymentProvidersConfig.IsValid && PaymentProviderPresets.IsValid;
			}
		}

		protected override void OnResetModifications()
		{
			base.OnResetModifications();
			Time.ResetModifications();
			Money.ResetModifications();
			PaymentProvidersConfig.ResetModifications();
			PaymentProviderPresets.ResetModifications();
		}

		/// <summary>
		/// Reports modifications if the base or any one of the four children has any.
		/// </summary>
		public override bool HasModifications => base.HasModifications || Time.HasModifications || Money.HasModifications || PaymentProvidersConfig.HasModifications || PaymentProviderPresets.HasModifications;
	}
}
