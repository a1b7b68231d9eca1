/*
 * Maps a host computer view model to and from the HostComputer entity, copying group id, host name
 * and MAC address, while the base class ToSource and FromSource overloads copy the shared host
 * fields.
 */
using Welvinex.DAL.Entities;
using SharedLib;

namespace Manager.ViewModels
{
    public abstract class HostComputerViewModelBase : HostViewModelBase, ISourceConverter<HostComputer>, IHostComputerViewModel
    {
        #region Methods

        public virtual HostComputer ToSource()
        {
            HostComputer source = new HostComputer() { HostGroupId = HostGroupId, Hostname = HostName, MACAddress = MacAddress };
            base.ToSource(source);
            return source;
        }

        public virtual void FromSource(HostComputer source)
        {
            base.FromSource(source);
            HostGroupId = source.HostGroupId;
            HostName = source.Hostname;
            MacAddress = source.MACAddress;
        }
        #endregion
    }
}
