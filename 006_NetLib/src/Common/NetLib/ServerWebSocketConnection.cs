/*
 * Server-side WebSocket connection wrapping a socket that has already been accepted; it cannot
 * connect outward.
 */
using System;

namespace NetLib
{
    public sealed class ServerWebSocketConnection : WebSocketConnectionBase
    {
        public ServerWebSocketConnection(System.Net.WebSockets.WebSocket webSocket) : base(webSocket)
        {
            // Set from the socket's state at construction.
            IsConnected = webSocket.State == System.Net.WebSockets.WebSocketState.Open;
        }

        public override void Connect(Uri uri)
        {
            throw new NotSupportedException("A server-side connection cannot initiate a connection.");
        }
    }
}
