/*
 * Ordered list of preset money values, with IsTrackingModifications and IsUpdatingItemOrder set on
 * the base list.
 */
using System.ComponentModel.Composition;
using Welvinex;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	[Export]
	public class PresetsTimeMoneyViewModel : ItemsListViewModelBase<PresetTimeSaleMoneyViewModel, NullView>
	{
		[ImportingConstructor]
		public PresetsTimeMoneyViewModel()
		{
			IsTrackingModifications = true;
			IsUpdatingItemOrder = true;
		}
	}
}
