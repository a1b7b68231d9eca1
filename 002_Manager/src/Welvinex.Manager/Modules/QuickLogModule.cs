/*
 * Exposes the imported message log view model's view as a side module that supplies no header
 * template.
 */
using IntegrationLib;
using Manager.Properties;
using Manager.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Manager.Modules
{
    [Export(typeof(IManagerSideModule))]
    [PluginMetadata(Name = "MODULE_QUICK_LOG", Description = "MODULE_QUICK_LOG_DESCRIPTION")]
    public class QuickLogModule : ManagerSideModuleBase
    {
        [Import]
        private MessageLogViewModel ViewModel { get; set; }

        public override object View
        {
            get { return ViewModel.View; }
        }

        public override string HeaderTemplate
        {
            // Null means no header template is supplied for this module.
            get { return null; }
        }
    }
}
