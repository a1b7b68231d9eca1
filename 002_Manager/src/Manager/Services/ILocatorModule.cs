using System.Threading;
using System.Threading.Tasks;

namespace Manager.Services
{
    /// <summary>
    /// Module that keeps entities of the server and their view models; loaded after the log in.
    /// </summary>
    public interface ILocatorModule
    {
        Task InitializeAync(CancellationToken ct);
    }
}
