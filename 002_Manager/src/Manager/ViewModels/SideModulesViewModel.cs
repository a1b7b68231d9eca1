using System;
using System.ComponentModel.Composition;
using SharedLib.ViewModels;
using Manager.Modules;
using Manager.Services;

namespace Manager.ViewModels
{
    /// <summary>
    /// ViewModel for container of side module.
    /// </summary>
    [Export]
    public class SideModulesViewModel : SelectViewModelBaseOfType<Lazy<IManagerSideModule, IPluginMetaDataView>, NullView>
    {
    }
}
