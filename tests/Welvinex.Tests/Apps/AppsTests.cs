using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CyClone;
using CyClone.Core;
using CyClone.Streams;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL.Entities;
using Welvinex.Server.StandIn;
using Welvinex.Tests.Service;
using Xunit;

namespace Welvinex.Tests.Apps
{
    public class AppsTests : StandInTestsBase
    {
        private const string DESTINATION = @"C:\Games\Racer";

        private readonly string _folder;

        public AppsTests()
            : this(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()))
        {
        }

        private AppsTests(string folder)
            : base(settings => settings.HostDisks.Add(new HostDisk { Host = "PC1", Folder = Path.Combine(folder, "pc1"), Shares = { @"C:\Games" } }))
        {
            _folder = folder;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task AppWithExecutableAndLicenseIsReadBackAsGraphAndMoved()
        {
            var games = new AppCategory { Name = "Games" };
            var racing = new AppCategory { Name = "Racing" };
            await _service.AppCategoryAddAsync(games);
            await _service.AppCategoryAddAsync(racing);
            var app = new App { Title = "Racer", AppCategoryId = games.Id, Guid = Guid.NewGuid(), Image = new AppImage() };
            await _service.AppAddAsync(app);

            // The editor's accept: the app's graph with two new executables, one using a new license with a key, made as
            // the editor makes them (their Guids are their own), then accepted again.
            var license = new License { Name = "Racer keys" };
            license.LicenseKeys.Add(new LicenseKey { Comment = "AAAA-BBBB" });
            var exe = new AppExe { Caption = "Racer", ExecutablePath = @"C:\Games\Racer\racer.exe" };
            exe.Licenses.Add(new AppExeLicense { License = license });
            app.AppExes.Add(exe);
            app.AppExes.Add(new AppExe { Caption = "Setup", ExecutablePath = @"C:\Games\Racer\setup.exe" });
            _service.AppUpdate(app);
            _service.AppUpdate(app);

            Assert.NotEqual(0, exe.Id);
            Assert.NotEqual(0, license.Id);
            Assert.NotEqual(0, license.LicenseKeys.Single().Id);
            var graph = await _service.AppGetGraphAsync(app.Id);
            Assert.Equal(app.AppExes.Select(x => x.Id).OrderBy(x => x), graph.AppExes.Select(x => x.Id).OrderBy(x => x));
            var exeLicense = graph.AppExes.Single(x => x.Id == exe.Id).Licenses.Single();
            Assert.Equal(license.Id, exeLicense.LicenseId);
            Assert.Equal("AAAA-BBBB", exeLicense.License.LicenseKeys.Single().Comment);
            Assert.Equal(license.Id, (await _service.LicenseGetAsync()).Single().Id);
            Assert.Equal(app.Id, (await _service.LicenseGetDependentAppAsync(license.Id)).Single().Id);

            await _service.AppMoveAsync(app.Id, racing.Id);
            Assert.Equal(racing.Id, (await _service.AppGetGraphAsync(app.Id)).AppCategoryId);
        }

        [Fact]
        public async Task DeploymentMirrorsTheSourceOnTheHostAndSecondRunCopiesNothing()
        {
            var source = Path.Combine(_folder, "source");
            Directory.CreateDirectory(Path.Combine(source, "data", "tracks"));
            File.WriteAllText(Path.Combine(source, "racer.exe"), "executable");
            File.WriteAllBytes(Path.Combine(source, "data", "tracks", "monza.trk"), Enumerable.Range(0, 70000).Select(i => (byte)i).ToArray());
            // Mono keeps file times to the microsecond: whole seconds compare equal once copied.
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.SetLastWriteTimeUtc(file, new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc));
            var stale = Path.Combine(_folder, "pc1", "C", "Games", "Racer", "old.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            File.WriteAllText(stale, "left from an older version");
            var dispatcher = await ConnectHostAsync();

            Assert.Equal(2, await DeployAsync(dispatcher, source, DESTINATION));

            var target = Path.Combine(_folder, "pc1", "C", "Games", "Racer");
            Assert.Equal(Tree(source), Tree(target));
            Assert.Equal(File.ReadAllBytes(Path.Combine(source, "data", "tracks", "monza.trk")), File.ReadAllBytes(Path.Combine(target, "data", "tracks", "monza.trk")));
            Assert.Equal(0, await DeployAsync(dispatcher, source, DESTINATION));
        }

        [Fact]
        public async Task DeploymentOutsideTheHostSharesIsRefused()
        {
            var source = Path.Combine(_folder, "source");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "racer.exe"), "executable");
            var dispatcher = await ConnectHostAsync();

            await Assert.ThrowsAnyAsync<Exception>(() => DeployAsync(dispatcher, source, @"C:\Windows\Racer"));
            await Assert.ThrowsAnyAsync<Exception>(() => cyFile.OpenAsync(@"C:\Windows\racer.exe", FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.None, dispatcher, CancellationToken.None));
            Assert.False(Directory.Exists(Path.Combine(_folder, "pc1", "C", "Windows")));
        }

        private async Task<IMessageDispatcher> ConnectHostAsync()
        {
            var host = new HostComputer { Name = "PC1", Number = 1 };
            await _service.HostAddAsync(host);
            await _service.HostEndpointTurnOnAsync(host.Id);
            return _service.ProxyDispatcherGet(host.Id);
        }

        /// <summary>
        /// Deploys as the deployment module does: compares the source with the host's destination, has the host create the
        /// structure (mirroring it), then writes each differing file through a remote stream; returns the files copied.
        /// </summary>
        private static async Task<int> DeployAsync(IMessageDispatcher dispatcher, string sourcePath, string destination)
        {
            var token = CancellationToken.None;
            var drive = await cyDrive.GetDriveInfoAsync(destination, dispatcher, token);
            Assert.True(drive.IsReady && drive.DriveType == DriveType.Fixed);
            var source = new cyStructure(sourcePath) { InfoLevel = FileInfoLevel.StandardNoAttributes | FileInfoLevel.Id, Destination = destination, HashSize = 65536, HashType = HashType.MD5 };
            await source.GetAsync(token, true);
            var operation = dispatcher.CreateSyncOperation(CommandType.DeviceOperation, -1, FileOperations.Structure, await source.ToByteArrayAsync());
            await operation.StartAsync(token);
            await operation.WaitUpdateAsync(token);
            var update = source.FromDiffList(((object[])operation.Data)[0] as cyDiffList<int, FileInfoLevel>);
            await operation.SendUpdateAsync(FileOperations.CreateStructure, true);
            await operation.WaitUpdateAsync(token);
            operation.Release();

            var files = update.GetFiles();
            foreach (var file in files)
            {
                var relative = file.RelativePath.StartsWith(Path.DirectorySeparatorChar.ToString()) ? file.RelativePath : Path.DirectorySeparatorChar + file.RelativePath;
                var path = cyPath.ToUNCPath(destination + relative);
                var handle = await cyFile.OpenAsync(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.None, dispatcher, token);
                using (var stream = new cyRemoteFileStream(handle, FileAccess.ReadWrite, FileOptions.None, dispatcher))
                {
                    var content = File.ReadAllBytes(file.FullName);
                    stream.SetLength(content.Length);
                    await stream.WriteAsync(content, 0, content.Length, token);
                }

                cyFile.SetFileTime(path, file.CreationTime, file.LastAccessTime, file.LastWriteTime, dispatcher);
            }

            return files.Count;
        }

        private static IEnumerable<string> Tree(string root)
        {
            return Directory.EnumerateFileSystemEntries(root, "*", SearchOption.AllDirectories).Select(x => x.Substring(root.Length)).OrderBy(x => x).ToList();
        }
    }
}
