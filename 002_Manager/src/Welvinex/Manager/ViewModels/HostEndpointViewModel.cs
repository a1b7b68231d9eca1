/*
 * View model for a host endpoint that converts to and from the HostEndpoint entity. It adds only
 * MaximumUsers to the common host fields, which the base class copies in both directions, and it
 * is exported NonShared, so each import is a new instance.
 */
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(HostEndpointViewModel))]
    public class HostEndpointViewModel : HostViewModelBase, ISourceConverter<HostEndpoint>, IHostEndpointViewModel
    {
        #region Methods

        public virtual HostEndpoint ToSource()
        {
            HostEndpoint source = new HostEndpoint() { MaximumUsers = MaximumUsers };
            base.ToSource(source);
            return source;
        }

        public virtual void FromSource(HostEndpoint source)
        {
            base.FromSource(source);
            MaximumUsers = source.MaximumUsers;
        }
        #endregion
    }
}
