/*
 * Prepares a host for file management. After loading the host entity, FromSource points the
 * imported file view's local side at a fresh local host named with the localized LOCALHOST text,
 * and its remote side at this host.
 */
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.Plugins.Advanced;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class HostComputerManagementViewModel : HostComputerViewModelBase, IHostComputerManagementViewModel
    {
        [Import]
        public FileSystemManagmentViewModel Files
        {
            get; protected set;
        }
        public override void FromSource(HostComputer source)
        {
            base.FromSource(source);
            // Files must be imported before FromSource is called, or these lines throw.
            Files.Local.Host = ImportComposer.Container.GetExportedValue<LocalHostComputerViewModel>();
            Files.Local.Host.HostName = LocalizationService.Loc("LOCALHOST");
            Files.Remote.Host = this;
        }
    }
}
