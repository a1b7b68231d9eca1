/*
 * Extends the host computer view model with a selectable icon. When converting back with ToSource,
 * it writes the chosen icon's Id into the entity's IconId, or leaves IconId null when no icon is
 * set.
 */
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(HostComputerEditViewModelProxy))]
    public class HostComputerEditViewModelProxy : HostComputerViewModel, IHostIconReference
    {
        private IconViewModel icon;
        public IconViewModel Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value); }
        }

        public override HostComputer ToSource()
        {
            HostComputer item = base.ToSource();
            item.IconId = this.Icon == null ? (int?)null : this.Icon.Id;
            return item;
        }
    }
}
