/*
 * Creates ICoreProcess instances by forwarding to the static CoreProcess.Start and
 * CoreProcess.StartAsync. It also hands out fresh CoreProcessStartInfo objects for callers to fill
 * in before starting.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using SharedLib.Dispatcher;
using CoreLib.Diagnostics;

namespace Manager.Services
{
    /// <summary>
    /// Because the part is NonShared, each import receives its own factory instance.
    /// </summary>
    [Export(typeof(ICoreProcessFactory))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CoreProcessFactory : ICoreProcessFactory
    {
        public ICoreProcess Start(ICoreProcessStartInfo startInfo, IMessageDispatcher dispatcher)
        {
            return CoreProcess.Start(startInfo, dispatcher);
        }

        public Task<ICoreProcess> StartAsync(ICoreProcessStartInfo startInfo, IMessageDispatcher dispatcher)
        {
            return CoreProcess.StartAsync(startInfo, dispatcher);
        }

        public ICoreProcessStartInfo CreateStartInfo()
        {
            return new CoreProcessStartInfo();
        }
    }
}
