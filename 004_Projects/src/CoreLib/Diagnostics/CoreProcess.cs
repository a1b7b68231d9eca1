using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedLib.Commands;
using SharedLib.Dispatcher;

namespace CoreLib.Diagnostics
{
    /// <summary>
    /// A process of a host, as the host reports it.
    /// </summary>
    [Serializable]
    public class CoreProcess : ICoreProcess
    {
        public int Id { get; set; }

        public int ParentId { get; set; }

        public string ProcessName { get; set; }

        public int BasePriority { get; set; }

        public string CommandLine { get; set; }

        public string CurrentDirectory { get; set; }

        public DateTime StartTime { get; set; }

        public TimeSpan TotalProcessorTime { get; set; }

        public TimeSpan UserProcessorTime { get; set; }

        public CoreProcessModule MainModule { get; set; } = new CoreProcessModule();

        /// <summary>
        /// Starts the process on the host the dispatcher reaches.
        /// </summary>
        public static ICoreProcess Start(ICoreProcessStartInfo startInfo, IMessageDispatcher dispatcher)
        {
            return StartAsync(startInfo, dispatcher).GetAwaiter().GetResult();
        }

        public static async Task<ICoreProcess> StartAsync(ICoreProcessStartInfo startInfo, IMessageDispatcher dispatcher)
        {
            if (startInfo == null)
            {
                throw new ArgumentNullException(nameof(startInfo));
            }

            var info = new CoreProcessStartInfo { FileName = startInfo.FileName, Arguments = startInfo.Arguments, WorkingDirectory = startInfo.WorkingDirectory };
            return (ICoreProcess)await RunAsync(dispatcher, SystemOperations.ProcessStart, info).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the processes running on the host the dispatcher reaches.
        /// </summary>
        public static async Task<IEnumerable<ICoreProcess>> GetProcessesAsync(IMessageDispatcher dispatcher)
        {
            return (IEnumerable<ICoreProcess>)await RunAsync(dispatcher, SystemOperations.ProcessGetList).ConfigureAwait(false);
        }

        private static async Task<object> RunAsync(IMessageDispatcher dispatcher, SystemOperations operationType, params object[] parameters)
        {
            dispatcher.ThrowIfInvalidDispatcher();
            var args = new object[parameters.Length + 1];
            args[0] = operationType;
            parameters.CopyTo(args, 1);

            var operation = dispatcher.CreateSyncOperation(CommandType.SystemOperation, args);
            await operation.StartAsync().ConfigureAwait(false);
            await operation.WaitCompleteAsync().ConfigureAwait(false);
            return ((object[])operation.Data)[0];
        }
    }

    /// <summary>
    /// The main module of a process: its file and version information.
    /// </summary>
    [Serializable]
    public class CoreProcessModule
    {
        public string FileName { get; set; }

        public string FileVersion { get; set; }

        public string Description { get; set; }

        public string CompanyName { get; set; }

        public byte[] IconData { get; set; }
    }

    /// <summary>
    /// What to start as a process on a host.
    /// </summary>
    [Serializable]
    public class CoreProcessStartInfo : ICoreProcessStartInfo
    {
        public string FileName { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }
    }
}
