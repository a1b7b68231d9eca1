/*
 * Lists PluginLibViewModel items, with the plugins view supplied through the importing constructor
 * and passed to the base.
 */
using System.ComponentModel.Composition;
using Manager.Views;
using SharedLib.ViewModels;
using SharedLib.Views;

namespace Manager.ViewModels
{
	[Export]
	public class PluginLibsViewModel : ItemsListViewModelBase<PluginLibViewModel, IView>
	{
		[ImportingConstructor]
		public PluginLibsViewModel(PluginsView view) : base(view)
		{
			IsTrackingModifications = true;
		}
	}
}
