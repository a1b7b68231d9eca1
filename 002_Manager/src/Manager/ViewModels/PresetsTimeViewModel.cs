/*
 * Ordered list of preset time values, with IsTrackingModifications and IsUpdatingItemOrder set on
 * the base list.
 */
using System.ComponentModel.Composition;
using Welvinex;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	[Export]
	public class PresetsTimeViewModel : ItemsListViewModelBase<PresetTimeSaleViewModel, NullView>
	{
		[ImportingConstructor]
		public PresetsTimeViewModel()
		{
			IsTrackingModifications = true;
			IsUpdatingItemOrder = true;
		}
	}
}
