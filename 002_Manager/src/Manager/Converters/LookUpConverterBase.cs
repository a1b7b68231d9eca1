/*
 * Base for lookup converters: each instance resolves the IEntityDependencyLocator from the shared
 * composition container when constructed and exposes it only to subclasses.
 */
using SharedLib.Plugins;
using Manager.Services;

namespace Manager.Converters
{
    public abstract class LookUpConverterBase
    {
        public LookUpConverterBase()
        {
            Locator = ImportComposer.Container.GetExportedValue<IEntityDependencyLocator>();
        }

        /// <summary>
        /// The dependency locator
        /// </summary>
        protected IEntityDependencyLocator Locator
        {
            get;
            private set;
        }
    }
}
