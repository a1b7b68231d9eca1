using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace NetLib
{
    /// <summary>
    /// Connection over a <see cref="System.Net.Sockets.Socket"/> that exchanges length prefixed messages: every message is sent as
    /// its size (<see cref="ConnectionBase.CONTROL_MESSAGE_SIZE"/> bytes, <see cref="BitConverter"/> order) followed by its bytes.
    /// <para>Sending is synchronous; receiving runs on a background thread using blocking socket operations.</para>
    /// </summary>
    public class SocketConnection : ConnectionBase, ISocketConnection
    {
        #region Private fields
        private readonly object _sendLock = new object();
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a TCP connection over IPv4.
        /// </summary>
        public SocketConnection() : this(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
        {
        }

        public SocketConnection(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType) : this(new Socket(addressFamily, socketType, protocolType))
        {
        }

        /// <summary>
        /// Creates a connection over the socket, e.g. one accepted by a listener.
        /// </summary>
        public SocketConnection(Socket socket)
        {
            Socket = socket ?? throw new ArgumentNullException(nameof(socket));
            IsChunkingSupported = true;
            IsConnected = socket.Connected;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the socket of the connection.
        /// </summary>
        public Socket Socket { get; }

        /// <summary>
        /// Gets a value that indicates whether the connection is established. Raises <see cref="ConnectionBase.EndpointConnected"/> and
        /// <see cref="ConnectionBase.EndpointDisconnected"/> when it changes.
        /// </summary>
        public override bool IsConnected
        {
            get => _isConnected;
            protected set
            {
                bool before;
                lock (_opLock)
                {
                    before = _isConnected;
                    _isConnected = value;
                }

                if (before != value)
                {
                    RaisePropertyChanged();

                    if (value)
                    {
                        RaiseConnectedEvent(Socket.RemoteEndPoint);
                    }
                    else
                    {
                        RaiseDisconnectedEvent();
                    }
                }
            }
        }
        #endregion

        #region Connect / Close
        /// <summary>
        /// Connects to the host and port of the address.
        /// </summary>
        public override void Connect(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }

            Socket.Connect(uri.DnsSafeHost, uri.Port);
            IsConnected = true;
        }

        /// <summary>
        /// Shuts down sending and receiving; the peer sees the connection end and so does the receive loop.
        /// </summary>
        public override void ShutDown()
        {
            if (Socket.Connected)
            {
                Socket.Shutdown(SocketShutdown.Both);
            }
        }

        public override void Close()
        {
            Socket.Close();
            IsConnected = false;
        }
        #endregion

        #region Send
        /// <summary>
        /// Sends the bytes as one message, or as one message per <see cref="ConnectionBase.SendChunkSize"/> bytes when
        /// <see cref="ConnectionBase.IsChunkingEnabled"/> is set. Returns the count of bytes sent.
        /// </summary>
        public override int Send(byte[] buffer, int offset, int size)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }

            lock (_sendLock)
            {
                try
                {
                    var chunkSize = IsChunkingEnabled ? (int)SendChunkSize : size;
                    var sent = 0;
                    do
                    {
                        var length = Math.Min(chunkSize, size - sent);

                        Write(BitConverter.GetBytes(length), 0, CONTROL_MESSAGE_SIZE, DataFlags.Control);
                        ControlBytesSent += (ulong)CONTROL_MESSAGE_SIZE;

                        Write(buffer, offset + sent, length, DataFlags.None);
                        BytesSent += (ulong)length;

                        sent += length;
                    }
                    while (sent < size);

                    return size;
                }
                catch
                {
                    IsConnected = false;
                    throw;
                }
            }
        }

        public override Task<int> SendAsync(byte[] buffer, int offset, int size, CancellationToken cancellationToken)
        {
            return Task.Run(() => Send(buffer, offset, size), cancellationToken);
        }

        private void Write(byte[] buffer, int offset, int size, DataFlags flags)
        {
            var total = 0;
            while (total < size)
            {
                var current = total;
                total += Socket.Send(buffer, offset + total, size - total, SocketFlags.None);
                RaiseDataSendingEvent(Socket.RemoteEndPoint, buffer, offset + current, total, size, size - total, flags);
            }

            RaiseDataSentEvent(Socket.RemoteEndPoint, buffer, offset, size, flags);
        }
        #endregion

        #region Receive
        /// <summary>
        /// Starts receiving messages on a background thread until the peer ends the connection.
        /// </summary>
        public override void Receive()
        {
            lock (_opLock)
            {
                if (IsReceiving)
                {
                    throw new ArgumentException("Receiving is already started on this connection.");
                }

                IsReceiving = true;
            }

            new Thread(ReceiveLoop) { IsBackground = true, Name = nameof(SocketConnection) }.Start();
        }

        private void ReceiveLoop()
        {
            try
            {
                while (true)
                {
                    var control = Rent(CONTROL_MESSAGE_SIZE);
                    int dataSize;
                    try
                    {
                        if (!Read(control, CONTROL_MESSAGE_SIZE, DataFlags.Control))
                        {
                            break;
                        }
                        dataSize = BitConverter.ToInt32(control, 0);
                        ControlBytesReceived += (ulong)CONTROL_MESSAGE_SIZE;
                        RaiseDataReceivedEvent(Socket.RemoteEndPoint, control, 0, CONTROL_MESSAGE_SIZE, DataFlags.Control);
                    }
                    finally
                    {
                        Return(control);
                    }

                    var data = Rent(dataSize);
                    try
                    {
                        if (!Read(data, dataSize, DataFlags.None))
                        {
                            break;
                        }
                        BytesReceived += (ulong)dataSize;
                        RaiseDataReceivedEvent(Socket.RemoteEndPoint, data, 0, dataSize, DataFlags.None);
                    }
                    finally
                    {
                        Return(data);
                    }
                }
            }
            catch (Exception ex)
            {
                RaiseExceptionEvent(ex);
            }
            finally
            {
                IsConnected = false;
                IsReceiving = false;
            }
        }

        /// <summary>
        /// Reads exactly <paramref name="size"/> bytes; returns false if the peer ended the connection before.
        /// </summary>
        private bool Read(byte[] buffer, int size, DataFlags flags)
        {
            var total = 0;
            while (total < size)
            {
                var current = total;
                var received = Socket.Receive(buffer, total, size - total, SocketFlags.None);
                if (received == 0)
                {
                    return false;
                }
                total += received;
                RaiseDataReceivingEvent(Socket.RemoteEndPoint, buffer, current, total, size, size - total, flags);
            }

            return true;
        }
        #endregion
    }
}
