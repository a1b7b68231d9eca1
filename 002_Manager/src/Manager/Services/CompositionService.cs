/*
 * Forwards each call unchanged to the shared ImportComposer.Container, so parts can resolve,
 * lazily fetch and release exports through ICompositionService.
 */
using System;
using System.ComponentModel.Composition;
using SharedLib.Plugins;

namespace Manager.Services
{
    [Export]
    [Export(typeof(ICompositionService))]
    public class CompositionService : ICompositionService
    {
        public T GetExportedValue<T>()
        {
            return ImportComposer.Container.GetExportedValue<T>();
        }

        public Lazy<T> GetExport<T>()
        {
            return ImportComposer.Container.GetExport<T>();
        }

        /// <summary>
        /// In MEF, releasing an export lets the container let go of NonShared part instances it
        /// would otherwise keep.
        /// </summary>
        public void ReleaseExport<T>(Lazy<T> export)
        {
            ImportComposer.Container.ReleaseExport<T>(export);
        }
    }
}
