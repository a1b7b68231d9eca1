/*
 * Client WebSocket connection built on ClientWebSocket. ConnectAsync records the server's
 * authority in a shared set before connecting. A process-wide certificate callback then ignores
 * chain errors only for requests whose authority is in that set, while every other SSL error still
 * fails. GetSocket reaches the underlying Socket by following non-public fields and properties of
 * the System.Net WebSocket implementation. The required types are resolved when the class is first
 * used.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace NetLib
{
    // https://www.apollographql.com/blog/building-net-websocket-applications
    public sealed class ClientWebSocketConnection : WebSocketConnectionBase
    {
        private static readonly Type WEB_SOCKET_CLIENT_TYPE = typeof(System.Net.WebSockets.ClientWebSocket);
        private static readonly System.Reflection.Assembly SYSTEM_NET_ASSEMBLY = typeof(System.Net.WebSockets.ClientWebSocket).Assembly;
        /// <summary>
        /// throwOnError makes type initialization fail at once when an internal type does not exist
        /// in the loaded System.Net assembly.
        /// </summary>
        private static readonly Type WEB_SOCKET_BASE_TYPE = SYSTEM_NET_ASSEMBLY.GetType("System.Net.WebSockets.WebSocketBase", throwOnError: true);
        private static readonly Type WEB_SOCKET_STREAM_TYPE = SYSTEM_NET_ASSEMBLY.GetType("System.Net.WebSockets.WebSocketConnectionStream", throwOnError: true);
        private static readonly Type WEB_SOCKET_CONNECTION_TYPE = SYSTEM_NET_ASSEMBLY.GetType("System.Net.WebSockets.WebSocketConnectionStream+WebSocketConnection", throwOnError: true);
        private static readonly Type SYSTEM_NET_CONNECTION_TYPE = SYSTEM_NET_ASSEMBLY.GetType("System.Net.Connection", throwOnError: true);
        private static readonly FieldInfo WEB_SOCKET_CLIENT_INNER_WEB_SOCKET_FIELD_INFO = WEB_SOCKET_CLIENT_TYPE.GetField("innerWebSocket", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly FieldInfo WEB_SOCKET_INNER_STREAM_FIELD_INFO = WEB_SOCKET_BASE_TYPE.GetField("m_InnerStream", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly FieldInfo WEB_SOCKET_CONNECTION_FIELD = WEB_SOCKET_STREAM_TYPE.GetField("m_WebSocketConnection", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly PropertyInfo WEB_SOCKET_CONNECTION_BASE_STREAM_PROPERTY = WEB_SOCKET_CONNECTION_TYPE.GetProperty("BaseStream", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly PropertyInfo SYSTEM_NET_CONNECTION_SOCKET_PROPERTY = SYSTEM_NET_CONNECTION_TYPE.GetProperty("Socket", BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> SERVER_AUTHORITIES = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        static ClientWebSocketConnection()
        {
            // To allow self-signed certificates of the servers these connections connect to, and of no other host
            System.Net.ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) =>
            {
                // Only the chain-error flag is cleared, and only when the sender is a WebRequest
                // whose authority was registered. Name mismatches and missing certificates still
                // make the check fail.
                if (sender is System.Net.WebRequest request && SERVER_AUTHORITIES.ContainsKey(request.RequestUri.Authority))
                    sslPolicyErrors &= ~System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors;
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
            };
        }

        public ClientWebSocketConnection() : base(new System.Net.WebSockets.ClientWebSocket())
        {
        }

        /// <summary>
        /// Walks the chain ClientWebSocket, inner WebSocket, inner stream, connection, base stream,
        /// Socket, using the reflected members above. The result is null when the last value is not
        /// a Socket.
        /// </summary>
        public static Socket GetSocket(System.Net.WebSockets.ClientWebSocket webSocket)
        {
            object innerWebSocket = WEB_SOCKET_CLIENT_INNER_WEB_SOCKET_FIELD_INFO.GetValue(webSocket);
            object inner = WEB_SOCKET_INNER_STREAM_FIELD_INFO.GetValue(innerWebSocket);
            object connection = WEB_SOCKET_CONNECTION_FIELD.GetValue(inner);
            object baseStream = WEB_SOCKET_CONNECTION_BASE_STREAM_PROPERTY.GetValue(connection);
            var socket = SYSTEM_NET_CONNECTION_SOCKET_PROPERTY.GetValue(baseStream);
            return socket as Socket;
        }

        public Socket Socket => GetSocket((System.Net.WebSockets.ClientWebSocket)_webSocket);

        public override void Connect(Uri uri)
        {
            // Blocks the caller until connecting finishes. Running on the thread pool keeps the
            // awaited work off the caller's synchronization context.
            Task.Run(async () => await ConnectAsync(uri, CancellationToken.None).ConfigureAwait(false)).GetAwaiter().GetResult();
        }

        public async Task ConnectAsync(Uri uri, CancellationToken ct)
        {
            // Registered before the handshake so the certificate callback can already see it.
            // Entries are never removed and are shared by all instances.
            SERVER_AUTHORITIES.TryAdd(uri.Authority, true);
            await ((System.Net.WebSockets.ClientWebSocket)_webSocket).ConnectAsync(uri, ct);
            IsConnected = true;
        }

        public void SetRequestHeader(string header, string value)
        {
            ((System.Net.WebSockets.ClientWebSocket)_webSocket).Options.SetRequestHeader(header, value);
        }



    }
}
