/*
 * Abstract MEF base that is not catalogued itself, but each subclass is exported as
 * IManagerSideModule, must supply View, and may override the empty Initialize, Start and Stop
 * hooks.
 */
using System.ComponentModel.Composition;
using IntegrationLib;

namespace Manager.Modules
{
    [PartNotDiscoverable]
    [InheritedExport(typeof(IManagerSideModule))]
    public abstract class ManagerSideModuleBase : SwitchinModule<IManagerSideModule>, IManagerSideModule
    {
        public abstract object View { get; }

        public virtual string HeaderTemplate { get; protected set; }

        public virtual void Initialize() { }
        public virtual void Start() { }
        public virtual void Stop() { }
    }
}
