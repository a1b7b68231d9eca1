using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CoreLib;
using CyClone.Core;
using CyClone.Operations;
using CyClone.Security;
using CyClone.Streams;
using NetLib;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Xunit;

namespace Welvinex.Tests.CyClone
{
    public class RemoteFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Dispatcher _client = new Dispatcher();
        private readonly Dispatcher _host = new Dispatcher();
        private readonly SocketConnection _clientConnection = new SocketConnection();
        private readonly SocketConnection _hostConnection;
        private readonly int _shareId;

        public RemoteFileTests()
        {
            Directory.CreateDirectory(_folder);
            _shareId = HandleManager.SharesList.Add(_folder, new cyAccessList { Access = FileAccess.ReadWrite, AllowAny = true });
            _host.Parsers.Add(new FileOperationParser());

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _clientConnection.Connect(new Uri($"tcp://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}"));
            _hostConnection = new SocketConnection(listener.AcceptSocket());
            listener.Stop();

            _client.Connection = _clientConnection;
            _host.Connection = _hostConnection;
        }

        public void Dispose()
        {
            _clientConnection.Close();
            _hostConnection.Close();
            HandleManager.SharesList.Remove(_shareId);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FileWrittenThroughTheRemoteStreamReadsBack()
        {
            var content = Enumerable.Range(0, 100000).Select(i => (byte)(i * 7)).ToArray();
            var directory = new cyRemoteDirectoryInfo(Path.Combine(_folder, "sub"), _client, false);
            directory.Create();
            var file = (cyRemoteFileInfo)directory.GetChildFileInfo("remote.bin");

            using (var stream = file.Create())
            {
                stream.Write(content, 0, 60000);
                stream.Write(content, 60000, content.Length - 60000);
            }

            Assert.True(directory.Exists);
            Assert.True(file.GetFileInfo());
            Assert.True(file.Exists);
            Assert.Equal(content.Length, file.Length);
            using (var stream = (cyRemoteFileStream)file.OpenRead())
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy, 8192);

                Assert.Equal(content, copy.ToArray());
                Assert.Equal(content.CalculateMD5(), stream.GetMD5Hash());
            }
        }

        [Fact]
        public void PathsOutsideTheSharesAreRefusedAndMissingFilesDoNotExist()
        {
            var outside = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Assert.Throws<UnauthorizedAccessException>(() => new cyRemoteFileStream(outside, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.None, _client));
            Assert.False(File.Exists(outside));
            Assert.False(new cyRemoteFileInfo(Path.Combine(_folder, "missing.bin"), _client, true).Exists);
        }

        [Fact]
        public void AMulticastReadThatGetsNoDatagramFailsAfterItsTimeoutAndFreesItsPort()
        {
            int port;
            using (var free = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                port = ((IPEndPoint)free.Client.LocalEndPoint).Port;
            }

            for (var i = 0; i < 2; i++)
            {
                var operation = _client.CreateSyncOperation(CommandType.DeviceOperation, FileOperations.DestinationAdd, "239.255.42.1", port);
                operation.Timeout = 5000;
                operation.StartEx();

                operation.SendUpdate(MulticastOperations.Write, 1024, 200);
                operation.WaitUpdateEx();

                Assert.Equal(SocketError.TimedOut, Assert.Throws<SocketException>(() => operation.WaitUpdateEx()).SocketErrorCode);
                operation.Release();
            }
        }

        private class Dispatcher : MessageDispatcherBase
        {
            public Dispatcher() : base(false, true)
            {
            }
        }

        /// <summary>
        /// Hands the remote file commands to CyClone's operations.
        /// </summary>
        private class FileOperationParser : CommandParserBase
        {
            private static readonly Dictionary<FileOperations, Func<IDispatcherCommand, IOperationBase>> Operations =
                new Dictionary<FileOperations, Func<IDispatcherCommand, IOperationBase>>
                {
                    [FileOperations.OpenFile] = cmd => new StreamOpenOperation(cmd),
                    [FileOperations.CloseFile] = cmd => new StreamCloseOperation(cmd),
                    [FileOperations.ReadFile] = cmd => new StreamReadOperation(cmd),
                    [FileOperations.WriteFile] = cmd => new StreamWriteOperation(cmd),
                    [FileOperations.StreamOperation] = cmd => new BaseStreamOperation(cmd),
                    [FileOperations.HashStream] = cmd => new StreamHashOperation(cmd),
                    [FileOperations.GetFileAttributesEx] = cmd => new GetFileInfoOperation(cmd),
                    [FileOperations.CreateDirectory] = cmd => new CreateDirectoryOperation(cmd),
                    [FileOperations.DestinationAdd] = cmd => new MulticastStreamOperation(cmd),
                };

            public override bool TryParse(IDispatcherCommand cmd)
            {
                if (!(cmd.ParamsArray.FirstOrDefault() is FileOperations operation) || !Operations.TryGetValue(operation, out var create))
                    return false;

                cmd.Operation = create(cmd);
                return true;
            }
        }
    }
}
