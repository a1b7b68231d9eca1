using CoreLib;
using SharedLib;
using System;
using System.Buffers;
using System.Net;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;


namespace NetLib
{
    /// <summary>
    /// Base class for synchronous and asynchronous socket connections
    /// </summary>
    public abstract class ConnectionBase : PropertyChangedBase, IConnection
    {

        #region Private fields
        /// <summary>
        /// These count size-prefix bytes, kept apart from the application byte counts.
        /// </summary>
        ulong _controlDataBytesSent = 0;
        ulong _controlDataBytesReceived = 0;
        protected ulong _bytesSent = 0;
        protected ulong _bytesReceived = 0;
        protected bool _isConnected = false;
        protected bool _isReceiving = false;
        protected bool _isChuckingEnabled = false;
        protected bool _isChunkingSupported = false;
        protected bool _keepAlive = false;
        /// <summary>
        /// Guards receive state and lazy BufferManager creation. Monitor is reentrant, so code
        /// holding the lock may still read or set IsReceiving.
        /// </summary>
        protected object _opLock = new object();


        protected bool _raiseHandledExceptions = false;
        protected bool _traceHandledExceptions = false;


        #endregion





        #region Events

        /// <summary>
        /// Called as soon as the connection is established.
        /// </summary>
        public event EventHandler<ConnectDisconnectEventArgs> EndpointConnected;

        /// <summary>
        /// Called as soon as the connection is closed.
        /// </summary>
        public event EventHandler<ConnectDisconnectEventArgs> EndpointDisconnected;

        /// <summary>
        /// Called when local end point sent up to max. buffer size of bytes. This occurs in a background thread. It does not mean that the data has been received, because sent up to buffer size, but only means that the data has been put into the servers sending queue for send. Use the <seealso cref="Received"/> event to get the information about the bytes which have actually been received on the server.
        /// </summary>
        public event EventHandler<SentReceivedEventArgs> Sent;

        /// <summary>
        /// Called as soon as the local end point has received additional bytes from the wire. This means that the data has been completely received from the peer. This event can be used to show the rececived notifications to a customer. This occurs in a background thread.
        /// </summary>
        public event EventHandler<SentReceivedEventArgs> Received;

        /// <summary>
        /// Is raised as soon as the connection is sending data. 
        /// </summary>
        public event EventHandler<SendReceiveArgs> Sending;

        /// <summary>
        /// Is raised as soon as the connection is receiving data.
        /// </summary>
        public event EventHandler<SendReceiveArgs> Receiving;

        /// <summary>
        /// Is raised if any exception occured in the connection and is not handled e.g. by sending or receiving operations.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> Exception;

        #endregion

        public bool IsControlBytesEnabled { get => _isControlBytesEnabled; set => SetProperty(ref _isControlBytesEnabled, value); }

        public ulong ControlBytesSent
        {
            get => _controlDataBytesSent;
            protected set => SetProperty(ref _controlDataBytesSent, value);
        }

        public ulong ControlBytesReceived
        {
            get => _controlDataBytesReceived;
            protected set => SetProperty(ref _controlDataBytesReceived, value);
        }

        /// <summary>
        ///  Gets a value that indicates whether the connection is established, is in ready to send and receive data state. When connected the property Connected is true.
        /// </summary>
        public virtual bool IsConnected
        {
            get => _isConnected;
            protected set
            {
                SetProperty(ref _isConnected, value);
            }
        }

        /// <summary>
        ///  Gets a value that indicates how many bytes have been sent since the connection exists.
        /// </summary>
        public virtual ulong BytesSent
        {
            get => _bytesSent;
            protected set => SetProperty(ref _bytesSent, value);
        }














        /// <summary>
        /// Returns true if the type supports sending data in chunks. In this case you can use the property <see cref="ReceiveChunkSize"/> to configure the receive chunk size. If you send data via <see cref="Send(byte[], int, int)"/> or <see cref="Send(byte[], int, int)"/> the bytes are sent according this chunk size. Every chunk appends to the stream, so every transmission does have an overhead according the header size of the used transmission protocol(TCP). Please note that this chunk size is only valid for sending data, for receiving data you have to also set the chunk size on the peer. Use the property <see cref="ReceiveChunkSize"/> to set the receive chunk size accordingly.
        /// </summary>
        public bool IsChunkingSupported { get => _isChunkingSupported; protected set => SetProperty(ref _isChunkingSupported, value); }

        /// <summary>
        /// Gets a value that indicates how many application data bytes have been received since the connection exists.
        /// </summary>
        public virtual ulong BytesReceived
        {
            get => _bytesReceived;
            protected set => SetProperty(ref _bytesReceived, value);
        }

        /// <summary>
        /// Defaults to 64 KiB, which is 65536 bytes; the setter rejects anything below 8192.
        /// </summary>
        protected uint _receiveChunkSize = 64 * 1024;

        /// <summary>
        /// Gets or sets the size of a chunk in which larger byte arrays have to be divided. The default size is 64KB. Any chunk size must not be less than 8192 bytes. You also need set on the peer the same size value using the ReceiveChunkSize property. Sending large chunks might be faster for very large data, however, requires more network overhead, which is the inverse requirement on receive chunk size! So there is no 'best chunk' size, it has to be 'balanced'. Please note that this size can be negotiated by some connetion types when the connection is established.
        /// </summary>
        public uint ReceiveChunkSize
        {
            get => _receiveChunkSize;
            set
            {
                // Both chunk sizes share the 8192-byte minimum; a rejected value leaves the old
                // one in place.
                if (value < 8192)
                {
                    throw new ArgumentException("Invalid chunk size. Minimum value is 8192 bytes.", "ReceiveChunkSize");
                }

                SetProperty(ref _receiveChunkSize, value);
            }
        }

        protected uint _sendChunkSize = 64 * 1024;

        public uint SendChunkSize
        {
            get => _sendChunkSize;
            set
            {
                if (value < 8192)
                {
                    throw new ArgumentException("Invalid chunk size. Minimum value is 8192 bytes.", "SendChunkSize");
                }
                SetProperty(ref _sendChunkSize, value);
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether larger byte arrays are sent in chunks. A chunk or block prefixed data contains the byte count of a chunk unit instead of the byte count of the whole data.
        /// <br/>This means that larger data arrays can be sent in divided chunks reducing the need of large arrays. You also need to specify on the peer the receiving chunk size using the ReceiveChunkSize property. To establish a chunk sending mode you have to set this property to true and set the ReceiveChunkSize property accordingly to its peer. Setting it throws if <see cref="IsChunkingSupported"/> is false.
        /// </summary>
        public bool IsChunkingEnabled
        {
            get => _isChuckingEnabled;
            set
            {
                // AsyncSocketConnection and the web socket connections set support to false, so
                // for them this always throws.
                if (!_isChunkingSupported)
                {
                    throw new NotSupportedException("Chunking is not supported by this connection type.");
                }
                SetProperty(ref _isChuckingEnabled, value);
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the connection is receiving. If this property returns false you are not able to receive data.
        /// </summary>
        public bool IsReceiving
        {
            get
            {
                // Read and written under _opLock, so the check in Receive and the reset at the end
                // of a receive loop see one value.
                lock (_opLock)
                {
                    return _isReceiving;
                }
            }
            protected set
            {
                lock (_opLock)
                {
                    SetProperty(ref _isReceiving, value);
                }
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the connection is currently connecting. Always false.
        /// </summary>
        public bool IsConnecting { get => false; }

        /// <summary>
        /// Gets or sets a value that indicates whether the connection raises the general exception event if an exception occurs within a background thread e.g. when receiving data. Even if it is false you will be notified that the connection has lost e.g. by the <see cref="IsConnected"/> property.
        /// </summary>
        public bool RaiseHandledExceptions
        {
            get => _raiseHandledExceptions;
            set => SetProperty(ref _raiseHandledExceptions, value);
        }

        /// <summary>
        /// Gets or sets a value that indicates whether handled exceptions will be traces using System.Diagnostics.Trace. 
        /// </summary>
        public bool TraceHandledExceptions
        {
            get => _traceHandledExceptions;
            set => SetProperty(ref _traceHandledExceptions, value);
        }

        /// <summary>
        /// TakeBuffer may return an array longer than bufferSize; callers must use the requested
        /// size, not Length.
        /// </summary>
        protected virtual byte[] Rent(int bufferSize)
        {
            return BufferManager.TakeBuffer(bufferSize);
        }

		/// <summary>
		/// Length of the int size prefix that precedes each message: 4 bytes.
		/// </summary>
		protected static readonly int CONTROL_MESSAGE_SIZE = sizeof(int);

		/// <summary>
		/// After Return the array may be handed to the next Rent, so no reference to it may be
		/// kept.
		/// </summary>
		protected virtual void Return(byte[] buffer)
		{
			BufferManager.ReturnBuffer(buffer);
		}
		#region Event helpers
		protected void RaiseConnectedEvent(EndPoint endpoint)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }


            // The handler is copied to a local so that a concurrent unsubscribe cannot null it
            // between check and call.
            EventHandler<ConnectDisconnectEventArgs> eventHandler = this.EndpointConnected;

            if (eventHandler != null)
            {
                ConnectDisconnectEndpointEventArgs eventArgs = new ConnectDisconnectEndpointEventArgs(endpoint);

                try
                {
                    ParallelEx.ParallelInvoke(this, eventHandler, eventArgs);
                }
                catch (AggregateException ex)
                {
                    // Handler failures arrive as an AggregateException. They only go through
                    // OnHandledException, so they are traced or raised per its flags and never
                    // reach the caller.
                    OnHandledException(ex);
                }
            }
        }

        protected void RaiseDisconnectedEvent()
        {
            var eventHandler = this.EndpointDisconnected;

            if (eventHandler != null)
            {
                ConnectDisconnectEventArgs eventArgs = new ConnectDisconnectEventArgs();

                try
                {
                    ParallelEx.ParallelInvoke(this, eventHandler, eventArgs);
                }
                catch (AggregateException ex)
                {
                    OnHandledException(ex);
                }

            }
        }

        protected void RaiseExceptionEvent(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }


            var eventHandler = this.Exception;

            if (eventHandler != null)
            {
                ExceptionEventArgs eventArgs = new ExceptionEventArgs(ex);
                try
                {
                    ParallelEx.ParallelInvoke(this, eventHandler, eventArgs);
                }
                catch (AggregateException ex2)
                {
                    // Failures of Exception handlers are only traced. Raising them again would
                    // re-enter this method.
                    if (TraceHandledExceptions)
                    {
                        System.Diagnostics.Trace.WriteLine($"{GetType()} : {ex2}");
                    }
                }
            }
        }

        /// <summary>
        /// This helper and the sent and received helpers below invoke handlers synchronously on the
        /// calling thread. A throwing handler propagates into the send or receive loop.
        /// </summary>
        protected void RaiseDataSendingEvent(EndPoint endpoint, byte[] buffer, int offset, int totalSent, int totalDataSize, int dataLeft, DataFlags flags = DataFlags.None)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            SendReceiveArgs args = new SendReceiveArgs(buffer, offset, totalSent, totalDataSize, dataLeft, flags);
            Sending?.Invoke(this, args);
        }

        protected void RaiseDataReceivingEvent(EndPoint endpoint, byte[] buffer, int offset, int totalReceived, int totalDataSize, int dataLeft, DataFlags flags = DataFlags.None)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            SendReceiveArgs args = new SendReceiveArgs(buffer, offset, totalReceived, totalDataSize, dataLeft, flags);
            Receiving?.Invoke(this, args);
        }


        protected void RaiseDataSentEvent(EndPoint endpoint, byte[] buffer, int offset, int dataSize, DataFlags flags = DataFlags.None)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            SentReceivedEventArgs eventArgs = new SentReceivedEventArgs(buffer, offset, dataSize, flags);
            Sent?.Invoke(this, eventArgs);
        }

        protected void RaiseDataReceivedEvent(EndPoint endpoint, byte[] buffer, int offset, int dataSize, DataFlags flags = DataFlags.None)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            SentReceivedEventArgs eventArgs = new SentReceivedEventArgs(buffer, offset, dataSize, flags);
            Received?.Invoke(this, eventArgs);
        }
        /// <summary>
        /// No null check, since ReadOnlySequence is a struct. The sequence is valid only until the
        /// reader advances past it.
        /// </summary>
        protected void RaiseDataReceivedEvent(EndPoint endpoint, ReadOnlySequence<byte> buffer, int offset, int dataSize, DataFlags flags = DataFlags.None)
        {
            SentReceivedEventArgs eventArgs = new SentReceivedEventArgs(buffer, offset, dataSize, flags);
            Received?.Invoke(this, eventArgs);
        }


        #endregion





        /// <summary>
        /// Both flags default to false, so by default a handled exception is dropped without trace
        /// or event.
        /// </summary>
        protected void OnHandledException(Exception ex)
        {
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }

            if (TraceHandledExceptions)
            {
                System.Diagnostics.Trace.WriteLine($"{GetType()} : {ex}");
            }

            if (RaiseHandledExceptions)
            {
                RaiseExceptionEvent(ex);
            }
        }




        #region IConnection
        public abstract void Close();


        public abstract void Receive();

        public abstract void ShutDown();

        public abstract int Send(byte[] buffer, int offset, int size);

        public abstract Task<int> SendAsync(byte[] buffer, int offset, int size, CancellationToken cancellationToken);

        #endregion


        #region Buffer Manager
        /// <summary>
        /// Each buffer is at most 512 KiB, which is 524288 bytes. Pool capacity is four times that,
        /// 2097152 bytes.
        /// </summary>
        private const int MAX_BUFFER_SIZE = 512 * 1024;

        private const long MAX_BUFFER_POOL_SIZE = (long)MAX_BUFFER_SIZE * 4L;

        public long MaxBufferPoolSize => MAX_BUFFER_POOL_SIZE;

        public int MaxBufferSize => MAX_BUFFER_SIZE;

        BufferManager? _bufferManager;

        public BufferManager BufferManager
        {
            get
            {
                // Double-checked creation under _opLock, so concurrent first reads share one
                // manager.
                if (_bufferManager is null)
                {
                    lock (_opLock)
                    {
                        if (_bufferManager is null)
                        {
                            _bufferManager = BufferManager.CreateBufferManager(MAX_BUFFER_POOL_SIZE, MAX_BUFFER_SIZE);
                        }
                    }
                }

                return _bufferManager;
            }
        }
        #endregion

        /// <summary>
        /// Defaults to true; web socket connections turn it off in their constructor.
        /// </summary>
        private bool _isControlBytesEnabled = true;

        public abstract void Connect(Uri uri);
    }
}
