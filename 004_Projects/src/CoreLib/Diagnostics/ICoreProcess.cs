using System;
using System.Threading.Tasks;
using SharedLib.Dispatcher;

namespace CoreLib.Diagnostics
{
    /// <summary>
    /// A process running on a host.
    /// </summary>
    public interface ICoreProcess
    {
        int Id { get; }

        int ParentId { get; }

        string ProcessName { get; }

        int BasePriority { get; }

        string CommandLine { get; }

        string CurrentDirectory { get; }

        DateTime StartTime { get; }

        TimeSpan TotalProcessorTime { get; }

        TimeSpan UserProcessorTime { get; }

        CoreProcessModule MainModule { get; }
    }

    /// <summary>
    /// What to start as a process on a host.
    /// </summary>
    public interface ICoreProcessStartInfo
    {
        string FileName { get; set; }

        string Arguments { get; set; }

        string WorkingDirectory { get; set; }
    }

    /// <summary>
    /// Starts processes on the host a dispatcher reaches.
    /// </summary>
    public interface ICoreProcessFactory
    {
        ICoreProcess Start(ICoreProcessStartInfo startInfo, IMessageDispatcher dispatcher);

        Task<ICoreProcess> StartAsync(ICoreProcessStartInfo startInfo, IMessageDispatcher dispatcher);

        ICoreProcessStartInfo CreateStartInfo();
    }
}
