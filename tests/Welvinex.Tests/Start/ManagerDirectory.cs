using System;
using System.IO;
using Xunit;

namespace Welvinex.Tests.Start
{
    /// <summary>
    /// Runs a test in a directory of its own as the current directory, where the Manager keeps Manager.json.
    /// </summary>
    public sealed class ManagerDirectory : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;

        public ManagerDirectory()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "manager-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
            Environment.CurrentDirectory = Path;
        }

        public string Path { get; }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(Path, true);
        }
    }

    /// <summary>
    /// The tests that change the current directory run one after the other.
    /// </summary>
    [CollectionDefinition(nameof(ManagerDirectory), DisableParallelization = true)]
    public class ManagerDirectoryCollection
    {
    }
}
