/*
 * Registers a client reservations side module whose view comes from an imported view model, which
 * receives its view through constructor injection.
 */
using IntegrationLib;
using Manager.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ServerService;
using SharedLib.ViewModels;
using System.ComponentModel.Composition;

namespace Manager.Modules.SideModule
{
    [Export(typeof(IManagerSideModule))]
    [Export(typeof(IInitEnumerator))]
    [PluginMetadata(Name = "MODULE_CLIENT_RESERVATIONS", Description = "MODULE_CLIENT_RESERVATIONS_DESCRIPTION")]
    [PartNotDiscoverable]
    public class ReservationsSideModule : ManagerSideModuleBase
    {
        [Import]
        public ReservationSideModuleViewModel ViewModel { get; set; }

        public override object View
        {
            get { return ViewModel.View; }
        }
    }

    [Export]
    public class ReservationSideModuleViewModel : ViewAwareViewModel<ReservationSideModuleView>
    {
        [ImportingConstructor]
        public ReservationSideModuleViewModel(ReservationSideModuleView view) : base(view)
        {
        }
    }
}
