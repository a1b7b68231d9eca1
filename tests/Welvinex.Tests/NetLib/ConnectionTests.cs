using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetLib;
using Xunit;

namespace Welvinex.Tests.NetLib
{
    public class ConnectionTests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public ConnectionTests()
        {
            _listener.Start();
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        [Fact]
        public void TcpPeersExchangeMessagesAndReportTheDisconnect()
        {
            var client = new SocketConnection();
            var clientPeer = new Peer(client);
            client.Connect(new Uri($"tcp://127.0.0.1:{Port}"));
            var server = new AsyncSocketConnection(_listener.AcceptSocket());
            var serverPeer = new Peer(server);
            client.Receive();
            server.Receive();

            // larger than a socket read, so it arrives in parts
            var large = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            client.Send(large, 0, large.Length);
            Assert.Equal(large, serverPeer.Next());
            server.Send(new byte[] { 1, 2, 3 }, 1, 2);
            Assert.Equal(new byte[] { 2, 3 }, clientPeer.Next());

            Assert.True(NetTool.TryGetMacAddress(client, out string mac));
            Assert.Equal(NetTool.EMTPY_MAC_ADDRESS, mac);

            client.ShutDown();
            Assert.True(serverPeer.Disconnected.Wait(Timeout));
            Assert.True(clientPeer.Disconnected.Wait(Timeout));
            Assert.False(server.IsConnected);
            client.Close();
            server.Close();
        }

        [Fact]
        public void AMessageWhoseSizeArrivesInPartsIsReadWhole()
        {
            using (var client = new TcpClient())
            {
                client.NoDelay = true;
                client.Connect(IPAddress.Loopback, Port);
                var server = new AsyncSocketConnection(_listener.AcceptSocket());
                var serverPeer = new Peer(server);
                server.Receive();

                var size = BitConverter.GetBytes(3);
                client.Client.Send(size, 0, 2, SocketFlags.None);
                Thread.Sleep(200);
                client.Client.Send(size.Skip(2).Concat(new byte[] { 7, 8, 9 }).ToArray());

                Assert.Equal(new byte[] { 7, 8, 9 }, serverPeer.Next());
                server.Close();
            }
        }

        [Fact]
        public void ChunkingSendsAMessagePerChunk()
        {
            var client = new SocketConnection();
            client.Connect(new Uri($"tcp://127.0.0.1:{Port}"));
            var server = new AsyncSocketConnection(_listener.AcceptSocket());
            var serverPeer = new Peer(server);
            server.Receive();

            Assert.Throws<NotSupportedException>(() => server.IsChunkingEnabled = true);
            client.IsChunkingEnabled = true;
            client.SendChunkSize = 8192;
            var data = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
            Assert.Equal(data.Length, client.Send(data, 0, data.Length));

            var chunks = new[] { serverPeer.Next(), serverPeer.Next(), serverPeer.Next() };
            Assert.Equal(new[] { 8192, 8192, 3616 }, chunks.Select(c => c.Length));
            Assert.Equal(data, chunks.SelectMany(c => c));
            client.Close();
            server.Close();
        }

        [Fact]
        public async Task WebSocketPeersExchangeMessagesAndReportTheDisconnect()
        {
            using (var cancellation = new CancellationTokenSource(Timeout))
            using (var client = new ClientWebSocket())
            {
                var accepting = AcceptWebSocketAsync();
                await client.ConnectAsync(new Uri($"ws://127.0.0.1:{Port}/"), cancellation.Token);
                using (var server = new ServerWebSocketConnection(await accepting))
                {
                    var serverPeer = new Peer(server);
                    server.Receive();

                    await client.SendAsync(new ArraySegment<byte>(new byte[] { 1, 2, 3 }), WebSocketMessageType.Binary, true, cancellation.Token);
                    Assert.Equal(new byte[] { 1, 2, 3 }, serverPeer.Next());
                    server.Send(new byte[] { 4, 5 }, 0, 2);
                    var buffer = new byte[16];
                    var result = await client.ReceiveAsync(new ArraySegment<byte>(buffer), cancellation.Token);
                    Assert.Equal(new byte[] { 4, 5 }, buffer.Take(result.Count));

                    await client.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, cancellation.Token);
                    Assert.True(serverPeer.Disconnected.Wait(Timeout));
                    Assert.False(server.IsConnected);
                }
            }
        }

        /// <summary>
        /// Accepts a WebSocket handshake on the listener and returns the server side of the WebSocket.
        /// </summary>
        private async Task<WebSocket> AcceptWebSocketAsync()
        {
            var stream = (await _listener.AcceptTcpClientAsync()).GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            string line, key = null;
            while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
            {
                if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                {
                    key = line.Substring("Sec-WebSocket-Key:".Length).Trim();
                }
            }

            string accept;
            using (var sha1 = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            var response = Encoding.ASCII.GetBytes($"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n");
            await stream.WriteAsync(response, 0, response.Length);

            // Mono makes a server WebSocket from a stream (its HttpListener can't accept WebSockets); .NET Framework only through HttpListener.
            var createFromStream = typeof(WebSocket).GetMethod("CreateFromStream", new[] { typeof(Stream), typeof(bool), typeof(string), typeof(TimeSpan) });
            return (WebSocket)createFromStream.Invoke(null, new object[] { stream, true, null, TimeSpan.FromSeconds(30) });
        }

        /// <summary>
        /// Collects what a connection receives.
        /// </summary>
        private sealed class Peer
        {
            private readonly BlockingCollection<byte[]> _messages = new BlockingCollection<byte[]>();

            public Peer(ConnectionBase connection)
            {
                connection.Received += (sender, e) =>
                {
                    if (e.Flags == DataFlags.None)
                    {
                        _messages.Add(e.Data.ToArray());
                    }
                };
                connection.EndpointDisconnected += (sender, e) => Disconnected.Set();
            }

            public ManualResetEventSlim Disconnected { get; } = new ManualResetEventSlim();

            public byte[] Next()
            {
                Assert.True(_messages.TryTake(out byte[] message, Timeout));
                return message;
            }
        }
    }
}
