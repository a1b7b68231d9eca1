using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CyClone;
using CyClone.Core;
using Xunit;

namespace Welvinex.Tests.CyClone
{
    public class StructureTests : IDisposable
    {
        // creation times and attributes do not round-trip under Mono: compare by length and content
        private const FileInfoLevel Level = FileInfoLevel.FilesOnly | FileInfoLevel.DirectoriesOnly | FileInfoLevel.Length
            | FileInfoLevel.Hash | FileInfoLevel.ExtraItems;

        private readonly string _root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _source;
        private readonly string _destination;

        public StructureTests()
        {
            _source = Path.Combine(_root, "source");
            _destination = Path.Combine(_root, "destination");

            Write(_source, "same.txt", "unchanged");
            Write(_source, Path.Combine("sub", "changed.txt"), "new content");
            Write(_source, Path.Combine("added", "new.txt"), "added");
            Directory.CreateDirectory(Path.Combine(_source, "empty"));
            Write(_destination, "same.txt", "unchanged");
            Write(_destination, Path.Combine("sub", "changed.txt"), "old");
            Write(_destination, "removed.txt", "gone");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private static void Write(string root, string relativePath, string content)
        {
            var path = Path.Combine(root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        private cyStructure Snapshot()
        {
            var structure = new cyStructure(_source) { InfoLevel = Level };
            structure.Get(true);
            return structure;
        }

        [Fact]
        public void CompareReportsAddedChangedAndRemovedEntries()
        {
            var structure = Snapshot();

            var diff = structure.Compare(new cyDirectoryInfo(_destination, true));

            var byPath = diff.ToDictionary(d => structure.Entries.Single(e => e.Id == d.Key).RelativePath, d => d.Value);
            Assert.Equal(new[] { "added", Path.Combine("added", "new.txt"), "empty", Path.Combine("sub", "changed.txt") }, byPath.Keys.OrderBy(k => k, StringComparer.Ordinal));
            Assert.Equal(FileInfoLevel.Create, byPath["added"]);
            Assert.Equal(FileInfoLevel.Create, byPath["empty"]);
            Assert.Equal(FileInfoLevel.Create, byPath[Path.Combine("added", "new.txt")]);
            Assert.Equal(FileInfoLevel.Length | FileInfoLevel.Hash, byPath[Path.Combine("sub", "changed.txt")]);
            Assert.Equal(Path.Combine(_destination, "removed.txt"), Assert.Single(diff.Extras).FullName);
        }

        [Fact]
        public void SyncMakesTheDestinationEqualAndReportsProgress()
        {
            var structure = Snapshot();
            var destination = new cyDirectoryInfo(_destination, true);
            var update = structure.FromDiffList(structure.Compare(destination));
            update.Create(_destination, true);

            var sync = new cyFileStructureSync(update);
            var progress = new List<StructureSyncProgressEventArgs>();
            var errors = new List<Exception>();
            sync.Progress += (sender, e) => progress.Add((StructureSyncProgressEventArgs)e);
            sync.Error += (sender, e) => errors.Add(e.Exception);
            sync.Sync(destination, false, CancellationToken.None);

            Assert.Empty(errors);
            var after = Snapshot().Compare(new cyDirectoryInfo(_destination, true));
            Assert.Empty(after);
            Assert.Empty(after.Extras);
            Assert.Equal(0, sync.EntriesLeft);
            Assert.Equal(100d, progress.Last().TotalProgress);
        }

        [Fact]
        public void ACanceledCopyTakesBackOnlyTheBytesItCounted()
        {
            File.WriteAllBytes(Path.Combine(_source, "large.bin"), new byte[3 * 8192]);
            var structure = Snapshot();
            var destination = new cyDirectoryInfo(_destination, true);
            var update = structure.FromDiffList(structure.Compare(destination));
            update.Create(_destination, true);

            var sync = new cyFileStructureSync(update) { PreBufferSize = 8192 };
            var cancel = new CancellationTokenSource();
            sync.Progress += (sender, e) =>
            {
                if (sync.CurrentOffset == 8192 && sync.CurrentFile.RelativePath == "large.bin")
                {
                    cancel.Cancel();
                }
            };
            sync.Sync(destination, false, cancel.Token);

            Assert.True(cancel.IsCancellationRequested);
            Assert.Equal(update.GetFiles().Where(f => f.RelativePath != "large.bin").Sum(f => f.Length), sync.TotalWritten);
        }
    }
}
