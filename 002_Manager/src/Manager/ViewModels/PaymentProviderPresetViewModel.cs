/*
 * Holds one preset payment amount, set through SetPropertyAndValidate, with attributes that
 * require a value of at least 0.01.
 */
using System;
using System.ComponentModel.Composition;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	[Export]
	public class PaymentProviderPresetViewModel: TrackModificationsViewModel<NullView>
	{
		private decimal amount;
		[System.ComponentModel.DataAnnotations.Required]
		[System.ComponentModel.DataAnnotations.Range(0.01d, double.MaxValue)]
		public decimal Amount
		{
			get => amount;
			set => SetPropertyAndValidate(ref amount, value);
		}
	}
}
